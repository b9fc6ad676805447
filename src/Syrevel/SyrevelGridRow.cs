/*
 * Models one grid row whose header label sits on the row's own canvas. Setting the height pushes
 * the new size to the owning grid's row definition, the header label and every cell, then raises
 * change notification for bindings. The owning grid and the index are plain public fields that
 * callers must set before height changes reach the grid; until then only the header and the cells
 * are resized. The header brush falls back to the grid's brush when the row has none of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace Syrevel
{
    public class SyrevelGridRow: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, so a change with no subscribers
        /// does nothing.
        /// </summary>
        protected void NotifyPropertyChanged(String sName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sName));
            }
        }

        private double _Height = 25;

        public double Height
        {
            get { return _Height; }
            set {

                _Height = value;

                // Index must name an existing row definition in the grid's CellGrid, or the
                // indexer throws.
                if(this.SyrevelGrid != null)
                {
                    this.SyrevelGrid.CellGrid.RowDefinitions[this.Index].Height = new GridLength(value);
                }

                this.HeaderLabel.Height = value;
                if (this.SyrevelGrid != null)
                {
                    // Runs after the grid row has its new height, so the grid recalculates cell
                    // placement from row Index using the updated size.
                    this.SyrevelGrid.UpdateCellIndex(this.Index, 0);
                }

                // Every cell gets the same height as the header, which keeps the cells lined up
                // with it.
                this.Cells.ForEach(delegate (SyrevelGridCell cell)
                {
                    cell.Height = value;
                });
                NotifyPropertyChanged("Height");
            }
        }

        public String Header {
            // Returns the label content as text, so Content must be non-null by the time this is
            // read.
            get { return this.HeaderLabel.Content.ToString(); }
            set { this.HeaderLabel.Content = value; }
        }

        public Canvas RootCanvas = new Canvas();
        public Label HeaderLabel = new Label();
        public List<SyrevelGridCell> Cells = new List<SyrevelGridCell>();
        public SyrevelGrid SyrevelGrid;
        public int Index;

        private Brush _HeaderBrush;

        public Brush HeaderBrush { 

            get {
                // With no brush of its own, the row uses the grid's header brush, or transparent
                // while it is not attached to a grid; for example, setting HeaderBrush to null
                // after attaching makes the getter return the grid's brush.
                if(this._HeaderBrush == null)
                {
                    if (this.SyrevelGrid != null)
                    {
                        return this.SyrevelGrid.HeaderBrush;
                    }
                    else
                    {
                        return Brushes.Transparent;
                    }
                }
                else
                {
                    if (this._HeaderBrush != null)
                    {
                        return this._HeaderBrush;
                    }
                    else
                    {
                        return Brushes.Transparent;
                    }
                }
            } 
            set
            {
                this._HeaderBrush = value;
            }
        }
        public bool IsAdded;

        /// <summary>
        /// Gives header labels a 1-pixel border on the right and bottom edges only.
        /// </summary>
        private Thickness DefaultCellThickness = new Thickness(0, 0, 1, 1);

        public SyrevelGridRow()
        {
            // Overrides the field default of 25; SyrevelGrid is still null, so only the header
            // label and the empty cell list are resized.
            this.Height = 30;


            // Each row gets its own new gradient brush, so the fallback to the grid's brush
            // applies only if HeaderBrush is later set to null.
            this.HeaderBrush = CreateHeaderBrush();

            this.HeaderLabel.Background = this.HeaderBrush;
            this.HeaderLabel.HorizontalContentAlignment = HorizontalAlignment.Right;
            this.HeaderLabel.VerticalContentAlignment = VerticalAlignment.Bottom;
            this.HeaderLabel.Background = this.HeaderBrush;
            this.HeaderLabel.BorderBrush = System.Windows.Media.Brushes.LightBlue;
            this.HeaderLabel.BorderThickness = this.DefaultCellThickness;
            this.RootCanvas.Children.Add(this.HeaderLabel);
            this.HeaderLabel.Padding = new Thickness(1, 1, 1, 1);
        }

        /// <summary>
        /// The default header brush, shared with SyrevelGridColumn.
        /// </summary>
        internal static LinearGradientBrush CreateHeaderBrush()
        {
            // The relative points (0.5,0) and (0.5,1) run the gradient straight down the label,
            // from the first stop at the top edge to the second at the bottom; each call builds a
            // fresh brush.
            LinearGradientBrush linGradBrush = new LinearGradientBrush();
            linGradBrush.StartPoint = new Point(0.5, 0);
            linGradBrush.EndPoint = new Point(0.5, 1);
            linGradBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 249, 252, 253), 0.0));
            linGradBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 211, 220, 233), 1.0));
            return linGradBrush;
        }
    }
}
