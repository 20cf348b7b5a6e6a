using System;
using System.Runtime.InteropServices;

namespace Win32
{
    public sealed class Win32Key
    {
		//	Windows API constants
		public const uint KEYEVENTF_SILENT = 0x0004;
		public const uint KEYEVENTF_EXTENDEDKEY = 0x0001;
		/// <summary>
		/// Simulating one key press takes two keybd_event calls: first without this flag for key
		/// down, then with it for key up.
		/// </summary>
		public const uint KEYEVENTF_KEYUP = 0x0002;

		//	Virtual key codes
		public const byte VK_SPACE = 0x20;
		public const byte VK_RETURN = 0x0D;
		public const byte VK_BACK = 0x08;

		
		/// <summary>
		/// Core API function declarations
		/// </summary>
		[DllImport("coredll.dll")]
		public static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);
    }
}
