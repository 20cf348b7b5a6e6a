// Stands in for the phone's imaging library images: one class serves as IImage, IBitmapImage and
// IBasicBitmapOps over a straight-alpha 32-bit BGRA buffer with stride width*4.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using Gfx;
using Win32;

namespace Imaging
{
    /// <summary>
    /// An image kept as 32-bit BGRA pixels in unmanaged memory, so LockBits can hand out the live
    /// buffer. Releasing it does nothing; the memory is freed when it is collected.
    /// </summary>
    public class BitmapImage : IImage, IBitmapImage, IBasicBitmapOps
    {
        readonly int width, height;
        readonly IntPtr bits;

        /// <summary>
        /// A fully transparent image.
        /// </summary>
        public BitmapImage(int width, int height)
        {
            this.width = width;
            this.height = height;
            bits = Marshal.AllocHGlobal(width * height * 4);
            Marshal.Copy(new byte[width * height * 4], 0, bits, width * height * 4);
        }

        /// <summary>
        /// A copy of 32-bit pixels whose rows are stride bytes apart; the fourth byte is alpha.
        /// </summary>
        public BitmapImage(int width, int height, int stride, IntPtr scan0) : this(width, height)
        {
            CopyRows(scan0, stride, bits, width * 4, width * 4, height);
        }

        ~BitmapImage()
        {
            Marshal.FreeHGlobal(bits);
        }

        static unsafe void CopyRows(IntPtr src, int srcStride, IntPtr dst, int dstStride, int rowBytes, int rows)
        {
            for (int y = 0; y < rows; y++)
                Buffer.MemoryCopy((byte*)src + y * srcStride, (byte*)dst + y * dstStride, rowBytes, rowBytes);
        }

        public void GetPhysicalDimension(out Size size)
        {
            throw new NotImplementedException();
        }

        public void GetImageInfo(out ImageInfo info)
        {
            info = new ImageInfo();
            info.pixelFormat = PixelFormatID.PixelFormat32bppARGB;
            info.Width = (uint)width;
            info.Height = (uint)height;
        }

        public void SetImageFlags(uint flags)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Blends the whole image over the DC, stretched to dstRect with whole source pixels, so
        /// a one-pixel edge stretched to a long strip stays solid.
        /// </summary>
        public void Draw(IntPtr hdc, ref Win32GDI.RECT dstRect, IntPtr srcRect)
        {
            using (Bitmap bmp = new Bitmap(width, height, width * 4, System.Drawing.Imaging.PixelFormat.Format32bppArgb, bits))
            using (Graphics gfx = Graphics.FromHdc(hdc))
            {
                gfx.InterpolationMode = InterpolationMode.NearestNeighbor;
                gfx.PixelOffsetMode = PixelOffsetMode.Half;
                gfx.DrawImage(bmp, new Rectangle(dstRect.left, dstRect.top, dstRect.right - dstRect.left, dstRect.bottom - dstRect.top));
            }
        }

        public void GetSize(out Size size)
        {
            throw new NotImplementedException();
        }

        public void GetPixelFormatID(out PixelFormatID pixelFormat)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Points straight into the pixels, so writes show without UnlockBits.
        /// </summary>
        public void LockBits(ref Win32GDI.RECT rect, uint flags, PixelFormatID pixelFormat, out BitmapData lockedBitmapData)
        {
            lockedBitmapData = new BitmapData();
            lockedBitmapData.Width = (uint)(rect.right - rect.left);
            lockedBitmapData.Height = (uint)(rect.bottom - rect.top);
            lockedBitmapData.Stride = width * 4;
            lockedBitmapData.PixelFormat = pixelFormat;
            lockedBitmapData.Scan0 = bits + (rect.top * width + rect.left) * 4;
        }

        public void UnlockBits(ref BitmapData lockedBitmapData)
        {
        }

        /// <summary>
        /// A new image of rect's size; only the part of rect inside this image is copied, the rest
        /// stays transparent.
        /// </summary>
        public void Clone(ref Win32GDI.RECT rect, out IBitmapImage outBitmap, bool needCloneProperty)
        {
            BitmapImage copy = new BitmapImage(rect.right - rect.left, rect.bottom - rect.top);
            int left = Math.Max(rect.left, 0), top = Math.Max(rect.top, 0);
            int right = Math.Min(rect.right, width), bottom = Math.Min(rect.bottom, height);
            if (right > left && bottom > top)
                CopyRows(bits + (top * width + left) * 4, width * 4,
                    copy.bits + ((top - rect.top) * copy.width + left - rect.left) * 4, copy.width * 4,
                    (right - left) * 4, bottom - top);
            outBitmap = copy;
        }
    }
}
