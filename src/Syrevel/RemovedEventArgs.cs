#pragma warning disable 1591

using System;

namespace Syrevel
{
    /// <summary>
    /// Event data passed with the collection's PreviewRemoved and Removed events: the index the
    /// item had and the item itself.
    /// </summary>
    public class RemovedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// 削除したアイテムのインデックス
        /// </summary>
        public int ItemIndex;
        /// <summary>
        /// 削除したアイテム
        /// </summary>
        public T Item;
    }
}
