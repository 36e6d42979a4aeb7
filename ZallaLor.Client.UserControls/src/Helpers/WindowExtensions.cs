/*
 * Turns off the title-bar buttons by editing the window's Win32 style bits through the user32
 * calls GetWindowLong and SetWindowLong.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// Window helpers of the dialogs: a dialog window that shows no minimize and maximize buttons.
    /// </summary>
    public static class WindowExtensions
    {
        /// <summary>
        /// -16 is the GWL_STYLE index, which selects the window style.
        /// </summary>
        private const int GwlStyle = -16;
        private const int WsMaximizeBox = 0x10000;
        private const int WsMinimizeBox = 0x20000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int index, int value);

        public static void HideMinimizeAndMaximizeButtons(this Window window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            // The handle is zero until the window's HWND exists, so a call made earlier does
            // nothing.
            if (handle == IntPtr.Zero)
                return;

            // This is a read-modify-write, so every other style bit is kept.
            SetWindowLong(handle, GwlStyle, GetWindowLong(handle, GwlStyle) & ~WsMaximizeBox & ~WsMinimizeBox);
        }
    }
}
