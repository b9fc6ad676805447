namespace Syrevel
{
    /// <summary>
    /// Columns of a grid.
    /// </summary>
    public class SyrevelGridColumnCollection : SyrevelObservableCollection<SyrevelGridColumn>
    {
    }
}
