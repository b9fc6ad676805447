/*
 * Code behind a modal About window that shows a title and a version. OK closes with DialogResult
 * true, Escape closes without setting it, and two links hand a mail address and a web address to
 * the shell.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Syrevel
{
    /// <summary>
    /// Aboutダイアログ
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog(string sTitle, string sVersion)
        {
            InitializeComponent();

            //Windows Vista以降ならばアイコンを変える
            if (Environment.OSVersion.Version.Major >= 6)
            {
                // On OS major version 6 or later, the icon is replaced with the App.ico resource
                // packed in the application; earlier versions keep the window's default icon.
                Uri uri = new Uri("pack://application:,,,/App.ico", UriKind.Absolute);
                BitmapFrame bitmapFrame = BitmapFrame.Create(uri);
                Icon = bitmapFrame;
            }

            lblTitle.Content = sTitle;
            lblVersion.Content = string.Format("バージョン {0}", sVersion);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start hands the URI to the handler registered for its scheme; it throws if
            // none is registered.
            System.Diagnostics.Process.Start("mailto://info@vendor.example");
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes without setting DialogResult, so ShowDialog returns false, just as it
            // does for the window's close button.
            if (e.Key == Key.Escape)
                Close();
        }

        private void hplWeb_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/");
        }
    }
}
