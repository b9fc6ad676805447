/*
 * A workbook as a list of sheets, which starts empty rather than null.
 */
using System.Collections.Generic;

namespace ExcelComp.Models
{
    public class Book
    {
        public List<Sheet> Sheets;

        public Book()
        {
            Sheets = new List<Sheet>();
        }
    }
}
