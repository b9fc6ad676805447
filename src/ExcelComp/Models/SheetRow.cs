namespace ExcelComp.Models
{
    /// <summary>
    /// One row of a sheet; it holds nothing yet.
    /// </summary>
    public class SheetRow
    {
    }
}
