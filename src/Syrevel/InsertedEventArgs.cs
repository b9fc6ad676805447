#pragma warning disable 1591

using System;

namespace Syrevel
{
    /// <summary>
    /// Event data passed with the collection's Inserted event: the index the item now has.
    /// </summary>
    public class InsertedEventArgs : EventArgs
    {
        /// <summary>
        /// 挿入したアイテムのインデックス
        /// </summary>
        public int ItemIndex;
    }
}
