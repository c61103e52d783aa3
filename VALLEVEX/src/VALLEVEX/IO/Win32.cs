using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace VALLEVEX.IO
{
    /// <summary>
    /// Window calls of user32 for bringing another program's main window forward.
    /// </summary>
    public static class Win32
    {
        const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Restores the process's main window when it is minimized and makes it the foreground
        /// window. A process without a main window gives false.
        /// </summary>
        public static bool BringMainWindowToFront(Process process)
        {
            IntPtr hWnd = process.MainWindowHandle;
            if (hWnd == IntPtr.Zero)
                return false;
            if (IsIconic(hWnd))
                ShowWindow(hWnd, SW_RESTORE);
            return SetForegroundWindow(hWnd);
        }
    }
}
