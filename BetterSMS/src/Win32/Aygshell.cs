using System;
using System.Runtime.InteropServices;

namespace Win32
{
    /// <summary>
    /// Shell functions.
    /// </summary>
    public static class Aygshell
    {
        /// <summary>
        /// Creates the shortcut file szShortcut that starts szTarget; false when it cannot.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern bool SHCreateShortcut(string szShortcut, string szTarget);
    }
}
