using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syrevel
{
    /// <summary>
    /// Header label on its own canvas; the column twin of SyrevelGridRow. Cells copy its
    /// HorizontalAlignment and CellForeground when they are created.
    /// </summary>
    public class SyrevelGridColumn
    {
        private double _Width = 80;

        public double Width
        {
            get { return _Width; }
            set
            {
                _Width = value;

                this.HeaderLabel.Width = value;

                // Only an attached column resizes its grid column and cells.
                if (this.SyrevelGrid != null)
                {
                    this.SyrevelGrid.UpdateCellWidth(this.Index);
                }
            }
        }

        public String Header
        {
            // Returns null while no header was set.
            get { return this.HeaderLabel.Content as String; }
            set { this.HeaderLabel.Content = value; }
        }

        private HorizontalAlignment _HorizontalAlignment;

        public HorizontalAlignment HorizontalAlignment
        {
            get { return _HorizontalAlignment; }
            set
            {
                _HorizontalAlignment = value;
                this.HeaderLabel.HorizontalContentAlignment = value;
            }
        }

        public Canvas RootCanvas = new Canvas();
        public Label HeaderLabel = new Label();
        public SyrevelGrid SyrevelGrid;
        public int Index;
        public bool IsAdded;
        public bool IsAutoWidth;
        public bool IsReadOnly;
        public Brush CellForeground;
        public List<string> CellTextList;
        public SortDirection SortDirection;

        private Brush _HeaderBrush;

        public Brush HeaderBrush
        {
            get
            {
                // With no brush of its own the column uses the grid's brush, or Transparent while
                // detached.
                if (this._HeaderBrush != null)
                {
                    return this._HeaderBrush;
                }
                if (this.SyrevelGrid != null)
                {
                    return this.SyrevelGrid.HeaderBrush;
                }
                return Brushes.Transparent;
            }
            set
            {
                this._HeaderBrush = value;
            }
        }

        /// <summary>
        /// Only right and bottom edges, so neighbouring headers don't draw doubled lines.
        /// </summary>
        private Thickness DefaultCellThickness = new Thickness(0, 0, 1, 1);

        public SyrevelGridColumn()
        {
            this.HeaderLabel.Width = this.Width;

            this.HeaderBrush = SyrevelGridRow.CreateHeaderBrush();

            this.HeaderLabel.Background = this.HeaderBrush;
            this.HeaderLabel.VerticalContentAlignment = VerticalAlignment.Bottom;
            this.HeaderLabel.BorderBrush = System.Windows.Media.Brushes.LightBlue;
            this.HeaderLabel.BorderThickness = this.DefaultCellThickness;
            this.RootCanvas.Children.Add(this.HeaderLabel);
            this.HeaderLabel.Padding = new Thickness(1, 1, 1, 1);
        }
    }
}
