/*
 * Column sort state; the rows comparer reverses its order only for Descending.
 */
namespace Syrevel
{
    /// <summary>
    /// 列の並べ替え方向
    /// </summary>
    public enum SortDirection
    {
        None,
        Ascending,
        Descending
    }
}
