using System.Collections.Generic;
using System.Collections;

namespace Syrevel
{
    /// <summary>
    /// Rows of a grid; Clear also tells the owning grid.
    /// </summary>
    public class SyrevelGridRowCollection : SyrevelObservableCollection<SyrevelGridRow>, IList
    {
        // ###################################################
        // # 親BuhiGrid
        // ###################################################
        public SyrevelGrid SyrevelGrid;

        // ###################################################
        // # 操作
        // ###################################################

        public new void Clear()
        {
            // SyrevelGrid must be set before Clear is called, or the call after the clear throws.
            base.Clear();
            SyrevelGrid.RowCleared();
        }

        /// <summary>
        /// Routes IList.RemoveAt to the RemoveAt that raises the events, so binding code that
        /// removes rows through IList still fires them.
        /// </summary>
        void IList.RemoveAt(int index)
        {
            RemoveAt(index);
        }
    }
}
