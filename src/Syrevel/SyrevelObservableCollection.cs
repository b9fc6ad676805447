/*
 * A List<T> that raises events when items are added at the end, inserted, or removed by index.
 * These methods hide the List<T> methods rather than override them, so the events fire only when
 * called through this type. Remove, Clear and AddRange inherited from List<T> raise no events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using System.Windows;

namespace Syrevel
{
    public class SyrevelObservableCollection<T> : List<T>
    {
        /// <summary>
        /// アイテムがコレクションの最後に追加された後に発生
        /// </summary>
        public event EventHandler Added =
            (sender, e) => { };

        /// <summary>
        /// アイテムがコレクション内に挿入された後に発生します
        /// </summary>
        public event EventHandler Inserted =
    (sender, e) => { };

        /// <summary>
        /// コレクションからアイテムが削除される前に発生
        /// </summary>
        public event EventHandler PreviewRemoved =
(sender, e) => { };

        /// <summary>
        /// コレクションからアイテムが削除された後に発生
        /// </summary>
        public event EventHandler Removed =
        (sender, e) => { };

        /// <summary>
        /// Raised with the item itself as the sender and null args. Each event starts with an empty
        /// handler, so it can be raised without a null check.
        /// </summary>
        public new void Add(T item)
        {
            base.Add(item);
            Added(item, null);
        }

        public new void Insert(int index, T item)
        {
            base.Insert(index, item);
            // The sender is the item, and the args carry the index it now occupies.
            Inserted(item, new InsertedEventArgs { ItemIndex = index });
        }

        public new void RemoveAt(int index)
        {
            // The item is read first, so an out-of-range index throws before either event fires.
            // PreviewRemoved sees the item still in the list and Removed sees it gone; both get a
            // null sender and the same index and item.
            T removeItem = this[index];
            PreviewRemoved(null, new RemovedEventArgs<T> { ItemIndex = index, Item = removeItem });
            base.RemoveAt(index);
            Removed(null, new RemovedEventArgs<T> { ItemIndex = index, Item = removeItem });
        }
    }
}
