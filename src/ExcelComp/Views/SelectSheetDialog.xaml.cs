/*
 * Shows a list of SheetSelection items that the caller fills before ShowDialog and closes with a
 * true result on OK. A List has no change notification, so items added after Loaded do not appear
 * in the list view.
 */
using ExcelComp.Models;
using System.Collections.Generic;
using System.Windows;

namespace ExcelComp.Views
{
    /// <summary>
    /// SelectSheetDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectSheetDialog : Window
    {
        /// <summary>
        /// シート選択情報のリスト (呼び出し側が ShowDialog の前に詰める)
        /// </summary>
        public List<SheetSelection> SheetSelections;

        public SelectSheetDialog()
        {
            InitializeComponent();

            SheetSelections = new List<SheetSelection>();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 開いた時点のリストを表示する
            lvwSheets.ItemsSource = SheetSelections;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // On a modal window, setting DialogResult closes it and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
