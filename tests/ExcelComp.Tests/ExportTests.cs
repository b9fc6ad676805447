/*
 * Builds a two-row comparison table through the Excel interop classes, saves it as a temporary
 * .xlsx, then reopens the file with ClosedXML to check the sheet name, cell values and border
 * styles. The borders all come from ExcelHelper calls, so the assertions pin down on disk what
 * each of its line-setting helpers must produce.
 */
using System.IO;
using ClosedXML.Excel;
using ExcelComp.Models;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelComp.Tests
{
    /// <summary>
    /// The export's table, made as btnExportToExcel_Click makes it, through the Excel stand-in.
    /// </summary>
    public class ExportTests
    {
        [Fact]
        public void ExportTableHasBoldEdgesThinInsideLinesAndDoubleLineUnderHeader()
        {
            // Row i of results lands in sheet row 2 + i; the second result's Value1 starts with an
            // apostrophe, which is expected to keep the text literal.
            CompareResult[] results =
            {
                new CompareResult { Number = 1, Type = CompareType.Value, SheetIndex = 1, SheetName1 = "A", SheetName2 = "A", Address = "B3", Value1 = "1", Value2 = "2" },
                new CompareResult { Number = 2, Type = CompareType.Formula, SheetIndex = 1, SheetName1 = "A", SheetName2 = "A", Address = "C4", Value1 = "'=B3*2", Value2 = "'=B3*3" },
            };
            // A random file name keeps concurrent runs from writing to the same file.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");

            Excel.Application excel = new Excel.Application();
            Excel.Workbook book = excel.Workbooks.Add();
            Excel.Worksheet sheet = book.Worksheets.Add();
            sheet.Name = "比較結果";
            // Deletes the second sheet until one remains, so the saved book holds only the result
            // sheet that Assert.Single checks.
            while (book.Worksheets.Count > 1)
            {
                book.Worksheets[2].Delete();
            }
            sheet.Cells[1, 1].Value = "差分番号";
            sheet.Cells[1, 8].Value = "ブック2の値";
            Excel.Range header = sheet.Range[sheet.Cells[1, 1], sheet.Cells[1, 8]];
            // Header row plus one row per result: rows 1 to 3, columns A to H, so A, H, row 1 and
            // row 3 are the outer edges.
            Excel.Range table = sheet.Range[sheet.Cells[1, 1], sheet.Cells[1 + results.Length, 8]];
            ExcelHelper.SetEdgeBoldLine(table);
            ExcelHelper.SetInsideContinuousLine(table);
            // Set after the inside lines, so the header's bottom border ends up double.
            ExcelHelper.SetBottomDoubleLine(header);
            for (int i = 0; i < results.Length; i++)
            {
                // results[1].Number is 2 and goes to row 2 + 1 = 3, which is why A3 must read 2.
                sheet.Cells[2 + i, 1].Value = results[i].Number;
                sheet.Cells[2 + i, 6].Value = results[i].DisplayType;
                sheet.Cells[2 + i, 7].Value = results[i].Value1;
            }
            // A separate block, outside the table, for checking SetContinuousLine alone.
            ExcelHelper.SetContinuousLine(sheet.Range["J1", "K2"]);
            book.SaveAs(path, null, null, null, null, null, Excel.XlSaveAsAccessMode.xlNoChange, null, null, null, null, null);
            book.Close(false);

            using (XLWorkbook saved = new XLWorkbook(path))
            {
                IXLWorksheet ws = Assert.Single(saved.Worksheets);
                Assert.Equal("比較結果", ws.Name);
                Assert.Equal("ブック2の値", ws.Cell("H1").GetText());
                Assert.Equal(2, ws.Cell("A3").GetDouble());
                Assert.Equal("数式", ws.Cell("F3").GetText());
                // The apostrophe prefix must yield plain text "=B3*2", not a formula.
                Assert.False(ws.Cell("G3").HasFormula);
                Assert.Equal("=B3*2", ws.Cell("G3").GetText());

                // 外枠は中線
                Assert.Equal(XLBorderStyleValues.Medium, ws.Cell("A2").Style.Border.LeftBorder);
                Assert.Equal(XLBorderStyleValues.Medium, ws.Cell("D1").Style.Border.TopBorder);
                Assert.Equal(XLBorderStyleValues.Medium, ws.Cell("H2").Style.Border.RightBorder);
                Assert.Equal(XLBorderStyleValues.Medium, ws.Cell("E3").Style.Border.BottomBorder);
                // 内側は細線、見出しの下は二重線
                Assert.Equal(XLBorderStyleValues.Thin, ws.Cell("C2").Style.Border.RightBorder);
                Assert.Equal(XLBorderStyleValues.Thin, ws.Cell("C2").Style.Border.BottomBorder);
                Assert.Equal(XLBorderStyleValues.Double, ws.Cell("B1").Style.Border.BottomBorder);

                // SetContinuousLine: 外側も内側も細線
                Assert.Equal(XLBorderStyleValues.Thin, ws.Cell("J1").Style.Border.LeftBorder);
                Assert.Equal(XLBorderStyleValues.Thin, ws.Cell("K2").Style.Border.BottomBorder);
                Assert.Equal(XLBorderStyleValues.Thin, ws.Cell("J1").Style.Border.RightBorder);
                Assert.Equal(XLBorderStyleValues.Thin, ws.Cell("J1").Style.Border.BottomBorder);
            }
            // Runs after the using block has disposed the workbook.
            File.Delete(path);
        }
    }
}
