// Stand-in for Excel's Application, its active window and the _Application interface: the part of
// Excel's object model that ExcelComp drives, over ClosedXML. There is no Excel process; workbooks
// are read from and written to .xlsx/.xlsm files.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Application
    {
        bool Visible { get; set; }
        Workbooks Workbooks { get; }
        Window ActiveWindow { get; }
        void Quit();
    }

    public class Application : _Application
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
            ActiveWindow = new Window();
        }

        public bool Visible { get; set; }
        public Workbooks Workbooks { get; private set; }
        public Window ActiveWindow { get; private set; }

        /// <summary>
        /// Closes every workbook that is still open, without saving.
        /// </summary>
        public void Quit()
        {
            foreach (Workbook book in new List<Workbook>(Workbooks.OpenBooks))
            {
                book.Close();
            }
        }
    }

    /// <summary>
    /// The window of the active workbook: it holds the range last selected.
    /// </summary>
    public class Window
    {
        internal Range Selection;

        /// <summary>
        /// true freezes the rows above, and the columns left of, the selection.
        /// </summary>
        public bool FreezePanes
        {
            set
            {
                if (value)
                {
                    Selection.Worksheet.Sheet.SheetView.Freeze(Selection.Row - 1, Selection.Column - 1);
                }
                else
                {
                    Selection.Worksheet.Sheet.SheetView.Freeze(0, 0);
                }
            }
        }
    }
}
