using System;
using System.Threading;

namespace DraroNex.Helper
{
    /// <summary>
    /// Keeps one running program per user; a second start asks the first to show itself.
    /// </summary>
    public static class SingleInstance
    {
        private static readonly string _name = "MelretroSQLColumnSearch-" + Environment.UserName;
        private static Mutex _mutex;

        public static readonly int WM_SHOWFIRSTINSTANCE = WinApi.RegisterWindowMessage("WM_SHOWFIRSTINSTANCE|" + _name);

        /// <summary>
        /// True for the first instance, which then holds the mutex until it ends.
        /// </summary>
        public static bool Start()
        {
            _mutex = new Mutex(true, _name, out bool onlyInstance);
            return onlyInstance;
        }

        public static void ShowFirstInstance()
        {
            WinApi.PostMessage(WinApi.HWND_BROADCAST, WM_SHOWFIRSTINSTANCE, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
