/*
 * Kinds of difference a compare reports; DisplayType falls back to the Value label.
 */
namespace ExcelComp.Models
{
    /// <summary>
    /// 差分の種別
    /// </summary>
    public enum CompareType
    {
        Value,
        Formula,
        Format
    }
}
