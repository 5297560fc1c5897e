/*
 * Declares two user32 calls: releasing the mouse capture and sending a window message, whose codes
 * are in WindowsMessages.
 */
using System;
using System.Runtime.InteropServices;

namespace SyviTec.Model.CommonUtilites.WinApi.Libs
{
    public static class User32
    {
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Returns only once the window has processed the message.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
    }
}
