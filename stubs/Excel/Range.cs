// Stand-in for Excel's Range, Interior, Font and Border over a ClosedXML range.
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Microsoft.Office.Interop.Excel
{
    public class Range
    {
        internal Worksheet Worksheet;
        internal IXLRange XLRange;

        internal Range(Worksheet worksheet, IXLRange range)
        {
            Worksheet = worksheet;
            XLRange = range;
        }

        /// <summary>
        /// Takes an address ("A1", "$B$3", "F:F"), two addresses or two Ranges (the area between
        /// them), a row and a column number, or a row number with Missing.Value (the whole row).
        /// </summary>
        public Range this[object Cell1, object Cell2 = null]
        {
            get
            {
                IXLWorksheet sheet = Worksheet.Sheet;
                bool single = Cell2 == null || Cell2 == Missing.Value;

                if (Cell1 is int)
                {
                    return new Range(Worksheet, single ? sheet.Row((int)Cell1).AsRange() : sheet.Cell((int)Cell1, (int)Cell2).AsRange());
                }

                IXLRange first = ToXLRange(Cell1);
                IXLRange last = single ? first : ToXLRange(Cell2);
                return new Range(Worksheet, sheet.Range(first.RangeAddress.FirstAddress, last.RangeAddress.LastAddress));
            }
        }

        private IXLRange ToXLRange(object cell)
        {
            Range range = cell as Range;
            return range != null ? range.XLRange : Worksheet.Sheet.Range(((string)cell).Replace("$", ""));
        }

        /// <summary>
        /// Whole columns ("F:F") take the style as the columns' own, not cell by cell.
        /// </summary>
        private IXLStyle Style
        {
            get
            {
                IXLRangeAddress address = XLRange.RangeAddress;
                if (address.FirstAddress.RowNumber == 1 && address.LastAddress.RowNumber == XLHelper.MaxRowNumber)
                {
                    return Worksheet.Sheet.Columns(address.FirstAddress.ColumnNumber, address.LastAddress.ColumnNumber).Style;
                }
                return XLRange.Style;
            }
        }

        private IXLCell FirstCell
        {
            get { return XLRange.FirstCell(); }
        }

        public int Row
        {
            get { return XLRange.RangeAddress.FirstAddress.RowNumber; }
        }

        public int Column
        {
            get { return XLRange.RangeAddress.FirstAddress.ColumnNumber; }
        }

        /// <summary>
        /// "$A$1" for one cell, "$A$1:$C$5" for an area.
        /// </summary>
        public string Address
        {
            get
            {
                IXLRangeAddress address = XLRange.RangeAddress;
                string first = address.FirstAddress.ToStringFixed();
                return IsSingleCell ? first : first + ":" + address.LastAddress.ToStringFixed();
            }
        }

        private bool IsSingleCell
        {
            get { return XLRange.RowCount() == 1 && XLRange.ColumnCount() == 1; }
        }

        /// <summary>
        /// One cell gives its value (double, string, bool, DateTime or null); an area gives a
        /// 1-based object[rows, columns]. Setting writes every cell; text that begins with an
        /// apostrophe is stored as text without it.
        /// </summary>
        public dynamic Value
        {
            get { return IsSingleCell ? CellValue(FirstCell) : ToArray(CellValue); }
            set
            {
                XLCellValue cellValue = XLCellValue.FromObject((object)value);
                foreach (IXLCell cell in XLRange.Cells())
                {
                    cell.Value = cellValue;
                }
            }
        }

        /// <summary>
        /// "=…" for a formula cell, otherwise the value as text ("" where empty); an area gives a
        /// 1-based array of those.
        /// </summary>
        public dynamic Formula
        {
            get { return IsSingleCell ? CellFormula(FirstCell) : ToArray(CellFormula); }
        }

        /// <summary>
        /// 書式を適用した表示テキスト
        /// </summary>
        public dynamic Text
        {
            get { return FirstCell.GetFormattedString(); }
        }

        /// <summary>
        /// The cell's number format code; "General" when it has none.
        /// </summary>
        public string NumberFormatLocal
        {
            get
            {
                IXLNumberFormat format = FirstCell.Style.NumberFormat;
                string code;
                if (!string.IsNullOrEmpty(format.Format))
                {
                    return format.Format;
                }
                return BuiltInFormats.TryGetValue(format.NumberFormatId, out code) ? code : "General";
            }
        }

        /// <summary>
        /// The built-in number formats that a file names by id alone (ECMA-376, 18.8.30).
        /// </summary>
        private static readonly Dictionary<int, string> BuiltInFormats = new Dictionary<int, string>
        {
            { 0, "General" }, { 1, "0" }, { 2, "0.00" }, { 3, "#,##0" }, { 4, "#,##0.00" },
            { 9, "0%" }, { 10, "0.00%" }, { 11, "0.00E+00" }, { 12, "# ?/?" }, { 13, "# ??/??" },
            { 14, "mm-dd-yy" }, { 15, "d-mmm-yy" }, { 16, "d-mmm" }, { 17, "mmm-yy" },
            { 18, "h:mm AM/PM" }, { 19, "h:mm:ss AM/PM" }, { 20, "h:mm" }, { 21, "h:mm:ss" },
            { 22, "m/d/yy h:mm" }, { 37, "#,##0 ;(#,##0)" }, { 38, "#,##0 ;[Red](#,##0)" },
            { 39, "#,##0.00;(#,##0.00)" }, { 40, "#,##0.00;[Red](#,##0.00)" }, { 45, "mm:ss" },
            { 46, "[h]:mm:ss" }, { 47, "mmss.0" }, { 48, "##0.0E+0" }, { 49, "@" }
        };

        private static object CellValue(IXLCell cell)
        {
            XLCellValue value = cell.Value;
            switch (value.Type)
            {
                case XLDataType.Blank:
                    return null;
                case XLDataType.Boolean:
                    return value.GetBoolean();
                case XLDataType.Number:
                    return value.GetNumber();
                case XLDataType.DateTime:
                    return value.GetDateTime();
                case XLDataType.TimeSpan:
                    return value.GetTimeSpan().TotalDays;
                default:
                    return value.ToString(CultureInfo.InvariantCulture);
            }
        }

        private static object CellFormula(IXLCell cell)
        {
            if (cell.HasFormula)
            {
                return "=" + cell.FormulaA1;
            }
            object value = CellValue(cell);
            return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private object[,] ToArray(Func<IXLCell, object> read)
        {
            int rows = XLRange.RowCount(), columns = XLRange.ColumnCount();
            object[,] array = (object[,])Array.CreateInstance(typeof(object), new[] { rows, columns }, new[] { 1, 1 });
            for (int r = 1; r <= rows; r++)
            {
                for (int c = 1; c <= columns; c++)
                {
                    array[r, c] = read(XLRange.Cell(r, c));
                }
            }
            return array;
        }

        /// <summary>
        /// The cell at the last used row and the last used column; A1 on an empty sheet.
        /// </summary>
        public Range SpecialCells(XlCellType Type)
        {
            if (Type != XlCellType.xlCellTypeLastCell)
            {
                throw new NotSupportedException();
            }
            IXLCell last = Worksheet.Sheet.LastCellUsed(XLCellsUsedOptions.All);
            return new Range(Worksheet, (last ?? Worksheet.Sheet.Cell(1, 1)).AsRange());
        }

        /// <summary>
        /// Constants.xlCenter centres; any other value sets the general alignment.
        /// </summary>
        public object HorizontalAlignment
        {
            set
            {
                Style.Alignment.Horizontal = Convert.ToInt32(value) == (int)Constants.xlCenter
                    ? XLAlignmentHorizontalValues.Center : XLAlignmentHorizontalValues.General;
            }
        }

        public bool WrapText
        {
            set { Style.Alignment.WrapText = value; }
        }

        /// <summary>
        /// Sets the width of every column that the range spans.
        /// </summary>
        public double ColumnWidth
        {
            set
            {
                Worksheet.Sheet.Columns(Column, XLRange.RangeAddress.LastAddress.ColumnNumber).Width = value;
            }
        }

        public Interior Interior
        {
            get { return new Interior(Style); }
        }

        public Font Font
        {
            get { return new Font(Style); }
        }

        public Borders Borders
        {
            get { return new Borders(XLRange); }
        }

        /// <summary>
        /// Makes this range the selection of the active window.
        /// </summary>
        public void Select()
        {
            Worksheet.Application.ActiveWindow.Selection = this;
        }
    }

    public class Interior
    {
        private IXLStyle _Style;

        internal Interior(IXLStyle style)
        {
            _Style = style;
        }

        /// <summary>
        /// Excel's palette index of the fill colour.
        /// </summary>
        public int ColorIndex
        {
            set { _Style.Fill.BackgroundColor = XLColor.FromIndex(value); }
        }
    }

    public class Font
    {
        private IXLStyle _Style;

        internal Font(IXLStyle style)
        {
            _Style = style;
        }

        public string Name
        {
            set { _Style.Font.FontName = value; }
        }
    }

    public class Borders
    {
        private IXLRange _Range;

        internal Borders(IXLRange range)
        {
            _Range = range;
        }

        public Border this[XlBordersIndex Index]
        {
            get { return new Border(_Range, Index); }
        }
    }

    /// <summary>
    /// One kind of line of a range: an outer edge or the inside lines. The line is drawn again each
    /// time its style or weight is set. The lines keep the automatic colour.
    /// </summary>
    public class Border
    {
        private IXLRange _Range;
        private XlBordersIndex _Index;
        private XlLineStyle _LineStyle = XlLineStyle.xlContinuous;
        private XlBorderWeight _Weight = XlBorderWeight.xlThin;

        internal Border(IXLRange range, XlBordersIndex index)
        {
            _Range = range;
            _Index = index;
        }

        public XlLineStyle LineStyle
        {
            set { _LineStyle = value; Draw(); }
        }

        public XlBorderWeight Weight
        {
            set { _Weight = value; Draw(); }
        }

        /// <summary>
        /// ColorIndex and TintAndShade are taken as Excel takes them and not drawn.
        /// </summary>
        public object ColorIndex { get; set; }
        public double TintAndShade { get; set; }

        private void Draw()
        {
            XLBorderStyleValues style;
            if (_LineStyle == XlLineStyle.xlLineStyleNone)
            {
                style = XLBorderStyleValues.None;
            }
            else if (_LineStyle == XlLineStyle.xlDouble)
            {
                style = XLBorderStyleValues.Double;
            }
            else
            {
                switch (_Weight)
                {
                    case XlBorderWeight.xlHairline: style = XLBorderStyleValues.Hair; break;
                    case XlBorderWeight.xlMedium: style = XLBorderStyleValues.Medium; break;
                    case XlBorderWeight.xlThick: style = XLBorderStyleValues.Thick; break;
                    default: style = XLBorderStyleValues.Thin; break;
                }
            }

            switch (_Index)
            {
                case XlBordersIndex.xlEdgeLeft:
                    _Range.FirstColumn().Style.Border.LeftBorder = style;
                    break;
                case XlBordersIndex.xlEdgeTop:
                    _Range.FirstRow().Style.Border.TopBorder = style;
                    break;
                case XlBordersIndex.xlEdgeBottom:
                    _Range.LastRow().Style.Border.BottomBorder = style;
                    break;
                case XlBordersIndex.xlEdgeRight:
                    _Range.LastColumn().Style.Border.RightBorder = style;
                    break;
                case XlBordersIndex.xlInsideVertical:
                    for (int c = 1; c < _Range.ColumnCount(); c++)
                    {
                        _Range.Column(c).Style.Border.RightBorder = style;
                    }
                    break;
                case XlBordersIndex.xlInsideHorizontal:
                    for (int r = 1; r < _Range.RowCount(); r++)
                    {
                        _Range.Row(r).Style.Border.BottomBorder = style;
                    }
                    break;
            }
        }
    }
}
