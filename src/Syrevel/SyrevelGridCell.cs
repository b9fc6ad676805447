/*
 * A Label used as one cell of a grid. It carries its row and column objects, their indices, a cell
 * type, a list of items and a value. Only Column and Row raise PropertyChanged, and only when the
 * reference changes; the other public fields change silently. Text reads and writes the label's
 * Content, so what the cell shows and Text are the same data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows;

namespace Syrevel
{
    public class SyrevelGridCell : Label, INotifyPropertyChanged
    {
        // ###################################################
        // # イベント
        // ###################################################
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so a listener detaching on another thread
        /// between the null check and the call cannot cause a NullReferenceException.
        /// </summary>
        protected void NotifyPropertyChanged( String sName )
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if ( handler != null )
            {
                handler( this, new PropertyChangedEventArgs( sName ) );
            }
        }

        // ###################################################
        // # 公開フィールド
        // ###################################################
        public SyrevelGridCellType Type;
        /// <summary>
        /// These are plain fields kept beside Row and Column; setting one does not update the
        /// others.
        /// </summary>
        public int RowIndex;
        public int ColumnIndex;

        // ###################################################
        // # プロパティ
        // ###################################################
        private SyrevelGridColumn _Column;
        private SyrevelGridRow _Row;
        public List<string> Items;
        public object Value;

        // ###################################################
        // # コンストラクタ
        // ###################################################
        public SyrevelGridCell()
        {
            // Defaults: white background, hit testing on so the cell can receive mouse input,
            // String type, and content aligned to the bottom.
            Background = Brushes.White;
            IsHitTestVisible = true;
            Type = SyrevelGridCellType.String;
            VerticalContentAlignment = VerticalAlignment.Bottom;
        }

        // ###################################################
        // # プロパティ
        // ###################################################
        public SyrevelGridColumn Column
        {
            get
            {
                return _Column;
            }
            set
            {
                // The comparison is by reference, so assigning the same object again raises no
                // notification.
                if ( _Column != value )
                {
                    _Column = value;
                    NotifyPropertyChanged( "Column" );
                }
            }
        }

        public SyrevelGridRow Row
        {
            get
            {
                return _Row;
            }
            set
            {
                if ( _Row != value )
                {
                    _Row = value;
                    NotifyPropertyChanged( "Row" );
                }
            }
        }

        public string Text
        {
            get
            {
                // Empty content reads as null. Non-string content comes back through ToString, so
                // setting Content to the number 5 reads back as the string "5".
                if ( Content == null ) { return null; }
                return Content.ToString();
            }
            set
            {
                Content = value;
            }
        }
    }
}
