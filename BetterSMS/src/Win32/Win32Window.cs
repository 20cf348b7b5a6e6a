using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Win32
{
    /// <summary>
    /// coredll.dll window functions: native child windows, their messages and window procedures.
    /// </summary>
    public static class Win32Window
    {
        /// <summary>
        /// A window procedure, as set with SetWindowLong(GWL_WNDPROC) and called by CallWindowProc.
        /// </summary>
        public delegate int WndProc(IntPtr hWnd, uint msg, uint wParam, int lParam);

        public const int WM_SETTINGCHANGE = 0x001A;
        public const int WM_COMMAND = 0x0111;
        public const int WM_CTLCOLOREDIT = 0x0133;
        public const int EN_CHANGE = 0x0300;

        public enum ShowW
        {
            SW_HIDE = 0,
            SW_SHOW = 5
        }

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateWindowEx(int dwExStyle, string lpClassName, string lpWindowName, int dwStyle,
            int x, int y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);

        [DllImport("coredll.dll")]
        public static extern bool DestroyWindow(IntPtr hWnd);

        [DllImport("coredll.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("coredll.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, ref int wParam, ref int lParam);

        [DllImport("coredll.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, int lParam);

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, string lParam);

        [DllImport("coredll.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, ref Win32GDI.RECT lParam);

        [DllImport("coredll.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("coredll.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SWP uFlags);

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        /// <summary>
        /// The whole text of the window.
        /// </summary>
        public static string GetWindowText(IntPtr hWnd)
        {
            StringBuilder sb = new StringBuilder(GetWindowTextLength(hWnd) + 1);
            GetWindowText(hWnd, sb, sb.Capacity);
            return sb.ToString();
        }

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        public static extern bool SetWindowText(IntPtr hWnd, string lpString);

        [DllImport("coredll.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("coredll.dll")]
        public static extern IntPtr GetFocus();

        [DllImport("coredll.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Returns the previous value; with GWL_WNDPROC that is the previous window procedure.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("coredll.dll")]
        public static extern int CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, uint msg, uint wParam, int lParam);

        [DllImport("coredll.dll")]
        public static extern int SetBkColor(IntPtr hdc, int crColor);

        [DllImport("coredll.dll")]
        public static extern int SetTextColor(IntPtr hdc, int crColor);
    }

    public enum SetWindowLongParam
    {
        GWL_WNDPROC = -4
    }

    public enum SWP
    {
        NOZORDER = 0x0004
    }

    /// <summary>
    /// Edit control and window messages.
    /// </summary>
    public enum Message
    {
        WM_SETFONT = 0x0030,
        EM_GETSEL = 0x00B0,
        EM_SETSEL = 0x00B1,
        EM_LINESCROLL = 0x00B6,
        EM_GETLINECOUNT = 0x00BA,
        EM_LINEFROMCHAR = 0x00C9
    }

    public enum Edit
    {
        EM_REPLACESEL = 0x00C2
    }
}
