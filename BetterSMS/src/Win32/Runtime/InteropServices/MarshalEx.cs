using System;
using System.Runtime.InteropServices;

namespace Win32.Runtime.InteropServices
{
    /// <summary>
    /// Reads of unmanaged memory that Marshal lacks.
    /// </summary>
    public static class MarshalEx
    {
        public static uint ReadUInt32(IntPtr ptr, int ofs)
        {
            return (uint)Marshal.ReadInt32(ptr, ofs);
        }
    }
}
