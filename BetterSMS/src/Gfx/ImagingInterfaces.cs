using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Win32;

namespace Gfx
{
    /// <summary>
    /// Pixel formats of the imaging library; only the 32-bit ARGB format is used.
    /// </summary>
    public enum PixelFormatID
    {
        PixelFormat32bppARGB = 0x0026200A
    }

    public enum InterpolationHint
    {
        InterpolationHintDefault
    }

    /// <summary>
    /// Tells the factory what to do with the buffer when the image is released.
    /// </summary>
    public enum BufferDisposalFlag
    {
        BufferDisposalFlagNone
    }

    [Flags]
    public enum ImageLockMode
    {
        ImageLockModeRead = 1,
        ImageLockModeWrite = 2
    }

    /// <summary>
    /// Image description; only Width, Height and pixelFormat are read.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ImageInfo
    {
        public Guid RawDataFormat;
        public PixelFormatID pixelFormat;
        public uint Width;
        public uint Height;
        public uint TileWidth;
        public uint TileHeight;
        public double Xdpi;
        public double Ydpi;
        public uint Flags;
    }

    /// <summary>
    /// Locked pixels: Scan0 points at the first row, Stride is the distance between rows in bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BitmapData
    {
        public uint Width;
        public uint Height;
        public int Stride;
        public PixelFormatID PixelFormat;
        public IntPtr Scan0;
        public IntPtr Reserved;
    }

    /// <summary>
    /// The imaging library's factory, created from its CLSID by ImagingFactory.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("327ABDA7-072B-11D3-9D7B-0000F81EF32E")]
    public interface IImagingFactory
    {
        void CreateImageFromStream(IntPtr stream, out IImage image);
        void CreateImageFromFile([MarshalAs(UnmanagedType.LPWStr)] string filename, out IImage image);
        void CreateImageFromBuffer([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] buffer, uint size, BufferDisposalFlag disposalFlag, out IImage image);
        void CreateNewBitmap(uint width, uint height, PixelFormatID pixelFormat, out IBitmapImage bitmap);
        void CreateBitmapFromImage(IImage image, uint width, uint height, PixelFormatID pixelFormat, InterpolationHint hints, out IBitmapImage bitmap);
        void CreateBitmapFromBuffer(ref BitmapData bitmapData, out IBitmapImage bitmap);
    }

    /// <summary>
    /// A decoded image; Draw blends it with its alpha, stretched to dstRect.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("327ABDA9-072B-11D3-9D7B-0000F81EF32E")]
    public interface IImage
    {
        void GetPhysicalDimension(out Size size);
        void GetImageInfo(out ImageInfo info);
        void SetImageFlags(uint flags);
        void Draw(IntPtr hdc, ref Win32GDI.RECT dstRect, IntPtr srcRect);
    }

    /// <summary>
    /// An image held as pixels in memory that can be locked for direct access.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("327ABDAA-072B-11D3-9D7B-0000F81EF32E")]
    public interface IBitmapImage
    {
        void GetSize(out Size size);
        void GetPixelFormatID(out PixelFormatID pixelFormat);
        void LockBits(ref Win32GDI.RECT rect, uint flags, PixelFormatID pixelFormat, out BitmapData lockedBitmapData);
        void UnlockBits(ref BitmapData lockedBitmapData);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("327ABDAF-072B-11D3-9D7B-0000F81EF32E")]
    public interface IBasicBitmapOps
    {
        void Clone(ref Win32GDI.RECT rect, out IBitmapImage outBitmap, bool needCloneProperty);
    }
}
