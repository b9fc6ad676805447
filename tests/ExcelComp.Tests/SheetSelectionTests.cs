/*
 * Checks that SheetSelection.Clone gives an independent copy: changing the clone's Select and
 * Sheet1 leaves the original as it was, and Select starts out true.
 */
using ExcelComp.Models;
using Xunit;

namespace ExcelComp.Tests
{
    public class SheetSelectionTests
    {
        [Fact]
        public void TickingOffACloneLeavesTheOriginal()
        {
            SheetSelection original = new SheetSelection { Sheet1 = "Sheet1", Sheet2 = "" };

            SheetSelection clone = (SheetSelection)original.Clone();
            clone.Select = false;
            clone.Sheet1 = "changed";

            Assert.True(original.Select);
            Assert.Equal("Sheet1", original.Sheet1);
            Assert.Equal("", original.Sheet2);
            Assert.Equal("", clone.Sheet2);
        }
    }
}
