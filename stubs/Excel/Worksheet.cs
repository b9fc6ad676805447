// Stand-in for Excel's Worksheet over a ClosedXML worksheet.
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet : _Worksheet
    {
        internal Workbook Workbook;
        internal IXLWorksheet Sheet;

        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            Workbook = workbook;
            Sheet = sheet;
        }

        public Application Application
        {
            get { return Workbook.Application; }
        }

        public string Name
        {
            get { return Sheet.Name; }
            set { Sheet.Name = value; }
        }

        /// <summary>
        /// Cells, Range and Rows all span the whole sheet; their indexers pick from it.
        /// </summary>
        public Range Cells
        {
            get { return new Range(this, Sheet.AsRange()); }
        }

        public Range Range
        {
            get { return Cells; }
        }

        public Range Rows
        {
            get { return Cells; }
        }

        public void Delete()
        {
            Sheet.Delete();
        }
    }
}
