/*
 * Declares P/Invoke signatures for four user32 functions and the SetWindowPos flags passed with
 * them.
 */
using System;
using System.Runtime.InteropServices;

namespace Syrevel
{
    /// <summary>
    /// user32 の呼び出し (IME ウインドウの位置合わせ用)
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// The flags combine with |, and their values are the Win32 SWP_ constants.
        /// </summary>
        [Flags]
        public enum SetWindowPosOperations : uint
        {
            SWP_NOSIZE = 0x0001,
            SWP_NOZORDER = 0x0004,
            SWP_NOACTIVATE = 0x0010
        }

        /// <summary>
        /// With CharSet.Unicode, strings go out as UTF-16 to the W entry point; null for either
        /// string matches any window.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowEx(IntPtr hWndParent, IntPtr hWndChildAfter, string lpszClass, string lpszWindow);

        /// <summary>
        /// With SWP_NOSIZE, cx and cy are ignored, and with SWP_NOZORDER, hWndInsertAfter is
        /// ignored.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosOperations uFlags);
    }
}
