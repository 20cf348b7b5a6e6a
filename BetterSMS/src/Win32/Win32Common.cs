/*
 * Declares P/Invoke entry points into device system libraries for caret control, shell file info,
 * gesture recognition, device identification and two IME calls in mh1.dll, along with the structs
 * they marshal. Only GetDeviceID has managed logic: it turns an application string into bytes and
 * asks the system for a device-specific ID.
 */
using System;
using System.Runtime.InteropServices;

namespace Win32
{
    class Win32Common
    {
        /// <summary>
        /// The ByValTStr sizes fix the inline name buffers at 260 and 80 characters, so the
        /// marshalled struct has a fixed size.
        /// </summary>
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("coredll.dll", EntryPoint = "CreateCaret", SetLastError = true)]
        public static extern bool CreateCaret(IntPtr hwnd, IntPtr hBitmap, int nWidth, int nHeight);

        [DllImport("coredll.dll", EntryPoint = "SetCaretPos", SetLastError = true)]
        public static extern bool SetCaretPos(int X, int Y);

        [DllImport("coredll.dll", EntryPoint = "ShowCaret", SetLastError = true)]
        public static extern bool ShowCaret(IntPtr hwnd);

        public const uint SHGFI_DISPLAYNAME = 0x000000200;

        [DllImport("coredll.dll", EntryPoint = "SHGetFileInfo")]
        public static extern int SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

        /// <summary>
        /// Because it is a class with sequential layout, SHRecognizeGesture receives it by
        /// reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SHRGINFO
        {
            public int cbSize;
            public IntPtr hwndClient;
            public Win32GDI.POINT ptDown;
            public int dwFlags;
        }

        [DllImport("aygshell.dll", EntryPoint = "SHRecognizeGesture")]
        public static extern int SHRecognizeGesture(SHRGINFO shrg);

        [DllImport("coredll.dll", EntryPoint = "GetDeviceUniqueID")]
        private extern static int GetDeviceUniqueID([In, Out] byte[] appdata, int cbApplictionData, int dwDeviceIDVersion, [In, Out] byte[] deviceIDOuput, out uint pcbDeviceIDOutput);
        public static byte[] GetDeviceID(string AppString)
        {
            // Each char is cut to its low byte, so an empty string yields an empty array.
            byte[] Ret = new byte[AppString.Length];
            for (int i = 0; i < AppString.Length; i++)
            {
                Ret[i] = (byte)AppString[i];
            }
            int Size = Ret.Length;
            byte[] output = new byte[20];
            uint OutSize = 20;
            // Version 1 is requested. The return code and OutSize are not examined, and the
            // 20-byte buffer is returned as it is.
            GetDeviceUniqueID(Ret, Size, 1, output, out OutSize);
            return output;
        }

        [DllImport("mh1.dll", EntryPoint = "SetIME")]
        public static extern void SetIME(IntPtr hwnd);


        [DllImport("mh1.dll", EntryPoint = "ResetIME")]
        public static extern void ResetIME(IntPtr hwnd);
    }
}
