/*
 * Asks the desktop window manager to draw a window's title bar dark or light; ThemeManager calls
 * this for each open window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace PasswordManager.Services
{
    public static class WindowChromeHelper
    {
        const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;

        [DllImport("dwmapi.dll")]
        static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int value, int valueSize);

        public static void applyTitleBarTheme(Window window, bool isDark)
        {
            try
            {
                var handle = new WindowInteropHelper(window).Handle;
                // There is no handle before the native window is created, so nothing is applied
                // then. The call's result and any exception are ignored.
                if (handle == IntPtr.Zero) return;
                int value = isDark ? 1 : 0;
                DwmSetWindowAttribute(handle, DWMWA_USE_IMMERSIVE_DARK_MODE, ref value, sizeof(int));
            }
            catch { }
        }
    }
}
