using System;
using System.Runtime.InteropServices;

namespace Win32
{
    /// <summary>
    /// Windows API-Class
    /// </summary>
    public class Windows
    {
        /// <summary>
        /// Gets the ID (or handle) of a window
        /// </summary>
        /// <param name="lpClassName"></param>
        /// <param name="lpWindowName"></param>
        /// <returns></returns>
        [DllImport("coredll.dll", EntryPoint = "FindWindowW", SetLastError = true)]
        private static extern IntPtr FindWindowCE(string lpClassName, string lpWindowName);
        /// <summary>
        /// Private constructor: the class only has static members.
        /// </summary>
        private Windows(){}


        /// <summary>
        /// Throws WinAPIException when no window matches, so callers never get a zero handle back.
        /// </summary>
        public static IntPtr FindWindow(string lpClassName, string lpWindowName)
        {
            IntPtr hwnd = IntPtr.Zero;
            hwnd = FindWindowCE(lpClassName, lpWindowName);
            if (hwnd == IntPtr.Zero)
                throw new WinAPIException("Failed to find Window");
            return hwnd;
        }
    }
}
