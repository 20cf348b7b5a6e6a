using System.Runtime.InteropServices;
using Win32;

namespace Gfx
{
    /// <summary>
    /// A copy of an image, locked for reading and writing as 32-bit ARGB over its whole size.
    /// Unlock before drawing ibitmap, Realese when done with it.
    /// </summary>
    public struct BITLOCK
    {
        public IBitmapImage ibitmap;
        public BitmapData bitmapData;

        public BITLOCK(IImage iimage, ImageInfo iinfo)
        {
            ImagingFactory.factory.CreateBitmapFromImage(iimage, iinfo.Width, iinfo.Height, iinfo.pixelFormat,
                InterpolationHint.InterpolationHintDefault, out ibitmap);
            Win32GDI.RECT rect = new Win32GDI.RECT(0, 0, (int)iinfo.Width, (int)iinfo.Height);
            ibitmap.LockBits(ref rect, (uint)(ImageLockMode.ImageLockModeRead | ImageLockMode.ImageLockModeWrite),
                PixelFormatID.PixelFormat32bppARGB, out bitmapData);
        }

        public void Unlock()
        {
            ibitmap.UnlockBits(ref bitmapData);
        }

        public void Realese()
        {
            if (Marshal.IsComObject(ibitmap))
                Marshal.FinalReleaseComObject(ibitmap);
        }
    }
}
