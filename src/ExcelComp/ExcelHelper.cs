/*
 * Static helpers that format Excel interop ranges and sheets. They center content, draw thin grid
 * lines, draw medium outer edges, draw a double bottom line, and freeze rows at the top. Each
 * border method writes the same four properties per edge: line style, automatic color, zero tint,
 * and weight. The methods differ only in which edges they touch and which style and weight they
 * use.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using System.Reflection;
using System.Windows;

namespace ExcelComp
{
    public static class ExcelHelper
    {
        /// <summary>
        /// Maps a WPF alignment value onto Excel's alignment constant. Only Center is supported;
        /// Left, Right or Stretch throw InvalidOperationException before the range is touched, so a
        /// failed call leaves the range's alignment as it was.
        /// </summary>
        public static void SetHorizontalAlignment(Range range, HorizontalAlignment horizontalAlignment)
        {
            object excelCenter;
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Center:
                    excelCenter = Constants.xlCenter;
                    break;
                default:
                    throw new InvalidOperationException();
            }
            range.HorizontalAlignment = excelCenter;
        }

        /// <summary>
        /// 引数で指定したRangeの表内側と外側に通常の線を引きます。
        /// </summary>
        /// <param name="range"></param>
        public static void SetContinuousLine(Range range)
        {
            // One borders variable is reused: it is reassigned to the next edge before that edge's
            // settings are written. Dropping a reassignment would make the following block
            // overwrite the previous edge instead of styling a new one.
            var borders = range.Borders[XlBordersIndex.xlEdgeLeft];
            borders.LineStyle = XlLineStyle.xlContinuous;
            borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            borders.TintAndShade = 0;
            borders.Weight = XlBorderWeight.xlThin;
            borders = range.Borders[XlBordersIndex.xlEdgeTop];
            borders.LineStyle = XlLineStyle.xlContinuous;
            borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            borders.TintAndShade = 0;
            borders.Weight = XlBorderWeight.xlThin;
            borders = range.Borders[XlBordersIndex.xlEdgeBottom];
            borders.LineStyle = XlLineStyle.xlContinuous;
            borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            borders.TintAndShade = 0;
            borders.Weight = XlBorderWeight.xlThin;
            borders = range.Borders[XlBordersIndex.xlEdgeRight];
            borders.LineStyle = XlLineStyle.xlContinuous;
            borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            borders.TintAndShade = 0;
            borders.Weight = XlBorderWeight.xlThin;
            borders = range.Borders[XlBordersIndex.xlInsideVertical];
            borders.LineStyle = XlLineStyle.xlContinuous;
            borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            borders.TintAndShade = 0;
            borders.Weight = XlBorderWeight.xlThin;
            borders = range.Borders[XlBordersIndex.xlInsideHorizontal];
            borders.LineStyle = XlLineStyle.xlContinuous;
            borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            borders.TintAndShade = 0;
            borders.Weight = XlBorderWeight.xlThin;
        }

        #region 線の種類引き方

        /// <summary>
        /// Outlines only the four outer edges with medium-weight continuous lines and leaves inner
        /// borders as they were. Calling SetInsideContinuousLine first and this afterwards gives a
        /// thin grid inside a bold frame.
        /// </summary>
        public static void SetEdgeBoldLine(Range range)
        {
            var borders = range.Borders[XlBordersIndex.xlEdgeLeft];
            borders.LineStyle = XlLineStyle.xlContinuous;
            borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            borders.TintAndShade = 0;
            borders.Weight = XlBorderWeight.xlMedium;
            borders = range.Borders[XlBordersIndex.xlEdgeTop];
            borders.LineStyle = XlLineStyle.xlContinuous;
            borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            borders.TintAndShade = 0;
            borders.Weight = XlBorderWeight.xlMedium;
            borders = range.Borders[XlBordersIndex.xlEdgeBottom];
            borders.LineStyle = XlLineStyle.xlContinuous;
            borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            borders.TintAndShade = 0;
            borders.Weight = XlBorderWeight.xlMedium;
            borders = range.Borders[XlBordersIndex.xlEdgeRight];
            borders.LineStyle = XlLineStyle.xlContinuous;
            borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            borders.TintAndShade = 0;
            borders.Weight = XlBorderWeight.xlMedium;
        }

        /// <summary>
        /// 引数で指定したRangeの表内側に通常の線を引きます。
        /// </summary>
        /// <param name="range"></param>
        public static void SetInsideContinuousLine(Range range)
        {
            // Only the lines between cells are set; the outer frame keeps whatever style it
            // already had.
            var borders = range.Borders[XlBordersIndex.xlInsideVertical];
            borders.LineStyle = XlLineStyle.xlContinuous;
            borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            borders.TintAndShade = 0;
            borders.Weight = XlBorderWeight.xlThin;
            borders = range.Borders[XlBordersIndex.xlInsideHorizontal];
            borders.LineStyle = XlLineStyle.xlContinuous;
            borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            borders.TintAndShade = 0;
            borders.Weight = XlBorderWeight.xlThin;
        }

        /// <summary>
        /// 引数で指定したRangeの表下に二重線を引きます。
        /// </summary>
        /// <param name="range"></param>
        public static void SetBottomDoubleLine(Range range)
        {
            var borders = range.Borders[XlBordersIndex.xlEdgeBottom];
            // Double style is paired with the thick weight here, while the other helpers use
            // continuous style with thin or medium weight.
            borders.LineStyle = XlLineStyle.xlDouble;
            borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            borders.TintAndShade = 0;
            borders.Weight = XlBorderWeight.xlThick;
        }

        #endregion

        /// <summary>
        /// Freezes rows 1 through endFreezeRow. Excel freezes above the selected row, so the row
        /// after the last one to keep is selected. For example, endFreezeRow 2 selects row 3 and
        /// keeps rows 1 and 2 in place while scrolling.
        /// </summary>
        public static void FreezeRow(_Worksheet sheet, int endFreezeRow)
        {
            // 指定した行までウインドウ枠を固定する
            sheet.Rows[endFreezeRow + 1, Missing.Value].Select();
            // FreezePanes is set on the application's active window rather than on the sheet, so
            // the sheet must be the one shown in that window for the freeze to apply to it.
            sheet.Application.ActiveWindow.FreezePanes = true;
        }
    }
}
