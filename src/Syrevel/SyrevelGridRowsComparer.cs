using System;
using System.Collections.Generic;

namespace Syrevel
{
    /// <summary>
    /// Orders rows by the text of their cell in one column; Numeric cells compare as numbers with
    /// the commas removed. Descending reverses the order.
    /// </summary>
    public class SyrevelGridRowsComparer : IComparer<SyrevelGridRow>
    {
        private int _Column;
        private SortDirection _Direction;

        public SyrevelGridRowsComparer(int column, SortDirection direction)
        {
            _Column = column;
            _Direction = direction;
        }

        public int Compare(SyrevelGridRow x, SyrevelGridRow y)
        {
            SyrevelGridCell cell1 = x.Cells[_Column];
            SyrevelGridCell cell2 = y.Cells[_Column];
            int result;

            if (cell1.Type == SyrevelGridCellType.Numeric)
            {
                // Text that is not a number counts as 0.
                double value1, value2;
                double.TryParse((cell1.Text ?? "").Replace(",", ""), out value1);
                double.TryParse((cell2.Text ?? "").Replace(",", ""), out value2);
                result = value1.CompareTo(value2);
            }
            else
            {
                result = String.Compare(cell1.Text, cell2.Text);
            }

            return _Direction == SortDirection.Descending ? -result : result;
        }
    }
}
