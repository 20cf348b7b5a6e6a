using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Win32
{
    /// <summary>
    /// coredll.dll GDI functions: device contexts, bitmaps, pens and brushes, and drawing on them.
    /// </summary>
    public static class Win32GDI
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public RECT(int l, int t, int r, int b)
            {
                left = l;
                top = t;
                right = r;
                bottom = b;
            }

            public RECT(Rectangle rect) : this(rect.Left, rect.Top, rect.Right, rect.Bottom)
            {
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// A gradient vertex; the colour channels are 16-bit, the 8-bit value in the high byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TRIVERTEX
        {
            public int x;
            public int y;
            public ushort Red;
            public ushort Green;
            public ushort Blue;
            public ushort Alpha;

            public TRIVERTEX(int x, int y, Color color)
            {
                this.x = x;
                this.y = y;
                Red = (ushort)(color.R << 8);
                Green = (ushort)(color.G << 8);
                Blue = (ushort)(color.B << 8);
                Alpha = (ushort)(color.A << 8);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct GRADIENT_RECT
        {
            public uint UpperLeft;
            public uint LowerRight;

            public GRADIENT_RECT(int upperLeft, int lowerRight)
            {
                UpperLeft = (uint)upperLeft;
                LowerRight = (uint)lowerRight;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }

        /// <summary>
        /// GradientFill modes: GRADIENT_FILL_RECT_H and GRADIENT_FILL_RECT_V.
        /// </summary>
        public enum FillDirection
        {
            LeftToRight = 0,
            TopToBottom = 1
        }

        public enum CopyPixelOperation
        {
            SRCCOPY = 0x00CC0020
        }

        public enum BitmapLockFlags
        {
            ReadOnly = 1
        }

        /// <summary>
        /// A colour as a COLORREF, 0x00BBGGRR.
        /// </summary>
        public static int GdiRGB(Color color)
        {
            return color.R | (color.G << 8) | (color.B << 16);
        }

        [DllImport("coredll.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("coredll.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("coredll.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("coredll.dll")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);

        [DllImport("coredll.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("coredll.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("coredll.dll")]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("coredll.dll")]
        public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight,
            IntPtr hdcSrc, int nXSrc, int nYSrc, CopyPixelOperation dwRop);

        [DllImport("coredll.dll")]
        public static extern bool AlphaBlend(IntPtr hdcDest, int nXOriginDest, int nYOriginDest, int nWidthDest, int nHeightDest,
            IntPtr hdcSrc, int nXOriginSrc, int nYOriginSrc, int nWidthSrc, int nHeightSrc, BLENDFUNCTION blendFunction);

        [DllImport("coredll.dll")]
        public static extern bool GradientFill(IntPtr hdc, TRIVERTEX[] pVertex, uint dwNumVertex,
            GRADIENT_RECT[] pMesh, uint dwNumMesh, uint dwMode);

        [DllImport("coredll.dll")]
        public static extern bool DrawFocusRect(IntPtr hDC, ref RECT lprc);

        [DllImport("coredll.dll")]
        public static extern IntPtr CreatePen(int fnPenStyle, int nWidth, uint crColor);

        [DllImport("coredll.dll")]
        public static extern IntPtr CreateSolidBrush(uint crColor);

        [DllImport("coredll.dll")]
        public static extern int CreateSolidBrush(int crColor);

        [DllImport("coredll.dll")]
        public static extern bool RoundRect(IntPtr hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect,
            int nWidth, int nHeight);

        [DllImport("coredll.dll")]
        public static extern bool MoveToEx(IntPtr hdc, int x, int y, IntPtr lpPoint);

        [DllImport("coredll.dll")]
        public static extern bool LineTo(IntPtr hdc, int nXEnd, int nYEnd);
    }
}
