/*
 * Holds a sheet's rows in a list that starts empty on construction.
 */
using System.Collections.Generic;

namespace ExcelComp.Models
{
    public class Sheet
    {
        public List<SheetRow> Rows;
        public Sheet()
        {
            this.Rows = new List<SheetRow>();
        }
    }
}
