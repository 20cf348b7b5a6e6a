// Stands in for the phone's imaging library factory (COM class 327ABDA8-072B-11D3-9D7B-0000F81EF32E),
// which ole32's CoCreateInstance stand-in hands out. Images are decoded with System.Drawing.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Gfx;
using Win32;

namespace Imaging
{
    /// <summary>
    /// Makes BitmapImage objects from encoded pictures, other images and raw pixels.
    /// </summary>
    public class Factory : IImagingFactory
    {
        delegate IntPtr CreateInstance();

        static CreateInstance create = () => Marshal.GetIUnknownForObject(new Factory());

        /// <summary>
        /// Called by the native stand-in: writes the pointer of a function that returns a new
        /// factory's IUnknown into table.
        /// </summary>
        public static void Register(IntPtr table)
        {
            Marshal.WriteIntPtr(table, Marshal.GetFunctionPointerForDelegate(create));
        }

        static BitmapImage FromBitmap(Bitmap bmp)
        {
            System.Drawing.Imaging.BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapImage image = new BitmapImage(data.Width, data.Height, data.Stride, data.Scan0);
            bmp.UnlockBits(data);
            return image;
        }

        public void CreateImageFromStream(IntPtr stream, out IImage image)
        {
            throw new NotImplementedException();
        }

        public void CreateImageFromFile(string filename, out IImage image)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Decodes the picture held in the first size bytes of buffer.
        /// </summary>
        public void CreateImageFromBuffer(byte[] buffer, uint size, BufferDisposalFlag disposalFlag, out IImage image)
        {
            using (Bitmap bmp = new Bitmap(new MemoryStream(buffer, 0, (int)size)))
                image = FromBitmap(bmp);
        }

        public void CreateNewBitmap(uint width, uint height, PixelFormatID pixelFormat, out IBitmapImage bitmap)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// An independent copy of image, width by height from its top-left corner.
        /// </summary>
        public void CreateBitmapFromImage(IImage image, uint width, uint height, PixelFormatID pixelFormat, InterpolationHint hints, out IBitmapImage bitmap)
        {
            Win32GDI.RECT rect = new Win32GDI.RECT(0, 0, (int)width, (int)height);
            ((IBasicBitmapOps)image).Clone(ref rect, out bitmap, true);
        }

        /// <summary>
        /// A copy of the pixels at bitmapData.Scan0; the fourth byte of each pixel is its alpha.
        /// </summary>
        public void CreateBitmapFromBuffer(ref BitmapData bitmapData, out IBitmapImage bitmap)
        {
            bitmap = new BitmapImage((int)bitmapData.Width, (int)bitmapData.Height, bitmapData.Stride, bitmapData.Scan0);
        }
    }
}
