using System;
using System.Runtime.InteropServices;

namespace DraroNex.Helper
{
    /// <summary>
    /// The user32 calls behind the single-instance start.
    /// </summary>
    public static class WinApi
    {
        public static readonly IntPtr HWND_BROADCAST = (IntPtr)0xffff;
        private const int SW_RESTORE = 9;

        [DllImport("user32", CharSet = CharSet.Unicode)]
        public static extern int RegisterWindowMessage(string message);

        [DllImport("user32")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32")]
        private static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);

        [DllImport("user32")]
        private static extern bool SetForegroundWindow(IntPtr hwnd);

        [DllImport("user32")]
        private static extern bool IsIconic(IntPtr hwnd);

        /// <summary>
        /// Restores the window when it is minimized and brings it to the front.
        /// </summary>
        public static void ShowToFront(IntPtr window)
        {
            if (IsIconic(window))
            {
                ShowWindow(window, SW_RESTORE);
            }
            SetForegroundWindow(window);
        }
    }
}
