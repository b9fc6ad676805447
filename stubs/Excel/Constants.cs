// Stand-in for the Excel constants and enums that ExcelComp uses, with Excel's values.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Only xlCenter is defined here; Excel's Constants enum holds many more values.
    /// </summary>
    public enum Constants
    {
        xlCenter = -4108
    }

    public enum XlBordersIndex
    {
        xlEdgeLeft = 7,
        xlEdgeTop = 8,
        xlEdgeBottom = 9,
        xlEdgeRight = 10,
        xlInsideVertical = 11,
        xlInsideHorizontal = 12
    }

    public enum XlLineStyle
    {
        xlContinuous = 1,
        xlDouble = -4119,
        xlLineStyleNone = -4142
    }

    public enum XlColorIndex
    {
        xlColorIndexAutomatic = -4105,
        xlColorIndexNone = -4142
    }

    public enum XlBorderWeight
    {
        xlHairline = 1,
        xlThin = 2,
        xlMedium = -4138,
        xlThick = 4
    }

    public enum XlCellType
    {
        xlCellTypeLastCell = 11
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1,
        xlShared = 2,
        xlExclusive = 3
    }
}
