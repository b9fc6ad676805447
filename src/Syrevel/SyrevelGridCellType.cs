namespace Syrevel
{
    /// <summary>
    /// Numeric cells show thousands separators and are sorted by number.
    /// </summary>
    public enum SyrevelGridCellType
    {
        String,
        Numeric
    }
}
