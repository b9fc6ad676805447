// Stand-in for Excel's Workbooks, _Workbook, Workbook and Sheets over ClosedXML's XLWorkbook.
using ClosedXML.Excel;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbooks
    {
        private Application _Application;
        internal List<Workbook> OpenBooks = new List<Workbook>();

        internal Workbooks(Application application)
        {
            _Application = application;
        }

        /// <summary>
        /// Reads the whole file first, whatever its extension, so no file stays open.
        /// </summary>
        public Workbook Open(string Filename, [Optional] object UpdateLinks, [Optional] object ReadOnly)
        {
            using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(Filename)))
            {
                return Opened(new XLWorkbook(stream));
            }
        }

        /// <summary>
        /// A new workbook with one empty sheet.
        /// </summary>
        public Workbook Add()
        {
            XLWorkbook book = new XLWorkbook();
            book.AddWorksheet("Sheet1");
            return Opened(book);
        }

        private Workbook Opened(XLWorkbook book)
        {
            Workbook workbook = new Workbook(_Application, book);
            OpenBooks.Add(workbook);
            return workbook;
        }
    }

    public interface _Workbook
    {
        Sheets Worksheets { get; }
        void Close([Optional] object SaveChanges, [Optional] object Filename, [Optional] object RouteWorkbook);
    }

    public class Workbook : _Workbook
    {
        internal Application Application;
        internal XLWorkbook Book;

        internal Workbook(Application application, XLWorkbook book)
        {
            Application = application;
            Book = book;
            Worksheets = new Sheets(this);
        }

        public Sheets Worksheets { get; private set; }

        /// <summary>
        /// Closes without saving; the arguments are taken as Excel takes them and not used.
        /// </summary>
        public void Close([Optional] object SaveChanges, [Optional] object Filename, [Optional] object RouteWorkbook)
        {
            Application.Workbooks.OpenBooks.Remove(this);
            Book.Dispose();
        }

        /// <summary>
        /// Writes the workbook to Filename; only the file name is used.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
            object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            Book.SaveAs((string)Filename);
        }
    }

    public class Sheets
    {
        private Workbook _Workbook;

        internal Sheets(Workbook workbook)
        {
            _Workbook = workbook;
        }

        public int Count
        {
            get { return _Workbook.Book.Worksheets.Count; }
        }

        /// <summary>
        /// index は 1 から
        /// </summary>
        public Worksheet this[int index]
        {
            get { return new Worksheet(_Workbook, _Workbook.Book.Worksheet(index)); }
        }

        /// <summary>
        /// A new sheet placed first, as Excel puts it before the active sheet.
        /// </summary>
        public Worksheet Add()
        {
            int number = Count + 1;
            while (_Workbook.Book.Worksheets.Contains("Sheet" + number))
            {
                number++;
            }
            return new Worksheet(_Workbook, _Workbook.Book.Worksheets.Add("Sheet" + number, 1));
        }
    }
}
