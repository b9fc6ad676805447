/*
 * Records, in order, the events SyrevelObservableCollection raises while items are added, inserted
 * and removed. Each handler gets the item as sender; the index comes from the event args.
 */
using System.Collections.Generic;
using Syrevel;
using Xunit;

namespace ExcelComp.Tests
{
    public class SyrevelObservableCollectionTests
    {
        [Fact]
        public void RaisesAddedInsertedAndBothRemovedEvents()
        {
            SyrevelObservableCollection<string> list = new SyrevelObservableCollection<string>();
            List<string> seen = new List<string>();
            list.Added += (sender, e) => seen.Add("Added " + sender);
            list.Inserted += (sender, e) => seen.Add("Inserted " + sender + " at " + ((InsertedEventArgs)e).ItemIndex);
            list.PreviewRemoved += (sender, e) =>
            {
                RemovedEventArgs<string> args = (RemovedEventArgs<string>)e;
                // Contains is queried inside the handler to show PreviewRemoved fires while b is
                // still in the list.
                seen.Add("PreviewRemoved " + args.Item + " at " + args.ItemIndex + " still in: " + list.Contains(args.Item));
            };
            list.Removed += (sender, e) =>
            {
                RemovedEventArgs<string> args = (RemovedEventArgs<string>)e;
                // By Removed, b is gone, though the args still carry it and its old index.
                seen.Add("Removed " + args.Item + " at " + args.ItemIndex + " still in: " + list.Contains(args.Item));
            };

            list.Add("a");
            list.Add("c");
            // Inserting raises only Inserted, never Added, as the expected sequence shows.
            list.Insert(1, "b");
            list.RemoveAt(1);

            Assert.Equal(new[]
            {
                "Added a",
                "Added c",
                "Inserted b at 1",
                "PreviewRemoved b at 1 still in: True",
                "Removed b at 1 still in: False",
            }, seen);
            Assert.Equal(new[] { "a", "c" }, list);
        }
    }
}
