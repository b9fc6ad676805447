using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Syrevel
{
    /// <summary>
    /// SyrevelGrid.xaml の相互作用ロジック
    /// </summary>
    public partial class SyrevelGrid : UserControl
    {
        /// <summary>
        /// Only the CLR wrappers below carry side effects such as filling the border rectangles,
        /// recoloring header labels or resizing the header strip. A value set through SetValue, a
        /// style or a binding is stored but is not applied until a wrapper runs, which is why
        /// UserControl_Loaded reassigns some of them. With no default in the metadata, the Brush
        /// properties start null, the int properties start at 0 and IsLastRowSorted starts false;
        /// the constructor then sets the values the control uses.
        /// </summary>
        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register("Rows", typeof(SyrevelGridRowCollection), typeof(SyrevelGrid), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register("Columns", typeof(SyrevelGridColumnCollection), typeof(SyrevelGrid));

        public static readonly DependencyProperty HorizontalBorderBrushProperty =
            DependencyProperty.Register("HorizontalBorderBrush", typeof(Brush), typeof(SyrevelGrid));

        public static readonly DependencyProperty VerticalBorderBrushProperty =
            DependencyProperty.Register("VerticalBorderBrush", typeof(Brush), typeof(SyrevelGrid));

        public static readonly DependencyProperty AlternateBackgroundProperty =
            DependencyProperty.Register("AlternateBackground", typeof(Brush), typeof(SyrevelGrid));

        public static readonly DependencyProperty IsLastRowSortedProperty =
            DependencyProperty.Register("IsLastRowSorted", typeof(bool), typeof(SyrevelGrid));

        public static readonly DependencyProperty HeaderBrushProperty =
            DependencyProperty.Register("HeaderBrush", typeof(Brush), typeof(SyrevelGrid), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty CurrentBorderBrushProperty =
            DependencyProperty.Register("CurrentBorderBrush", typeof(Brush), typeof(SyrevelGrid), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty OriginHeaderWidthProperty =
            DependencyProperty.Register("OriginHeaderWidth", typeof(int), typeof(SyrevelGrid), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty OriginHeaderHeightProperty =
            DependencyProperty.Register("OriginHeaderHeight", typeof(int), typeof(SyrevelGrid), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty OriginHeaderBrushProperty =
            DependencyProperty.Register("OriginHeaderBrush", typeof(Brush), typeof(SyrevelGrid), new FrameworkPropertyMetadata());


        /// <summary>
        /// While true, adding, inserting, removing and sorting rows rewrite the row headers as 1,
        /// 2, 3 and so on.
        /// </summary>
        private bool fIsAutoRowHeader = true;
        public bool IsAutoRowHeader
        {
            get
            {
                return fIsAutoRowHeader;
            }
            set
            {
                fIsAutoRowHeader = value;
                // This runs whether the new value is true or false, so any assignment rewrites
                // every header to its 1-based position once.
                UpdateAutoRowHeader(0);
            }
        }

        public SyrevelGridRowCollection Rows
        {
            get
            {
                return (SyrevelGridRowCollection)this.GetValue(RowsProperty);
            }
            set
            {
                this.SetValue(RowsProperty, value);
            }
        }

        public SyrevelGridColumnCollection Columns
        {
            get
            {
                return (SyrevelGridColumnCollection)this.GetValue(ColumnsProperty);
            }
            set
            {
                this.SetValue(ColumnsProperty, value);
            }
        }

        /// <summary>
        /// The thick line under the column header row. The constructor places it, and
        /// HorizontalBorderBrush fills it.
        /// </summary>
        private Rectangle HorizontalBorder = new Rectangle();
        public Brush HorizontalBorderBrush
        {
            get
            {
                return (Brush)this.GetValue(HorizontalBorderBrushProperty);
            }
            set
            {
                this.SetValue(HorizontalBorderBrushProperty, value);
                HorizontalBorder.Fill = value;
            }
        }

        private Rectangle VerticalBorder = new Rectangle();
        public Brush VerticalBorderBrush
        {
            get
            {
                return (Brush)this.GetValue(VerticalBorderBrushProperty);
            }
            set
            {
                this.SetValue(VerticalBorderBrushProperty, value);
                VerticalBorder.Fill = value;
            }
        }

        public Brush AlternateBackground
        {
            get
            {
                return (Brush)this.GetValue(AlternateBackgroundProperty);
            }
            set
            {
                this.SetValue(AlternateBackgroundProperty, value);
            }
        }

        public bool IsLastRowSorted
        {
            get
            {
                return (bool)this.GetValue(IsLastRowSortedProperty);
            }
            set
            {
                this.SetValue(IsLastRowSortedProperty, value);
            }
        }

        public Brush HeaderBrush
        {
            get
            {
                return (Brush)this.GetValue(HeaderBrushProperty);
            }
            set
            {
                this.SetValue(HeaderBrushProperty, value);
                // The origin label follows HeaderBrush only while no OriginHeaderBrush of its own
                // is stored; the OriginHeaderBrush setter never recolors the label itself.
                if (this.GetValue(OriginHeaderBrushProperty) == null)
                {
                    OriginHeaderLabel.Background = value;
                }
            }
        }

        public Brush CurrentBorderBrush
        {
            get
            {
                return (Brush)this.GetValue(CurrentBorderBrushProperty);
            }
            set
            {
                this.SetValue(CurrentBorderBrushProperty, value);
                CurrentCellLabel.BorderBrush = value;
            }
        }

        /// <summary>
        /// This property has the same name as the inherited Control.BorderBrush, so only code that
        /// holds a SyrevelGrid-typed reference runs this setter. A write through a Control
        /// reference or straight to the dependency property stores the brush without recoloring the
        /// origin header and the column headers. Columns must exist before the first assignment,
        /// which the constructor ensures.
        /// </summary>
        public Brush BorderBrush
        {
            get
            {
                return (Brush)this.GetValue(Control.BorderBrushProperty);
            }
            set
            {
                this.SetValue(Control.BorderBrushProperty, value);
                OriginHeaderLabel.BorderBrush = value;
                Columns.ForEach(item =>
                {
                    item.HeaderLabel.BorderBrush = value;
                });
            }
        }

        /// <summary>
        /// Both are -1 when there is no current cell. SelectCell sets them and SetNoCurrentCell
        /// resets them, and CurrentRow, CurrentColumn and CurrentCell read them.
        /// </summary>
        public int CurrentRowIndex = -1;
        public int CurrentColumnIndex = -1;
        /// <summary>
        /// The column and direction of the last header-click sort; the parameterless Sort replays
        /// them.
        /// </summary>
        public int SortColumn;
        public SortDirection SortDirection;

        /// <summary>
        /// While true, typing, paste, cut, Backspace, Delete, F2 and double-click leave every cell
        /// unchanged, and SelectCell skips the IME and list-button updates.
        /// </summary>
        public bool IsReadOnly;

        public string OriginHeader
        {
            get
            {
                return OriginHeaderLabel.Content.ToString();
            }
            set
            {
                OriginHeaderLabel.Content = value;
            }
        }

        public int OriginHeaderWidth
        {
            get
            {
                return (int)this.GetValue(OriginHeaderWidthProperty);
            }
            set
            {
                this.SetValue(OriginHeaderWidthProperty, value);

                // Column 0 of RootGrid holds the row headers, so this sets the width of the left
                // header strip, and every existing row header canvas and label follows it.
                RootGrid.ColumnDefinitions[0].Width = new GridLength(value);
                Rows.ForEach(item =>
                {
                    item.RootCanvas.Width = value;
                    item.HeaderLabel.Width = value;
                    return;
                });
            }
        }

        public int OriginHeaderHeight
        {
            get
            {
                return (int)this.GetValue(OriginHeaderHeightProperty);
            }
            set
            {
                this.SetValue(OriginHeaderHeightProperty, value);

                // Row 0 of RootGrid holds the column headers, so this sets the height of the top
                // header strip, and every existing column header follows it.
                RootGrid.RowDefinitions[0].Height = new GridLength(value);

                Columns.ForEach(item =>
                {
                    item.RootCanvas.Height = value;
                    item.HeaderLabel.Height = value;
                    return;
                });
            }
        }

        public Brush OriginHeaderBrush
        {
            get
            {
                // The getter falls back in order: the stored brush, then HeaderBrush, then
                // Transparent. Example: with nothing stored and HeaderBrush null, callers get
                // Transparent, never null.
                Brush brush = (Brush)this.GetValue(OriginHeaderBrushProperty);
                if (brush != null)
                {
                    return brush;
                }
                else
                {
                    if (HeaderBrush != null)
                    {
                        return HeaderBrush;
                    }
                    else
                    {
                        return Brushes.Transparent;
                    }
                }
            }
            set
            {
                this.SetValue(OriginHeaderBrushProperty, value);
            }
        }

        public SyrevelGridRow CurrentRow
        {
            get
            {
                // Only -1 is checked here, so an index that is still set after rows were removed
                // is passed straight to the collection indexer; CurrentCell checks the bounds as
                // well.
                if (CurrentRowIndex == -1)
                {
                    return null;
                }
                else
                {
                    return Rows[CurrentRowIndex];
                }
            }
        }

        public SyrevelGridColumn CurrentColumn
        {
            get
            {
                if (CurrentColumnIndex == -1)
                {
                    return null;
                }
                else
                {
                    return Columns[CurrentColumnIndex];
                }
            }
        }

        public SyrevelGridCell CurrentCell
        {
            get
            {
                // The extra checks against Rows.Count and Columns.Count make this return null for
                // stale indexes, whereas GetCell would throw InvalidOperationException.
                if (CurrentRowIndex == -1 || CurrentRowIndex >= Rows.Count || CurrentColumnIndex == -1 || CurrentColumnIndex >= Columns.Count)
                {
                    return null;
                }
                return GetCell(CurrentRowIndex, CurrentColumnIndex);
            }
        }

        /// <summary>
        /// Each event starts with an empty handler, so the Invoke calls throughout the class never
        /// meet a null delegate. Every event is raised with a null sender.
        /// </summary>
        public event EventHandler CellChanged = (sender, e) => { };
        public event EventHandler CurrentCellChanging = (sender, e) => { };
        public event EventHandler CurrentCellChanged = (sender, e) => { };
        public event EventHandler CurrentRowChanging = (sender, e) => { };
        public event EventHandler CurrentRowChanged = (sender, e) => { };

        public SyrevelGrid()
        {
            // This must run first, because everything below uses elements that the XAML creates,
            // such as RootGrid, CellGrid and OriginHeaderLabel.
            InitializeComponent();

            //sort
            CanUserSort = false;

            IsLastRowSorted = true;

            // Rows and Columns are created before OriginHeaderWidth, OriginHeaderHeight and
            // BorderBrush are assigned further down, because those setters iterate the
            // collections.
            Rows = new SyrevelGridRowCollection();
            Rows.SyrevelGrid = this;
            Columns = new SyrevelGridColumnCollection();
            IsReadOnly = false;

            CurrentBorderBrush = Brushes.Black;

            // A 2000 by 3 rectangle sits at the top edge of RootGrid row 1, and the -2 top margin
            // pulls it up over the seam below the header row. It spans 255 columns and has a
            // z-index of 1500, which keeps it above the header and cell content. With hit testing
            // off, clicks pass through it.
            HorizontalBorder.Width = 2000;
            HorizontalBorder.Height = 3;
            HorizontalBorder.Margin = new Thickness(0, -2, 0, 0);
            Grid.SetRow(HorizontalBorder, 1);
            Grid.SetColumnSpan(HorizontalBorder, 255);
            Canvas.SetZIndex(HorizontalBorder, 1500);
            HorizontalBorder.VerticalAlignment = VerticalAlignment.Top;
            HorizontalBorderBrush = Brushes.Black;
            HorizontalBorder.IsHitTestVisible = false;
            RootGrid.Children.Add(HorizontalBorder);

            // This mirrors the horizontal line: a 3 by 2000 rectangle at the left edge of RootGrid
            // column 1 covers the seam beside the row headers and lets clicks pass through.
            VerticalBorder.Width = 3;
            VerticalBorder.Height = 2000;
            VerticalBorder.Margin = new Thickness(-2, 0, 0, 0);
            Grid.SetColumn(VerticalBorder, 1);
            Grid.SetRowSpan(VerticalBorder, 255);
            Canvas.SetZIndex(VerticalBorder, 1500);
            VerticalBorder.HorizontalAlignment = HorizontalAlignment.Left;
            VerticalBorderBrush = Brushes.Black;
            VerticalBorder.IsHitTestVisible = false;
            RootGrid.Children.Add(VerticalBorder);


            // These go through the setters so that RootGrid's first column and first row get their
            // sizes; the setters find both collections still empty.
            OriginHeaderWidth = 40;
            OriginHeaderHeight = 25;

            // A two-stop gradient from top to bottom. SelectCell paints it on the current row
            // header and the current column header, and SetNoCurrentCell puts back each header's
            // own HeaderBrush.
            CurrentHeaderBrush.StartPoint = new Point(0.5, 0.0);
            CurrentHeaderBrush.EndPoint = new Point(0.5, 1.0);
            CurrentHeaderBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 249, 217, 159), 0));
            CurrentHeaderBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 241, 193, 95), 1));

            // A diagonal gradient from the top-right corner to the bottom-left corner, with both
            // stops at alpha 192 of 255, so content behind it stays partly visible.
            CurrentCellBrush.StartPoint = new Point(1.0, 0.0);
            CurrentCellBrush.EndPoint = new Point(0, 1);
            CurrentCellBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(192, 249, 217, 159), 0));
            CurrentCellBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(192, 241, 193, 95), 1));

            this.BorderBrush = Brushes.LightBlue;

            // OriginHeaderBrush stays unset, so its getter falls back to HeaderBrush and the
            // HeaderBrush setter goes on recoloring the origin label.
            OriginHeaderBrush = null;

            // The drop-down shown over cells that have an Items list. CurrentCell_Changed fills
            // it, positions it and shows or hides it.
            cboItems.Width = 150;
            cboItems.Height = 50;
            Canvas.SetZIndex(cboItems, 1000);
            cboItems.Visibility = System.Windows.Visibility.Hidden;
            cboItems.SelectionChanged += (sender, e) =>
            {
                // SelectedIndex becomes -1 when CurrentCell_Changed clears the items, and that
                // transient state must not be written into a cell.
                if (cboItems.SelectedIndex == -1)
                {
                    return;
                }

                SyrevelGridCell currentCell = CurrentCell;

                // The cell's Value holds the chosen index as a boxed int. Example: with Value 2
                // and Items A, B, C, choosing index 0 sets Value to 0 and Text to "A" and raises
                // CellChanged. When CurrentCell_Changed sets SelectedIndex to the stored Value,
                // the indexes match, so merely moving onto a cell raises no CellChanged.
                int nOldIndex = (int)currentCell.Value;
                if (cboItems.SelectedIndex != nOldIndex)
                {
                    currentCell.Value = cboItems.SelectedIndex;
                    currentCell.Text = currentCell.Items[(int)currentCell.Value];
                    CellChanged.Invoke(null, null);
                }

            };
            CellGrid.Children.Add(cboItems);

            // From here the collections drive the visual grid: every add, insert or remove runs
            // the matching handler below.
            Rows.Added += new EventHandler(Rows_Added);
            Rows.Inserted += new EventHandler(Rows_Inserted);
            Rows.Removed += new EventHandler(Rows_Removed);


            Columns.Added += new EventHandler(Columns_Added);
            Columns.Inserted += new EventHandler(Columns_Inserted);
            Columns.Removed += new EventHandler(Columns_Removed);

            // This handler is attached after the empty default and before any handler a consumer
            // attaches, so the combo box is already placed when those handlers run.
            CurrentCellChanged += new EventHandler(CurrentCell_Changed);

            OriginHeaderLabel.BorderBrush = Brushes.LightBlue;
            OriginHeaderLabel.BorderThickness = DefaultCellThickness ;

            //セル編集用
            CellEditTextBox.AcceptsReturn = false;
            CellEditTextBox.AcceptsTab = false;
            CellEditTextBox.VerticalContentAlignment = VerticalAlignment.Bottom;
            CellEditTextBox.BorderThickness = CurrentCellThickness;
            CellEditTextBox.Padding = new Thickness(-2, 2, 2, 0);
            CellEditTextBox.Background = Brushes.Transparent;
            CellEditTextBox.Visibility = System.Windows.Visibility.Collapsed;
            CellEditTextBox.LostFocus += (sender2, e2) =>
            {
                // Losing focus commits the edit. EndEdit returns at once when no edit is open, so
                // a stray LostFocus does nothing.
                EndEdit(true);
            };
            CellEditTextBox.KeyDown += (sender2, e2) =>
            {
                // Return moves focus back to the grid, and the resulting LostFocus commits through
                // EndEdit(true). Escape cancels first, so the LostFocus that may follow finds no
                // open edit.
                if (e2.Key == Key.Return)
                {
                    this.Focus();
                }
                else if (e2.Key == Key.Escape)
                {
                    EndEdit(false);
                }
            };
            CellGrid.Children.Add(CellEditTextBox);

            //Current
            CurrentCellLabel.Visibility = Visibility.Hidden;
            // The overlay is not hit-testable, so clicks reach the cell beneath it and
            // double-click editing still works.
            CurrentCellLabel.IsHitTestVisible = false;
            CurrentCellLabel.BorderThickness = CurrentCellThickness;
            CurrentCellLabel.BorderBrush = Brushes.Black;
            CellGrid.Children.Add(CurrentCellLabel);

            //スクロール通知用
            ScrollLabel.Focusable = true;
            // ScrollToActiveCell moves this label onto the current cell and focuses it; that is
            // why it must be focusable.
            CellGrid.Children.Add(ScrollLabel);

            // With a z-index of 15000 the overlay draws above the combo box and the edit box, both
            // of which use 10000.
            Canvas.SetZIndex(CurrentCellLabel, 15000);

            CellListExpandButton.Content = "▼";
            CellListExpandButton.Width = 25;
            CellListExpandButton.Height = 25;
            // The button is not focusable, so clicking it leaves keyboard focus, and any open edit
            // box, where they are.
            CellListExpandButton.Focusable = false;
            CellListExpandButton.Visibility = Visibility.Collapsed;
            CellListExpandButton.Click += (sender2, e2) =>
            {
                // The button toggles the list: a second click only closes it.
                if (CellListBox.Visibility == Visibility.Visible)
                {
                    CellListBox.Visibility = Visibility.Collapsed;
                    return;
                }

                // When the cleared list had a selection, clearing raises SelectionChanged with no
                // selected value. That handler then only collapses the list, and the list is made
                // visible again at the end of this click.
                CellListBox.Items.Clear();
                if (CurrentColumnIndex != -1)
                {
                    List<String> items = Columns[CurrentColumnIndex].CellTextList;
                    if (items != null)
                    {
                        items.ForEach(item =>
                        {
                            CellListBox.Items.Add(item);
                        });
                    }
                }
                // The list opens just below the current cell and is 25 wider than the cell, so it
                // also spans the 25-wide button. Example: a cell 80 wide gives a list 105 wide.
                CellListBox.Width = CurrentCell.Width + 25;
                CellListBox.Margin = new Thickness(CurrentCell.Margin.Left, CurrentCell.Margin.Top + CurrentCell.ActualHeight, 0, 0);
                CellListBox.Visibility = Visibility.Visible;
            };
            CellGrid.Children.Add(CellListExpandButton);
            Canvas.SetZIndex(CellListExpandButton, 15000);

            CellListBox.Width = 100;
            CellListBox.Height = 100;
            CellListBox.Background = Brushes.White;
            CellListBox.Visibility = Visibility.Collapsed;
            CellListBox.SelectionChanged += (sender2, e2) =>
            {
                // Picking an entry copies its text into the current cell and closes the list;
                // clicking empty space with nothing selected only closes it.
                if (CellListBox.SelectedValue != null)
                {
                    CurrentCell.Text = CellListBox.SelectedValue.ToString();
                }
                CellListBox.Visibility = Visibility.Collapsed;
            };
            CellGrid.Children.Add(CellListBox);
            Canvas.SetZIndex(CellListBox, 15000);
        }

        public void Dump()
        {
            // Writes, for each row index, the height of the RowHeaderGrid row definition at that
            // index to the console.
            Console.WriteLine("Starting Dump");
            for (int i=0;i<Rows.Count; i++)
            {
                Console.WriteLine(RowHeaderGrid.RowDefinitions[i].Height);
            }
            Console.WriteLine("Ending Dump");
        }

        private void InitCell(SyrevelGridCell cell)
        {
            // This sets up a cell's look and grid position from its Column, Row, RowIndex and
            // ColumnIndex, so callers must assign those first.
            cell.Content = "";
            cell.Width = cell.Column.Width;
            cell.Height = cell.Row.Height;
            cell.HorizontalAlignment = HorizontalAlignment.Left;
            cell.VerticalAlignment = VerticalAlignment.Top;
            Grid.SetRow(cell, cell.RowIndex);
            Grid.SetColumn(cell, cell.ColumnIndex);
            cell.Padding = new Thickness(2, 2, 2, 2);
            cell.BorderBrush = this.BorderBrush;
            // Only the right and bottom edges are drawn, so neighbouring cells share one line
            // instead of drawing two.
            cell.BorderThickness = DefaultCellThickness;

            cell.MouseDoubleClick += (sender2, e2) =>
            {
                // Double-click opens the editor with the cell's existing text (fErase is false),
                // and only when both the grid and the column allow edits.
                if (IsReadOnly == false && CurrentColumn.IsReadOnly == false)
                {
                    BeginEdit("", false);
                }
            };
        }

        //IME表示位置
        public void UpdateImePosition()
        {
            try
            {
                // The current cell's top-left corner in screen coordinates; the window found below
                // is moved to this point.
                var p = this.CurrentCell.PointToScreen(new Point(0, 0));
                IntPtr hWnd;
                // The window is looked up by class name and title, both CiceroUIWndFrame; when
                // there is none, the method leaves and nothing moves.
                IntPtr hWnd1 = Win32.FindWindow("CiceroUIWndFrame", "CiceroUIWndFrame");
                if (hWnd1 == IntPtr.Zero)
                {
                    return;
                }
                if (Win32.IsWindowVisible(hWnd1))
                {
                    hWnd = hWnd1;
                }
                else
                {
                    // When the found frame is hidden, the next frame of the same class in the order
                    // is moved instead.
                    hWnd = Win32.FindWindowEx(IntPtr.Zero, hWnd1, "CiceroUIWndFrame", "CiceroUIWndFrame");
                    if (hWnd == IntPtr.Zero)
                    {
                        return;
                    }
                }
                // The flags keep the window's size and z-order and keep it from being activated,
                // so only its position changes. Any exception, for example from a null
                // CurrentCell, is swallowed, so SelectCell carries on.
                Win32.SetWindowPos(
                    hWnd,
                    IntPtr.Zero,
                    Convert.ToInt32(p.X),
                    Convert.ToInt32(p.Y),
                    0,
                    0,
                    Win32.SetWindowPosOperations.SWP_NOSIZE |
                    Win32.SetWindowPosOperations.SWP_NOZORDER |
                    Win32.SetWindowPosOperations.SWP_NOACTIVATE);
            }
            catch { }
        }

        public void UpdateAutoRowHeader(int nStartRow)
        {
            // The numbering is 1-based from the given row to the end. Example: with five rows and
            // a start of 2, rows 2, 3 and 4 get "3", "4" and "5".
            for (int row = nStartRow; row < Rows.Count; row++)
            {
                Rows[row].Header = (row + 1).ToString();
            }
        }

        private void InitRowHeader(SyrevelGridRow row)
        {
            // This runs for every add or insert and again from UserControl_Loaded. The row's
            // canvas joins RowHeaderGrid only once, guarded by IsAdded.
            RowHeaderGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(DefaultCellHeight) });

            if (!row.IsAdded)
            {
                RowHeaderGrid.Children.Add(row.RootCanvas);
                row.IsAdded = true;
            }
            row.HeaderLabel.Width = OriginHeaderWidth;
            row.HeaderLabel.Height = row.Height;
            row.HeaderLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
            row.HeaderLabel.BorderBrush = BorderBrush;
            Grid.SetRow(row.RootCanvas, row.Index);
            row.HeaderLabel.Background = row.HeaderBrush;
            // The handler reads row.Index at click time, so after inserts, removals or sorts it
            // still selects the row's current position, in column 0.
            row.HeaderLabel.MouseDown += (sender1, e1) =>
            {
                SelectCell(row.Index, 0);
            };
        }

        /// <summary>
        /// Measures the header text and then each cell's text, the last row's included. Example:
        /// widest text 62 gives width 70; anything narrower than 10 gives width 10.
        /// </summary>
        public void UpdateAutoColumnWidth(int nColumnIndex)
        {
            // With no rows the width stays as it is, even when the header has text.
            if (Rows.Count == 0)
            {
                return;
            }

            double fMaxTextLength = 0.0;

            string sText = Columns[nColumnIndex].Header;

            // The loop runs Rows.Count + 1 times. Each pass measures the text prepared by the
            // previous one, then loads the next cell's text. Example: with 3 rows the passes
            // measure the header, then cells 0, 1 and 2. A null header or cell text is measured as
            // an empty string.
            for (int nRow = 0; nRow <= Rows.Count; nRow++)
            {
                if (sText == null)
                {
                    sText = "";
                }
                // The width is measured with the ja-JP culture, the typeface named here and the
                // control's FontSize, so it matches the screen only when cells use that font.
                FormattedText text = new FormattedText(
            sText,
            System.Globalization.CultureInfo.GetCultureInfo("ja-JP"),
            FlowDirection.LeftToRight,
             new Typeface("メイリオ"),
            this.FontSize,
            Brushes.Black
            );

                double fTextWidth = text.Width;
                if (fTextWidth > fMaxTextLength)
                {
                    fMaxTextLength = fTextWidth;
                }

                if (nRow < Rows.Count)
                {
                    sText = GetCell(nRow, nColumnIndex).Text;
                }
            }

            if (fMaxTextLength >= 10)
            {
                Columns[nColumnIndex].Width = fMaxTextLength + 8;
            }
            else
            {
                Columns[nColumnIndex].Width = 10;
            }
        }

        private void CurrentCell_Changed(object sender, EventArgs e)
        {
            // Runs after every SelectCell through CurrentCellChanged. A cell with Items gets the
            // combo box laid over it at the same size; for any other cell the combo box is hidden.
            SyrevelGridCell cell = CurrentCell;
            if (cell.Items != null)
            {
                cboItems.Items.Clear();
                cell.Items.ForEach(item =>
                {
                    cboItems.Items.Add(item);
                });
                // This is set only after the items are filled, so the combo box's handler sees an
                // index equal to Value and writes nothing back.
                cboItems.SelectedIndex = (int)cell.Value;
                cboItems.Width = cell.Width;
                cboItems.Height = cell.Height;
                Grid.SetRow(cboItems, cell.RowIndex);
                Grid.SetColumn(cboItems, cell.ColumnIndex);
                Canvas.SetZIndex(cboItems, 10000);
                cboItems.Visibility = Visibility.Visible;
            }
            else
            {
                cboItems.Visibility = Visibility.Hidden;
            }
        }

        private void Rows_Added(object sender, EventArgs e)
        {
            int nHeight = DefaultCellHeight;

            RowHeaderGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(nHeight) });

            // The collection raises this event with the new row as the sender, after the row has
            // been appended, so its index is Count - 1.
            SyrevelGridRow row = (SyrevelGridRow)sender;
            int nRowIndex = Rows.Count - 1;
            row.SyrevelGrid = this;
            row.Index = nRowIndex;

            InitRowHeader(row);

            CellGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(nHeight) });

            for (int col = 0; col < Columns.Count; col++)
            {
                SyrevelGridColumn column = Columns[col];
                // Each new cell takes its column's content alignment and, when set, the column's
                // CellForeground.
                SyrevelGridCell cell = new SyrevelGridCell() { HorizontalAlignment = HorizontalAlignment.Stretch };
                cell.HorizontalContentAlignment = column.HorizontalAlignment;
                cell.Row = row;
                cell.Column = column;
                cell.RowIndex = nRowIndex;
                cell.ColumnIndex = col;
                InitCell(cell);
                if (Columns[col].CellForeground != null)
                {
                    cell.Foreground = Columns[col].CellForeground;
                }

                cell.Height = Rows[nRowIndex].Height;

                CellGrid.Children.Add(cell);

                Rows[nRowIndex].Cells.Add(cell);
            }

            row.Height = nHeight;

            if (IsAutoRowHeader)
            {
                UpdateAutoRowHeader(nRowIndex);
            }

            // Both grids get the sum of all row heights. Example: three rows of 25 give
            // GetRowTop(2) = 50, plus 25, for a total of 75.
            double fTotalHeight = GetRowTop(Rows.Count - 1) + Rows[Rows.Count - 1].Height;
            RowHeaderGrid.Height = fTotalHeight;
            CellGrid.Height = fTotalHeight;

            // When the first row arrives and columns already exist, the top-left cell becomes
            // current, so a current cell exists from then on.
            if (Rows.Count == 1 && Columns.Count > 0)
            {
                SelectCell(0, 0);
            }
        }

        private void Rows_Inserted(object sender, EventArgs e)
        {
            var args = e as InsertedEventArgs;
            SyrevelGridRow row = (SyrevelGridRow)sender;
            // Inserted events carry the target index in InsertedEventArgs; the row at that index
            // is the new one, so its cells are appended in column order.
            int nRowIndex = args.ItemIndex;
            row.SyrevelGrid = this;
            row.Index = nRowIndex;

            InitRowHeader(row);

            CellGrid.RowDefinitions.Insert(nRowIndex, new RowDefinition() { Height = new GridLength(DefaultCellHeight) });

            for (int col = 0; col < Columns.Count; col++)
            {
                SyrevelGridColumn column = Columns[col];
                SyrevelGridCell cell = new SyrevelGridCell();
                cell.Row = row;
                cell.Column = column;
                cell.RowIndex = nRowIndex;
                cell.ColumnIndex = col;
                InitCell(cell);
                if (Columns[col].CellForeground != null)
                {
                    cell.Foreground = column.CellForeground;
                }
                CellGrid.Children.Add(cell);

                Rows[nRowIndex].Cells.Add(cell);
            }

            row.Height = DefaultCellHeight;
            // This renumbers the inserted row and every row below it. Example: inserting at 2 into
            // five rows gives the rows now at positions 2 to 5 the indexes 2 to 5 and matching
            // grid rows.
            UpdateCellIndex(nRowIndex, 0);
            UpdateBackground();

            if (IsAutoRowHeader)
            {
                UpdateAutoRowHeader(nRowIndex);
            }

            if (Rows.Count == 1 && Columns.Count > 0)
            {
                SelectCell(0, 0);
            }
        }

        private void Rows_Removed(object sender, EventArgs e)
        {
            var args = e as RemovedEventArgs<SyrevelGridRow>;

            int nRowIndex = args.ItemIndex;

            // The current position is saved and then cleared. UpdateCellIndex therefore does not
            // try to reselect a removed position, and SelectCell later sees no old row, so
            // CurrentRowChanging and CurrentRowChanged are not raised.
            int nOrigRow = CurrentRowIndex;
            int nOrigColumn = CurrentColumnIndex;

            CurrentRowIndex = -1;
            CurrentColumnIndex = -1;

            // The row definition at the removed index goes, so the grid rows below it move up by
            // one.
            CellGrid.RowDefinitions.Remove(CellGrid.RowDefinitions[nRowIndex]);

            SyrevelGridRow row = args.Item;
            row.HeaderLabel.Visibility = Visibility.Collapsed;
            //必ず、削除した行を非表示にしてから行を削除すること
            foreach (SyrevelGridCell cell in row.Cells)
            {
                cell.Visibility = Visibility.Collapsed;
            }

            // When the current row lay below the removed one it moves up by one to keep pointing
            // at the same row. Example: current row 5, row 2 removed, selection goes back to row
            // 4. When the removed row was the current last row, the row above it becomes current,
            // or none when no row is left.
            if (nOrigRow > nRowIndex || nOrigRow == Rows.Count)
            {
                if (nOrigRow > 0 || Rows.Count == 0)
                {
                    nOrigRow--;
                }
            }
            // Rows from the removed index down move up by one.
            UpdateCellIndex(nRowIndex, 0);
            UpdateBackground();

            if (IsAutoRowHeader)
            {
                UpdateAutoRowHeader(nRowIndex);
            }

            // When the adjusted row is -1, SelectCell returns at once and no cell stays current.
            SelectCell(nOrigRow, nOrigColumn);
        }

        public void RowCleared()
        {
            // Clearing Children also drops the helper elements that live in CellGrid, so they are
            // added back. Without them, the combo box, editor, overlay, scroll target, list button
            // and list would stop working.
            RowHeaderGrid.Children.Clear();
            CellGrid.Children.Clear();
            CellGrid.Children.Add(cboItems);
            CellGrid.Children.Add(CellEditTextBox);
            CellGrid.Children.Add(CurrentCellLabel);
            CellGrid.Children.Add(ScrollLabel);
            CellGrid.Children.Add(CellListExpandButton);
            CellGrid.Children.Add(CellListBox);

            RowHeaderGrid.RowDefinitions.Clear();
            CellGrid.RowDefinitions.Clear();

            SetNoCurrentCell();
        }

        private void InitColumnHeader(SyrevelGridColumn col)
        {
            col.SyrevelGrid = this;

            // This sets the header's width, its height from OriginHeaderHeight, its grid column
            // from col.Index and its background, and it repeats on every call.
            col.HeaderLabel.Width = col.Width;
            col.RootCanvas.Height = OriginHeaderHeight;
            col.HeaderLabel.Height = OriginHeaderHeight;
            Grid.SetColumn(col.RootCanvas, col.Index);
            col.HeaderLabel.Background = col.HeaderBrush;

            // UserControl_Loaded calls this again for columns added before loading; the sort
            // handler is attached only on the first call.
            if (col.IsAdded)
            {
                return;
            }

            col.RootCanvas.MouseDown += (sender2, e2) =>
            {
                if (CanUserSort)
                {
                    // Sorting while a cell is open for editing commits the edit first.
                    if (EditCell != null)
                    {
                        EndEdit(true);
                    }

                    // While resizing is allowed, a press within 2 pixels of either edge belongs to
                    // column resizing. Example: in an 80-wide header, x at or below 2, or at or
                    // above 78, does not sort.
                    if (CanUserResizeColumns == true)
                    {
                        Point pt = Mouse.GetPosition(col.HeaderLabel);
                        if (pt.X <= 2 || pt.X >= col.Width - 2)
                        {
                            return;
                        }
                    }

                    // Only one column shows a sort direction at a time. A header cycles None to
                    // Ascending to Descending to Ascending, so the first click sorts ascending and
                    // the second descending.
                    foreach (SyrevelGridColumn column in Columns)
                    {
                        if (column != col)
                        {
                            column.SortDirection = SortDirection.None;
                        }
                    }

                    if (col.SortDirection == SortDirection.None || col.SortDirection == SortDirection.Descending)
                    {
                        col.SortDirection = SortDirection.Ascending;
                    }
                    else
                    {
                        col.SortDirection = SortDirection.Descending;
                    }

                    // Recording the column and direction lets the parameterless Sort repeat this
                    // order later.
                    SortColumn = col.Index;
                    this.SortDirection = col.SortDirection;
                    Sort(col.Index, col.SortDirection);
                }
            };
        }

        private void Columns_Added(object sender, EventArgs e)
        {
            // As with rows, the collection raises this with the column already appended, so its
            // index is Count - 1, and each existing row gets one cell for it.
            SyrevelGridColumn column = (SyrevelGridColumn)sender;
            int nColumnIndex = Columns.Count - 1;
            column.SyrevelGrid = this;

            for (int nRow = 0; nRow < Rows.Count; nRow++)
            {
                SyrevelGridRow row = Rows[nRow];
                SyrevelGridCell cell = new SyrevelGridCell();
                cell.HorizontalContentAlignment = column.HorizontalAlignment;
                cell.Row = row;
                cell.Column = column;
                cell.RowIndex = nRow;
                cell.ColumnIndex = nColumnIndex;
                InitCell(cell);
                if (Columns[nColumnIndex].CellForeground != null)
                {
                    cell.Foreground = Columns[nColumnIndex].CellForeground;
                }

                CellGrid.Children.Add(cell);

                Rows[nRow].Cells.Add(cell);
            }

            // Columns added before loading get their definitions in UserControl_Loaded.
            if (IsLoaded)
            {
                ColumnHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(DefaultCellWidth) });
                CellGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(DefaultCellWidth) });
            }

            // Any width the column carried is replaced by DefaultCellWidth, and InitColumnHeader
            // then uses this width.
            column.Width = DefaultCellWidth;
            column.Index = nColumnIndex;

            InitColumnHeader(column);


            if (!column.IsAdded)
            {
                ColumnHeaderGrid.Children.Add(column.RootCanvas);
                column.IsAdded = true;
            }

            // UpdateCellIndex sets the grid column of the new header and of its cells in every
            // row. UpdateCellWidth then sizes the definitions and cells, and before loading it
            // does nothing.
            UpdateCellIndex(0, nColumnIndex);
            UpdateCellWidth(nColumnIndex);


            // When the first column arrives and rows already exist, the top-left cell becomes
            // current.
            if (Rows.Count > 0 && Columns.Count == 1)
            {
                SelectCell(0, 0);
            }
        }

        private void Columns_Inserted(object sender, EventArgs e)
        {
            var args = e as InsertedEventArgs;
            SyrevelGridColumn column = (SyrevelGridColumn)sender;
            int nColumnIndex = args.ItemIndex;
            column.SyrevelGrid = this;

            for (int nRow = 0; nRow < Rows.Count; nRow++)
            {
                SyrevelGridRow row = Rows[nRow];
                SyrevelGridCell cell = new SyrevelGridCell();
                cell.HorizontalContentAlignment = column.HorizontalAlignment;
                cell.Row = row;
                cell.Column = column;
                cell.RowIndex = nRow;
                cell.ColumnIndex = nColumnIndex;
                InitCell(cell);
                if (Columns[nColumnIndex].CellForeground != null)
                {
                    cell.Foreground = Columns[nColumnIndex].CellForeground;
                }

                CellGrid.Children.Add(cell);

                // Inserting at the column's position keeps each row's Cells in the same order as
                // Columns. Example: inserting at 1 into three columns shifts the old columns 1 and
                // 2 to 2 and 3 once UpdateCellIndex runs.
                Rows[nRow].Cells.Insert(nColumnIndex, cell);
            }

            // Columns inserted before loading get their definitions in UserControl_Loaded.
            if (IsLoaded)
            {
                ColumnHeaderGrid.ColumnDefinitions.Insert(nColumnIndex, new ColumnDefinition() { Width = new GridLength(DefaultCellWidth) });
                CellGrid.ColumnDefinitions.Insert(nColumnIndex, new ColumnDefinition() { Width = new GridLength(DefaultCellWidth) });
            }

            column.Width = DefaultCellWidth;
            column.Index = nColumnIndex;
            // Every inserted column gets this fixed header text, replacing any header it carried.
            column.Header = "列";
            InitColumnHeader(column);

            if (!column.IsAdded)
            {
                ColumnHeaderGrid.Children.Add(column.RootCanvas);
                column.IsAdded = true;
            }

            UpdateCellIndex(0, nColumnIndex);
            UpdateCellWidth(nColumnIndex);

            if (Rows.Count > 0 && Columns.Count == 1)
            {
                SelectCell(0, 0);
            }
        }

        /// <summary>
        /// Columns after the removed one take new indexes and move one grid column left; each row
        /// hides and drops the cell at the removed position, as Rows_Removed does with a row.
        /// </summary>
        private void Columns_Removed(object sender, EventArgs e)
        {
            var args = e as RemovedEventArgs<SyrevelGridColumn>;
            int nColumnIndex = args.ItemIndex;

            args.Item.HeaderLabel.Visibility = Visibility.Collapsed;
            // Column definitions exist only after loading, as in Columns_Added.
            if (IsLoaded)
            {
                ColumnHeaderGrid.ColumnDefinitions.RemoveAt(nColumnIndex);
                CellGrid.ColumnDefinitions.RemoveAt(nColumnIndex);
            }

            for (int col = nColumnIndex; col < Columns.Count; col++)
            {
                Columns[col].Index = col;
                Grid.SetColumn(Columns[col].RootCanvas, col);
            }

            for (int row = 0; row < Rows.Count; row++)
            {
                // The cell is hidden before it is dropped from the row; it stays a child of
                // CellGrid.
                Rows[row].Cells[nColumnIndex].Visibility = Visibility.Collapsed;
                Rows[row].Cells.RemoveAt(nColumnIndex);
                for (int col = nColumnIndex; col < Columns.Count; col++)
                {
                    SyrevelGridCell cell = GetCell(row, col);
                    cell.RowIndex = row;
                    cell.ColumnIndex = col;
                    Grid.SetColumn(cell, col);
                }
            }

            UpdateBackground();
        }

        public double GetColumnLeft(int nColumn)
        {
            // Sums the widths of the columns to the left. Example: widths 80 and 120 give 200 for
            // column 2 and 0 for column 0.
            double fLeft = 0;
            for (int col = 0; col < nColumn; col++)
            {
                fLeft += Columns[col].Width;
            }
            return fLeft;
        }

        public double GetRowTop(int nRow)
        {
            // Sums the heights of the rows above. Example: three rows of 25 give 75 for row 3.
            double fHeight = 0;
            for (int row = 0; row < nRow; row++)
            {
                fHeight += Rows[row].Height;
            }
            return fHeight;
        }

        public void SetNoCurrentCell()
        {
            // While DecreaseWhenUnAct is false this does nothing at all, and even the indexes keep
            // their values.
            if (DecreaseWhenUnAct == false)
            {
                return;
            }

            // The headers get their own HeaderBrush back only when the indexes still point at a
            // real cell.
            if (CurrentCell != null)
            {
                SyrevelGridRow currentRow = Rows[CurrentRowIndex];
                currentRow.HeaderLabel.Background = currentRow.HeaderBrush;

                SyrevelGridColumn currentColumn = Columns[CurrentColumnIndex];
                currentColumn.HeaderLabel.Background = currentColumn.HeaderBrush;
            }
            CurrentRowIndex = -1;
            CurrentColumnIndex = -1;
            CurrentCellLabel.Visibility = System.Windows.Visibility.Hidden;
        }

        public void SelectCell(int nRow, int nCol)
        {
            // A -1 in either index is a no-op. Callers rely on this when they restore a saved
            // position that had no current cell.
            if (nRow == -1 || nCol == -1)
            {
                return;
            }

            // The changing events fire before any state moves, so their handlers still see the old
            // CurrentRowIndex and CurrentColumnIndex. The row events fire only when moving from
            // one row to a different one.
            CurrentCellChanging.Invoke(null, new EventArgs());
            int nOldRow = CurrentRowIndex;
            if (nOldRow != -1 && nOldRow != nRow)
            {
                CurrentRowChanging.Invoke(null, new EventArgs());
            }

            CellListBox.Visibility = Visibility.Collapsed;

            // The previous cell's headers are restored before the new ones are highlighted, so
            // only one row header and one column header stay colored.
            if (CurrentCell != null)
            {
                SetNoCurrentCell();
            }

            CurrentRowIndex = nRow;
            CurrentColumnIndex = nCol;
            Grid.SetRow(CurrentCellLabel, nRow);
            Grid.SetColumn(CurrentCellLabel, nCol);
            // From here CurrentCell refers to the new position, so nRow and nCol must lie within
            // Rows and Columns; the overlay takes that cell's size.
            CurrentCellLabel.Width = CurrentCell.Width;
            CurrentCellLabel.Height = CurrentCell.Height;
            // The layout pass makes the ActualWidth read below for the list button reflect the
            // cell's current size.
            CurrentCell.UpdateLayout();
            Canvas.SetZIndex(CurrentCell, 9999);

            Rows[CurrentRowIndex].HeaderLabel.Background = CurrentHeaderBrush;
            Columns[CurrentColumnIndex].HeaderLabel.Background = CurrentHeaderBrush;


            CurrentCellLabel.Visibility = System.Windows.Visibility.Visible;

            if (IsReadOnly == false)
            {
                //入力補助欄の位置を更新
                UpdateImePosition();

                if (Columns[nCol].CellTextList != null)
                {
                    // The list button sits just to the right of the cell: its left edge is the
                    // cell's left margin plus the cell's actual width.
                    CellListExpandButton.Margin = new Thickness(CurrentCell.Margin.Left + CurrentCell.ActualWidth, CurrentCell.Margin.Top, 0 ,0);
                    CellListExpandButton.Visibility = Visibility.Visible;
                }
                else
                {
                    CellListExpandButton.Visibility = Visibility.Collapsed;
                }
            }
            // The changed events fire only after the overlay, the headers and the button are in
            // place, and the scroll into view runs last.
            CurrentCellChanged.Invoke(null, new EventArgs());
            if (nOldRow != -1 && nOldRow != nRow)
            {
                CurrentRowChanged.Invoke(null, new EventArgs());
            }

            ScrollToActiveCell();
        }

        public SyrevelGridCell GetCell(int nRow, int nCol)
        {

            //Checking if within Range
            if (nRow < 0 || nRow >= Rows.Count)
            {
                throw new InvalidOperationException();
            }

            if (nCol < 0 || nCol >= Columns.Count)
            {
                throw new InvalidOperationException();
            }

            SyrevelGridRow row = Rows[nRow];
            // A null result means the row has fewer cells than there are columns, as happens
            // inside Columns_Added between appending the column and giving every row its cell.
            if (nCol < row.Cells.Count)
            {
                return row.Cells[nCol];
            }
            else
            {
                return null;
            }
        }

        public void Sort()
        {
            Sort(SortColumn, SortDirection);
        }

        public void Sort(int nColumn, SortDirection sortDirection)
        {
            // When IsLastRowSorted is false the final row stays where it is. Example: with ten
            // rows, rows 0 to 8 are sorted and row 9 stays at the bottom.
            if (IsLastRowSorted)
            {
                Sort(0, Rows.Count, nColumn, sortDirection);
            }
            else
            {
                Sort(0, Rows.Count - 1, nColumn, sortDirection);
            }
        }

        public void Sort(int nStartRow, int nRowCount, int nColumn, SortDirection sortDirection)
        {
            // The current row is kept as an object rather than an index, so the same row is
            // selected again after it moves.
            int nOrigColIndex = CurrentColumnIndex;
            SyrevelGridRow row = CurrentRow;

            // The current cell is cleared before sorting; otherwise UpdateCellIndex would reselect
            // by the old index, which now belongs to another row.
            SetNoCurrentCell();
            // The third argument is a count of rows, not an end index; SyrevelGridRowsComparer
            // orders rows by the given column and direction.
            Rows.Sort(nStartRow, nRowCount, new SyrevelGridRowsComparer(nColumn, sortDirection));
            UpdateCellIndex(0, 0);
            UpdateBackground();
            if (IsAutoRowHeader)
            {
                UpdateAutoRowHeader(0);
            }
            // When no row was current before, the loop finds no match and the first row becomes
            // current.
            int nNewCurRowIndex = 0;
            foreach (SyrevelGridRow r in Rows)
            {
                if (r == row)
                {
                    nNewCurRowIndex = r.Index;
                    break;
                }
            }
            SelectCell(nNewCurRowIndex, nOrigColIndex);
        }

        /// <summary>
        /// Does nothing until the control has loaded, since column definitions are first created in
        /// UserControl_Loaded.
        /// </summary>
        public void UpdateCellWidth(int nColumnIndex)
        {
            if (ColumnHeaderGrid.ColumnDefinitions.Count == 0)
            {
                return;
            }

            // The current cell is cleared and then reselected at the same indexes, so the overlay
            // takes the new width. Example: widening column 1 from 80 to 120 while cell (0, 1) is
            // current gives a 120-wide overlay.
            int nOldCurRowIndex = -1;
            int nOldCurColIndex = -1;
            if (CurrentCell != null)
            {
                nOldCurRowIndex = CurrentRowIndex;
                nOldCurColIndex = CurrentColumnIndex;
                SetNoCurrentCell();
            }

            double fWidth = Columns[nColumnIndex].Width;
            ColumnHeaderGrid.ColumnDefinitions[nColumnIndex].Width = new GridLength(fWidth);
            CellGrid.ColumnDefinitions[nColumnIndex].Width = new GridLength(fWidth);

            for (int row = 0; row < Rows.Count; row++)
            {
                // Each row's cell in this column gets the new width; each row must already hold a
                // cell for it.
                GetCell(row, nColumnIndex).Width = fWidth;
            }

            if (nOldCurRowIndex != -1 && nOldCurColIndex != -1)
            {
                SelectCell(nOldCurRowIndex, nOldCurColIndex);
            }
        }

        public void UpdateCellIndex(int nStartRow, int nStartCol)
        {
            // As in UpdateCellWidth, selection is parked and later restored by index, not by row.
            // After rows are reordered the restored position therefore holds a different row,
            // which is why Sort clears it first.
            int nOldCurRowIndex = -1;
            int nOldCurColIndex = -1;
            if (CurrentCell != null)
            {
                nOldCurRowIndex = CurrentRowIndex;
                nOldCurColIndex = CurrentColumnIndex;
                SetNoCurrentCell();
            }

            // Headers are renumbered from the start row and the start column. Cells are renumbered
            // only in the block that starts at both. Example: UpdateCellIndex(3, 0) renumbers rows
            // 3 onward in every column and renumbers every column header.
            for (int nRow = nStartRow; nRow < Rows.Count; nRow++)
            {
                SyrevelGridRow row = Rows[nRow];
                row.Index = nRow;
                Grid.SetRow(row.RootCanvas, nRow);
            }

            for (int nCol = nStartCol; nCol < Columns.Count; nCol++)
            {
                SyrevelGridColumn col = Columns[nCol];
                col.Index = nCol;
                Grid.SetColumn(col.RootCanvas, nCol);
            }

            for (int nRow = nStartRow; nRow < Rows.Count; nRow++)
            {
                for (int nCol = nStartCol; nCol < Columns.Count; nCol++)
                {
                    SyrevelGridCell cell = GetCell(nRow, nCol);
                    cell.RowIndex = nRow;
                    cell.ColumnIndex = nCol;
                    Grid.SetRow(cell, nRow);
                    Grid.SetColumn(cell, nCol);
                }
            }

            if (nOldCurRowIndex != -1 && nOldCurColIndex != -1)
            {
                SelectCell(nOldCurRowIndex, nOldCurColIndex);
            }
        }

        public void UpdateBackground()
        {
        }

        public void BeginEdit(String sBegin, bool fErase)
        {
            // EditCell marks the cell being edited. EndEdit and the mouse handlers check it, and
            // it stays non-null until EndEdit runs.
            EditCell = CurrentCell;

            // With fErase the editor starts with just the given text, as when typing starts an
            // edit. Otherwise the cell's text is kept and the given text is appended, with commas
            // stripped from numeric cells. Example: "1,234" becomes "1234".
            if (fErase)
            {
                CellEditTextBox.Text = sBegin;
            }
            else
            {
                String sText = CurrentCell.Text;
                if (CurrentCell.Type == SyrevelGridCellType.Numeric)
                {
                    sText = sText.Replace(",", "");
                }
                CellEditTextBox.Text = sText + sBegin;
            }

            // The old text is kept for a cancel. The cell is blanked because the editor has a
            // transparent background, so the old text would otherwise show through it.
            OldCellText = CurrentCell.Text;
            CurrentCell.Text = "";

            // The caret goes after the last character, so typing continues at the end.
            CellEditTextBox.SelectionStart = CellEditTextBox.Text.Length;

            // The editor copies the overlay's size and cell position and sits at z-index 10000,
            // above the cell.
            CellEditTextBox.Width = CurrentCellLabel.Width;
            CellEditTextBox.Height = CurrentCellLabel.Height;
            Grid.SetRow(CellEditTextBox, CurrentRowIndex);
            Grid.SetColumn(CellEditTextBox, CurrentColumnIndex);
            Canvas.SetZIndex(CellEditTextBox, 10000);
            CellEditTextBox.Visibility = System.Windows.Visibility.Visible;
            CellEditTextBox.Focus();
        }

        public TextBox CellEditTextBox = new TextBox();
        SyrevelGridCell EditCell;
        private String OldCellText = "";

        private ComboBox cboItems = new ComboBox();

        public void EndEdit(bool fUpdate)
        {
            if (EditCell == null)
            {
                return;
            }
            if (fUpdate)
            {
                // On commit, a numeric cell has its commas removed. Text that parses as an int is
                // regrouped, and any other text, such as "12a", is stored as typed.
                String sText = CellEditTextBox.Text;
                if (EditCell.Type == SyrevelGridCellType.Numeric)
                {
                    sText = sText.Replace(",", "");
                    int nValue;
                    if (int.TryParse(sText, out nValue))
                    {
                        // The "#,0" format groups thousands. Example: "1234567" becomes
                        // "1,234,567", and zero stays "0".
                        sText = nValue.ToString("#,0");
                    }
                }

                EditCell.Text = sText;
            }
            else
            {
                // A cancel puts back the text that BeginEdit saved.
                EditCell.Text = OldCellText;
            }
            // EditCell is cleared before the editor collapses, so a re-entrant call from
            // LostFocus, if collapsing takes focus away, stops at the null check.
            EditCell = null;
            CellEditTextBox.Visibility = System.Windows.Visibility.Collapsed;
            if (fUpdate)
            {
                // CellChanged fires on every commit, even when the text is the same as before.
                CellChanged.Invoke(null, new EventArgs());
            }
        }

        private void ScrollToActiveCell()
        {
            // The focusable label is placed exactly over the current cell; focusing it makes the
            // enclosing scroll viewer bring that spot into view. Focus then returns to the grid,
            // which keeps receiving keys.
            ScrollLabel.Width = CurrentCell.Width;
            ScrollLabel.Height = CurrentCell.Height;
            Grid.SetRow(ScrollLabel, CurrentRowIndex);
            Grid.SetColumn(ScrollLabel, CurrentColumnIndex);
            ScrollLabel.Focus();
            this.Focus();
        }

        private Label CurrentCellLabel = new Label();
        private Label ScrollLabel = new Label();

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.C:
                    // The equality test matches Ctrl alone, so Ctrl+Shift+C and similar chords
                    // fall through unhandled.
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        Clipboard.SetText(CurrentCell.Text);
                        e.Handled = true;
                    }
                    break;
                case Key.V:
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        if (IsReadOnly == false)
                        {
                            if (CurrentColumn.IsReadOnly == false)
                            {
                                CurrentCell.Text = Clipboard.GetText();
                            }
                        }
                        e.Handled = true;
                    }
                    break;
                case Key.X:
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        // Cut always copies, but clears the cell only when both the grid and the
                        // column allow edits.
                        Clipboard.SetText(CurrentCell.Text);
                        if (IsReadOnly == false)
                        {
                            if (CurrentColumn.IsReadOnly == false)
                            {
                                CurrentCell.Text = "";
                            }
                        }
                        e.Handled = true;
                    }
                    break;
                case Key.Back:
                    if (IsReadOnly == false)
                    {
                        if (CurrentColumn.IsReadOnly == false)
                        {
                            CurrentCell.Text = "";
                        }
                    }
                    // Backspace and Delete are marked handled even when nothing is cleared, so the
                    // key does not route any further.
                    e.Handled = true;
                    break;
                case Key.Delete:
                    if (IsReadOnly == false)
                    {
                        if (CurrentColumn.IsReadOnly == false)
                        {
                            CurrentCell.Text = "";
                        }
                    }
                    e.Handled = true;
                    break;
                case Key.Left:
                    // At an edge the arrow does nothing. With Ctrl it jumps to the first or last
                    // column or row. Example: Ctrl+Right from column 1 of 5 selects column 4.
                    if (CurrentColumnIndex != 0)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            SelectCell(CurrentRowIndex, 0);
                        }
                        else
                        {
                            SelectCell(CurrentRowIndex, CurrentColumnIndex - 1);
                        }
                    }
                    e.Handled = true;
                    break;
                case Key.Right:
                    if (CurrentColumnIndex != Columns.Count - 1)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            SelectCell(CurrentRowIndex, Columns.Count - 1);
                        }
                        else
                        {
                            SelectCell(CurrentRowIndex, CurrentColumnIndex + 1);
                        }
                    }
                    e.Handled = true;
                    break;
                case Key.Up:
                    if (CurrentRowIndex != 0)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            SelectCell(0, CurrentColumnIndex);
                        }
                        else
                        {
                            SelectCell(CurrentRowIndex - 1, CurrentColumnIndex);
                        }
                    }
                    e.Handled = true;
                    break;
                case Key.Down:
                    if (CurrentRowIndex != Rows.Count - 1)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            SelectCell(Rows.Count - 1, CurrentColumnIndex);
                        }
                        else
                        {
                            SelectCell(CurrentRowIndex + 1, CurrentColumnIndex);
                        }
                    }
                    e.Handled = true;
                    break;
                case Key.Home:
                    // Ctrl+Home and Ctrl+End go to the top-left and bottom-right cells; plain Home
                    // and End stay in the row.
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        SelectCell(0, 0);
                    }
                    else if (CurrentColumnIndex != 0)
                    {
                        SelectCell(CurrentRowIndex, 0);
                    }
                    e.Handled = true;
                    break;
                case Key.End:
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        SelectCell(Rows.Count - 1, Columns.Count - 1);
                    }
                    else if (CurrentColumnIndex != Columns.Count - 1)
                    {
                        SelectCell(CurrentRowIndex, Columns.Count - 1);
                    }
                    e.Handled = true;
                    break;
                case Key.F2:
                    if (IsReadOnly == false)
                    {
                        if (CurrentColumn.IsReadOnly == false)
                        {
                            BeginEdit("", false);
                        }
                    }
                    e.Handled = true;
                    break;
                case Key.Return:
                    // Return moves down one row unless Ctrl is held or the last row is current; it
                    // never opens an editor.
                    if (CurrentRowIndex != Rows.Count - 1)
                    {
                        if (Keyboard.Modifiers != ModifierKeys.Control)
                        {
                            SelectCell(CurrentRowIndex + 1, CurrentColumnIndex);
                        }
                    }
                    e.Handled = true;
                    break;
            }
        }
        private SyrevelGridCell HitTestCell(Point pt)
        {
            int nHitRowIndex = -1;
            int nHitColIndex = -1;
            double fTotalWidth = 0;

            // The point must be relative to CellGrid. A point exactly on a boundary counts toward
            // the upper or left cell. Example: with widths 80 and 80, x = 80 hits column 0, x =
            // 80.5 hits column 1, and x beyond 160 hits nothing.
            for (int col = 0; col < Columns.Count; col++)
            {
                fTotalWidth += Columns[col].Width;
                if (pt.X <= fTotalWidth)
                {
                    nHitColIndex = col;
                    break;
                }
            }
            double fTotalHeight = 0;
            for (int row = 0; row < Rows.Count; row++)
            {
                fTotalHeight += Rows[row].Height;
                if (pt.Y <= fTotalHeight)
                {
                    nHitRowIndex = row;
                    break;
                }
            }

            if (nHitRowIndex == -1 || nHitColIndex == -1)
            {
                return null;
            }

            return GetCell(nHitRowIndex, nHitColIndex);
        }

        /// <summary>
        /// ヒットテスト　列番号を返す
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        private int ColumnHeaderHitTest(Point pt)
        {
            // Only points inside the header strip height count; anything above or below returns
            // -1.
            if (pt.Y < 0 || pt.Y > OriginHeaderHeight)
            {
                return -1;
            }
            double fTotalWidth = 0;
            for (int col = 0; col < Columns.Count; col++)
            {
                fTotalWidth += Columns[col].Width;
                // A hit is any point within 2 pixels of a column's right edge. Once the point lies
                // left of an edge without being near it, no later column can match. Example: with
                // widths 80 and 120, x = 79 gives 0, x = 150 gives -1 and x = 199 gives 1.
                if ((fTotalWidth - 2 <= pt.X) && (pt.X <= fTotalWidth + 2))
                {
                    return col;
                }
                if (pt.X < fTotalWidth)
                {
                    return -1;
                }
            }
            return -1;
        }

        //列幅変更
        int WidthChangingColumnIndex = -1;

        /// <summary>
        /// セル選択開始
        /// </summary>
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            /////////////////////////////
            //列幅変更
            Point checkPoint = Mouse.GetPosition(ColumnHeaderGrid);
            // A press on a header edge starts a resize. It returns even when resizing is
            // disallowed, so an edge press never selects a cell.
            int col = ColumnHeaderHitTest(checkPoint);
            if (col != -1)
            {
                if (CanUserResizeColumns)
                {
                    WidthChangingColumnIndex = col;
                    // CanUserResizeColumns reads false for the duration of CaptureMouse, so any of
                    // this control's handlers that run during that call skip the resize branches.
                    CanUserResizeColumns = false;
                    this.CaptureMouse();
                    CanUserResizeColumns = true;
                }
                return;
            }

            /////////////////////////////
            //セル選択開始
            checkPoint = Mouse.GetPosition(CellGrid);

                // Pressing on the cell currently open for editing does nothing, so the editor
                // keeps focus and the caret stays where it is.
                SyrevelGridCell cell = HitTestCell(checkPoint);
                    if (cell != null)
                    {
                        if (cell != EditCell)
                        {
                            this.Focus();
                            SelectCell(cell.RowIndex, cell.ColumnIndex);
                        }
                    }
        }

        /// <summary>
        /// セル選択中の移動
        /// </summary>
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            /////////////////////////////
            //列幅変更
            Point checkPoint = Mouse.GetPosition(ColumnHeaderGrid);
            if (WidthChangingColumnIndex != -1)
            {
                if (CanUserResizeColumns)
                {
                    this.Cursor = Cursors.ScrollWE;
                    SyrevelGridColumn column = Columns[WidthChangingColumnIndex];
                    // The new width is the pointer's x minus the column's left edge, with a floor
                    // of 10. Example: with the column's left edge at 200, a pointer at 260 gives
                    // 60, and a pointer at 205 gives 10.
                    double width = checkPoint.X - GetColumnLeft(WidthChangingColumnIndex);
                    int nOldRow = CurrentRowIndex;
                    int nOldCol = CurrentColumnIndex;
                    // The current cell is cleared and reselected around the width change, so the
                    // overlay can match the new width.
                    SetNoCurrentCell();
                    if (width >= 10)
                    {
                        column.Width = width;
                    }
                    else
                    {
                        column.Width = 10;
                    }
                    SelectCell(nOldRow, nOldCol);
                    return;
                }
            }
            else
            {
                // With no resize in progress, hovering over a header edge only changes the cursor.
                if (ColumnHeaderHitTest(checkPoint) != -1)
                {
                    if (CanUserResizeColumns)
                    {
                        this.Cursor = Cursors.ScrollWE;
                        return;
                    }
                }
            }

            this.Cursor = Cursors.Arrow;
            /////////////////////////////
            //セル選択中の移動
            if (CellGrid.IsMouseCaptured)
            {
                // CellGrid holds the mouse capture from left-button down to left-button up, so
                // moving while the button is held drags the current cell from cell to cell.
                checkPoint = Mouse.GetPosition(CellGrid);
                SyrevelGridCell cell = HitTestCell(checkPoint);
                if (cell != null)
                {
                    if (cell != EditCell)
                    {
                        this.Focus();
                        SelectCell(cell.RowIndex, cell.ColumnIndex);
                    }
                }
            }

        }

        /// <summary>
        /// セル選択終了
        /// </summary>
        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            /////////////////////////////
            //列幅変更
            if (CanUserResizeColumns)
            {
                if (WidthChangingColumnIndex != -1)
                {
                    // Releasing the button ends a resize and frees the capture taken in
                    // UserControl_MouseDown; without a resize in progress the button release does
                    // nothing here.
                    WidthChangingColumnIndex = -1;
                    this.ReleaseMouseCapture();
                    this.Cursor = Cursors.Arrow;
                    return;
                }
            }
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Point checkPoint = Mouse.GetPosition(ColumnHeaderGrid);
            // Double-clicking a header edge sizes that column to its widest text through
            // UpdateAutoColumnWidth.
            int col = ColumnHeaderHitTest(checkPoint);
            if (col != -1)
            {
                if (CanUserResizeColumns)
                {
                    UpdateAutoColumnWidth(col);
                    return;
                }
            }
        }

        private void UserControl_TextInput(object sender, TextCompositionEventArgs e)
        {
            //e.Textが空の時はすぐリターン
            if (string.IsNullOrEmpty(e.Text))
            {
                return;
            }

            //編集不可の場合には何もしない
            if (IsReadOnly == false)
            {
                if (CurrentColumn.IsReadOnly == false)
                {
                    //入力されたキーによって処理を分岐
                    if (e.Text == "\x1b")
                    {
                        //ESCの時は編集モードに入らない
                        return;
                    }
                    String sBegin;
                    if (e.Text == "\x8")
                    {
                        //BSの時は現在のセルのテキストを削除
                        sBegin = "";
                    }
                    else
                    {
                        //ENTERを押した時は編集モードにはいらず次のセルへ移動
                        if (e.Text == "\r")
                        {
                            this.Focus();
                            return;
                        }
                        sBegin = e.Text;
                    }
                    if (IsReadOnly == false)
                    {
                        if (CurrentColumn.IsReadOnly == false)
                        {
                            // Typing replaces the cell's content rather than appending to it.
                            // Example: typing 7 on a cell showing 1,234 opens the editor holding
                            // just "7".
                            BeginEdit(sBegin, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These are the sizes given to new rows and columns; Columns_Added and Columns_Inserted
        /// overwrite a column's width with DefaultCellWidth.
        /// </summary>
        public int DefaultCellWidth = 80;
        public int DefaultCellHeight = 25;

        LinearGradientBrush CurrentHeaderBrush = new LinearGradientBrush();
        LinearGradientBrush CurrentCellBrush = new LinearGradientBrush();
        /// <summary>
        /// The thickness of ordinary cell borders and the thicker border used by the overlay and
        /// the edit box.
        /// </summary>
        Thickness DefaultCellThickness = new Thickness(0, 0, 1, 1);
        Thickness CurrentCellThickness = new Thickness(2);

        /// <summary>
        /// CanUserResizeColumns gates both edge dragging and edge double-clicks. CanUserSort, set
        /// false in the constructor, gates header-click sorting.
        /// </summary>
        public bool CanUserResizeColumns = true;
        public bool CanUserSort;

        /// <summary>
        /// While false, SetNoCurrentCell does nothing, so the indexes and header colors outlast any
        /// clearing.
        /// </summary>
        private bool DecreaseWhenUnAct = true;

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {}

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Setup here depends on the visual tree being ready, and rows and columns added before
            // loading get their header layout here.
            RootGrid.ColumnDefinitions[0].Width = new GridLength(OriginHeaderWidth);
            OriginHeaderLabel.Width = OriginHeaderWidth;
            OriginHeaderLabel.BorderBrush = BorderBrush;
            // Each property is assigned to itself so that the stored value passes through its
            // wrapper setter and reaches the overlay and the border rectangles, even if it was
            // stored without that setter.
            CurrentBorderBrush = CurrentBorderBrush;
            HorizontalBorderBrush = HorizontalBorderBrush;
            VerticalBorderBrush = VerticalBorderBrush;

            for (int row = 0; row < Rows.Count; row++)
            {
                SyrevelGridRow rowData = Rows[row];
                //init header
                InitRowHeader(rowData);

                //init grid
                CellGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(rowData.Height) });
            }

            for (int col = 0; col < Columns.Count; col++)
            {
                SyrevelGridColumn colData = Columns[col];
                //init header
                colData.HorizontalAlignment = colData.HorizontalAlignment;
                colData.HeaderLabel.BorderBrush = BorderBrush;
                InitColumnHeader(colData);

                //init grid
                colData.Index = col;
                // Column definitions are created here in column order. From now on IsLoaded is
                // true, and Columns_Added, Columns_Inserted and Columns_Removed maintain them.
                ColumnHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(colData.Width) });
                Grid.SetColumn(colData.RootCanvas, col);

                if (!colData.IsAdded)
                {
                    ColumnHeaderGrid.Children.Add(colData.RootCanvas);
                    colData.IsAdded = true;
                }


                CellGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(colData.Width) });

                // Auto-width runs only after this column's definitions exist, so UpdateCellWidth
                // can apply the measured width.
                if (colData.IsAutoWidth)
                {
                    UpdateAutoColumnWidth(colData.Index);
                }
            }
        }

        /// <summary>
        /// カスタムスクロール
        /// </summary>
        private void CellScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The row header and column header viewers follow the cell viewer's offsets. Example:
            // scrolling the cells down 120 scrolls the row headers down 120 as well.
            RowScrollViewer.ScrollToVerticalOffset(e.VerticalOffset);
            ColumnScrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
        }

        private void CellGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The capture is what lets UserControl_MouseMove keep selecting while the pointer
            // drags across cells.
            CellGrid.CaptureMouse();
        }

        private void CellGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CellGrid.ReleaseMouseCapture();
        }

        /// <summary>
        /// The list button and its drop-down list live in CellGrid beside the current cell. They
        /// are shown only for columns with a CellTextList, and RowCleared adds them back.
        /// </summary>
        private Button CellListExpandButton = new Button();
        private ListBox CellListBox = new ListBox();
    }
}
