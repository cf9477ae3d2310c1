/*
 * Minimizes the window that is active for the calling thread by passing its handle from
 * GetActiveWindow to the Win32 ShowWindow call with the show-minimized command.
 */
using System;
using System.Runtime.InteropServices;
namespace CYTATOR.SyverioLive.Tools
{
    public class MinimizeWindow
    {
        [DllImport("user32.dll")]
        private static extern Boolean ShowWindow(IntPtr hwnd, Int32 nCmdShow);

        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();

        private static Int32 SW_SHOWMINIMIZED = 2;
        public static void Minimize()
        {
            ShowWindow(GetActiveWindow(), SW_SHOWMINIMIZED);
        }
    }

}
