using System;

namespace Win32
{
    /// <summary>
    /// A Windows API call that failed.
    /// </summary>
    public class WinAPIException : Exception
    {
        public WinAPIException(string message) : base(message)
        {
        }
    }
}
