/*
 * Helpers that turn images from embedded resources, files, a window or the screen into Bitmaps,
 * and that edit pixel buffers in place. All imaging-API objects come from ImagingFactory.factory.
 * GetImage loads resource bytes into an IImage with its ImageInfo. Callers then either draw that
 * image with GraphicsExtension.TranspBitmapDraw onto a Bitmap pre-filled with a background, so
 * transparent pixels show that background, or lock its pixels through BITLOCK and pass the raw
 * pointer to BmpOperationAction routines. Those routines take the pixel count as Width*Height.
 * Screen and window captures use GDI: a compatible DC and bitmap, a BitBlt, then
 * Image.FromHbitmap, with every GDI handle released in finally.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using ColorManagement;
using ImagingAPI = Gfx.ImagingFactory;

namespace Gfx
{
	public class BmpOperation
	{
		/// <summary>
		/// Cuts a horizontal strip into pictNum frames, each picWidth wide and the full height.
		/// Frame i starts at x = i*picWidth, so with picWidth 16, frame 2 covers x 32..47. The
		/// image is first made into an IBitmapImage so it can be cast to IBasicBitmapOps for
		/// cloning.
		/// </summary>
		public static Bitmap[] TranspBitmapArrCreator(Color onColor, IImage imagingResource,
			ImageInfo iinfo, int pictNum, int picWidth)
		{
			IBitmapImage ibitmap;

			ImagingAPI.factory.CreateBitmapFromImage(
				imagingResource, iinfo.Width, iinfo.Height, 
				iinfo.pixelFormat, InterpolationHint.InterpolationHintDefault,
				out ibitmap);
			
			IBasicBitmapOps ibtmapops = (IBasicBitmapOps)ibitmap;
			
            Bitmap[] arrBitmap = new Bitmap[pictNum];
			for (int i=0; i < pictNum; i++)
			{
				Rectangle srcRect = new Rectangle(i * picWidth, 0, picWidth, (int)iinfo.Height);

				arrBitmap[i] = GetBitmapImagePart(onColor, ibtmapops, srcRect);
			}
			return arrBitmap;
		}
		
		/// <summary>
		/// Clones srcRect into a new bitmap and hands it back as an IImage together with its
		/// ImageInfo.
		/// </summary>
		public static void GetImagePart(IBasicBitmapOps ibtmapops, Rectangle srcRect, 
			out IImage iimage, out ImageInfo iinfo)
		{
			IBitmapImage ibitmap;
			Win32.Win32GDI.RECT destRect = new Win32.Win32GDI.RECT(srcRect);
			ibtmapops.Clone(ref destRect, out ibitmap, true);
			iimage = (IImage)ibitmap;
			iimage.GetImageInfo(out iinfo);
		}
	
		/// <summary>
		/// The cloned region is drawn onto a new Bitmap cleared to onColor, so transparent pixels
		/// end up that color.
		/// </summary>
		public static Bitmap GetBitmapImagePart(Color onColor, IBasicBitmapOps ibtmapops, 
			Rectangle srcRect)
		{
			IBitmapImage ibitmap;
			Win32.Win32GDI.RECT destRect = new Win32.Win32GDI.RECT(srcRect);
			ibtmapops.Clone(ref destRect, out ibitmap, true);
		
			Bitmap retBitmap = new Bitmap(srcRect.Width, srcRect.Height);
			using (Graphics graph = Graphics.FromImage(retBitmap))
			{
				graph.Clear(onColor);
				GraphicsExtension.TranspBitmapDraw(graph, (IImage)ibitmap, 
					new Rectangle(0, 0, retBitmap.Width, retBitmap.Height));
			}
			return retBitmap;
		}

		/// <summary>
		/// Composites a resource image over a solid onColor. The result is the same size as the
		/// image.
		/// </summary>
		public static Bitmap TranspBitmapCreator(Color onColor, Assembly asm, string pictName)
		{
			ImageInfo iinfo;
			IImage iimage;
			
			GetImage(pictName, asm, out iimage, out iinfo);
			
			Bitmap bmp = new Bitmap((int)iinfo.Width, (int)iinfo.Height);
			using (Graphics graph = Graphics.FromImage(bmp))
			{
				graph.Clear(onColor);
				GraphicsExtension.TranspBitmapDraw(graph,
					iimage, new Rectangle(0, 0, (int)iinfo.Width, (int)iinfo.Height));
			}
			return bmp;
			
		}
		
		/// <summary>
		/// The pixels are recolored in place from apply and background, based on their alpha. The
		/// bits must be unlocked before the bitmap is drawn, and Realese is called only after
		/// drawing.
		/// </summary>
		public static Bitmap AppliedColorBitmap(Color apply, Color background, Assembly asm, string pictName)
		{
			ImageInfo iinfo;
			IImage iimage;
			
			GetImage(pictName, asm, out iimage, out iinfo);

			BITLOCK bitmapLocked = new BITLOCK(iimage, iinfo);
            unsafe
            {
				BmpOperationAction.ApplyColorsBaseOnAlpha(
									(byte*)bitmapLocked.bitmapData.Scan0,
				                    (int)(iinfo.Width*iinfo.Height), apply, background);
            }
			bitmapLocked.Unlock();
            
            Bitmap bmp = new Bitmap((int)iinfo.Width, (int)iinfo.Height);
			using (Graphics graph = Graphics.FromImage(bmp))
			{
				GraphicsExtension.TranspBitmapDraw(graph,
					(IImage)bitmapLocked.ibitmap, new Rectangle(0, 0, (int)iinfo.Width, (int)iinfo.Height));
			}
			bitmapLocked.Realese();
			return bmp;			
		}


		/// <summary>
		/// Same as the onColor overload, but the backdrop is onBitmap drawn at 0,0 instead of a
		/// solid fill.
		/// </summary>
		public static Bitmap TranspBitmapCreator(Bitmap onBitmap, Assembly asm, string pictName)
		{
			ImageInfo iinfo;
			IImage iimage;
			
			GetImage(pictName, asm, out iimage, out iinfo);
			
			Bitmap bmp = new Bitmap((int)iinfo.Width, (int)iinfo.Height);
			using (Graphics graph = Graphics.FromImage(bmp))
			{
				graph.DrawImage(onBitmap, 0, 0);
				GraphicsExtension.TranspBitmapDraw(graph,
					iimage, new Rectangle(0, 0, (int)iinfo.Width, (int)iinfo.Height));
			}
			return bmp;
			
		}
		
		/// <summary>
		/// The resource name is the assembly name followed directly by name, so name must carry its
		/// own leading separator, for example ".Images.icon.png".
		/// </summary>
		public static void GetImage(string name, Assembly asm, out IImage image, out ImageInfo iinfo)
		{
			MemoryStream mstream = new MemoryStream();
			asm.GetManifestResourceStream(asm.GetName().Name + name).CopyTo(mstream);

			// GetBuffer returns the whole backing array, which can be longer than the data, so the
			// size is taken from Length. BufferDisposalFlagNone leaves the managed array to the
			// garbage collector.
			byte [] buff = mstream.GetBuffer();
			uint bufSize = (uint)mstream.Length;
			
			ImagingAPI.factory.CreateImageFromBuffer(buff,
							bufSize, BufferDisposalFlag.BufferDisposalFlagNone, out image);
			image.GetImageInfo(out iinfo);
		}
		
		public static void GetImageFromFile(string name, out IImage image, out ImageInfo iinfo)
		{
			ImagingAPI.factory.CreateImageFromFile(name, out image);
			image.GetImageInfo(out iinfo);
		}
		
		/// <summary>
		/// Captures the form's client area into a new Bitmap.
		/// </summary>
		public static Bitmap CreateBmpFromWindow(Form form)
		{
			IntPtr hWnd = form.Handle;
			IntPtr WindowDC = IntPtr.Zero;
			IntPtr HdcWindowCompat = IntPtr.Zero;
			IntPtr CompatBmp = IntPtr.Zero;
			IntPtr previousCompatBmp;
			Bitmap bmp = null;

			try
			{
				WindowDC = Win32.Win32GDI.GetDC(hWnd);
				HdcWindowCompat = Win32.Win32GDI.CreateCompatibleDC(WindowDC);
				// The size is the form's client area (the whole form on the phone), starting at the
				// DC origin.
				CompatBmp = Win32.Win32GDI.CreateCompatibleBitmap(WindowDC, form.ClientSize.Width, form.ClientSize.Height);
				// The previous selection is kept so it can be selected back before the compatible
				// DC is deleted.
				previousCompatBmp = Win32.Win32GDI.SelectObject(HdcWindowCompat, CompatBmp);

				Win32.Win32GDI.BitBlt(HdcWindowCompat, 0, 0, form.ClientSize.Width, form.ClientSize.Height,
					WindowDC, 0, 0, Win32.Win32GDI.CopyPixelOperation.SRCCOPY);

				// now select the previously selected object back into the DC before deleting.
				Win32.Win32GDI.SelectObject(HdcWindowCompat, previousCompatBmp);
				// Image.FromHbitmap makes its own Bitmap, so CompatBmp can still be deleted in
				// finally.
				bmp = Image.FromHbitmap(CompatBmp);
			}
			finally
			{
				// Each handle is released only if it was obtained, in reverse order of creation.
				if (CompatBmp != IntPtr.Zero)
					Win32.Win32GDI.DeleteObject(CompatBmp); 
				if (HdcWindowCompat != IntPtr.Zero)
					Win32.Win32GDI.DeleteDC(HdcWindowCompat); 
				if (WindowDC != IntPtr.Zero)
					Win32.Win32GDI.ReleaseDC(hWnd, WindowDC); 
			}
			return bmp;
		}
		
		public static Bitmap CreateBmpFromScreen()
		{
			IntPtr ScreenDC = IntPtr.Zero;
			IntPtr HdcDesktopCompat = IntPtr.Zero;
			IntPtr CompatBmp = IntPtr.Zero;
			IntPtr prevBmp;
			Bitmap bmp = null;
			// The capture size is the full screen size taken from system metrics.
			Rectangle rect = new Rectangle(0, 0, 
				BetterSMS.Metrics.GetSystemMetrics(BetterSMS.Metrics.SystemMetrics.SM_CXSCREEN), 
				BetterSMS.Metrics.GetSystemMetrics(BetterSMS.Metrics.SystemMetrics.SM_CYSCREEN));

			IntPtr hWnd = IntPtr.Zero;
			try
			{
				// GetDC with a zero handle returns the screen DC. It is released with that same
				// zero handle (hWnd).
				ScreenDC = Win32.Win32GDI.GetDC(IntPtr.Zero);
				HdcDesktopCompat = Win32.Win32GDI.CreateCompatibleDC(ScreenDC);
				CompatBmp = Win32.Win32GDI.CreateCompatibleBitmap(ScreenDC, rect.Width, rect.Height);
				prevBmp = Win32.Win32GDI.SelectObject(HdcDesktopCompat, CompatBmp);

				Win32.Win32GDI.BitBlt(HdcDesktopCompat, 0, 0, rect.Width, rect.Height,
					ScreenDC, 0, 0, Win32.Win32GDI.CopyPixelOperation.SRCCOPY);

				// now select the previously selected object back into the DC before deleting.
				Win32.Win32GDI.SelectObject(HdcDesktopCompat, prevBmp);
				bmp = Image.FromHbitmap(CompatBmp);
			}
			finally
			{
				if (CompatBmp != IntPtr.Zero)
					Win32.Win32GDI.DeleteObject(CompatBmp); 
				if (HdcDesktopCompat != IntPtr.Zero)
					Win32.Win32GDI.DeleteDC(HdcDesktopCompat); 
				if (ScreenDC != IntPtr.Zero)
					Win32.Win32GDI.ReleaseDC(hWnd, ScreenDC); 
			}
			return bmp;
		}

		public static void FillRectangleBlend(Bitmap destBmp, int x, int y, int width, int height, Color color, byte sourceConstantAlpha)
		{
			using (Graphics graph = Graphics.FromImage(destBmp))
			{
				GraphicsExtension.FillRectangleBlend(graph, x, y, width, height, color, sourceConstantAlpha);
			}
		}
		
		/// <summary>
		/// Locks the pixels, sets their opacity from alpha, unlocks them, and replaces the caller's
		/// iimage with the locked bitmap.
		/// </summary>
		public static void Opacity(ref IImage iimage, ImageInfo iinfo, byte alpha)
		{
			unsafe
			{
				BITLOCK bitmapLocked = new BITLOCK(iimage, iinfo);
				BmpOperationAction.Opacity(
					(byte*)bitmapLocked.bitmapData.Scan0,
					(int)(iinfo.Width*iinfo.Height), alpha);
				bitmapLocked.Unlock();
				iimage = (IImage)bitmapLocked.ibitmap;
			}
		}
		
		
		public static void InversIimage(ref IImage iimage, ImageInfo iinfo)
		{
			unsafe
			{
				BITLOCK bitmapLocked = new BITLOCK(iimage, iinfo);
				BmpOperationAction.Invers(
					(byte*)bitmapLocked.bitmapData.Scan0,
				    (int)(iinfo.Width*iinfo.Height));
				bitmapLocked.Unlock();
				iimage = (IImage)bitmapLocked.ibitmap;
			}
		}
		
		/// <summary>
		/// Converts the IImage to an IBitmapImage, adjusts that, and replaces the caller's
		/// reference with it.
		/// </summary>
		public static void ChangeBrightness(ref IImage iimage, ImageInfo iinfo, int bchange)
		{
			IBitmapImage ibitmap;
			ImagingAPI.factory.CreateBitmapFromImage(
				iimage, iinfo.Width, iinfo.Height, iinfo.pixelFormat,
				InterpolationHint.InterpolationHintDefault, out ibitmap);
			
			ChangeBrightness(ref ibitmap, iinfo, bchange);
			
			iimage = (IImage)ibitmap;
		}
		
		public static void ChangeBrightness(ref IBitmapImage ibitmap, ImageInfo iinfo, int bchange)
		{
			BitmapData bmpL;
			Win32.Win32GDI.RECT lRect = new Win32.Win32GDI.RECT(0, 0, (int)iinfo.Width, (int)iinfo.Height);
			
			// The pixels are locked as 32bpp ARGB, so every pixel is 4 bytes. The inner loop moves
			// 1, 1 and then 2 bytes, 4 in total, and never writes the fourth byte.
			ibitmap.LockBits(ref lRect, 
					(uint)(ImageLockMode.ImageLockModeRead | ImageLockMode.ImageLockModeWrite), 
					PixelFormatID.PixelFormat32bppARGB, 
					out bmpL);
				
			unsafe
			{
				byte* pscan0 = (byte*) bmpL.Scan0;
				for (int i=0; i < iinfo.Height; i++)
				{
					for (int j=0; j < iinfo.Width; j++)
					{
						// The first three bytes form a color that ColorSpace.ChangeBrightness
						// shifts by bchange. The result is written back over those three bytes.
						Color oldc = Color.FromArgb(*(pscan0 + 0),*(pscan0 + 1),*(pscan0 + 2));
						Color c = ColorSpace.ChangeBrightness(oldc, bchange);
						*(pscan0 + 0) = c.R; pscan0++;
						*(pscan0 + 0) = c.G; pscan0++;
						*(pscan0 + 0) = c.B; pscan0+=2;
					}
				}
			}
			
			ibitmap.UnlockBits(ref bmpL);
		}
						
		/// <summary>
		/// Wraps the memory of an existing System.Drawing BitmapData as an IBitmapImage. The pixel
		/// format is always set to 32bpp ARGB, whatever format the source was locked in.
		/// </summary>
		public static void ConvertToIBitmapImage(System.Drawing.Imaging.BitmapData bmpData, out IBitmapImage ibitmap)
		{
			BitmapData bmpData2 = new BitmapData();
				
			bmpData2.Stride	       = bmpData.Stride;
			bmpData2.Height	       = (uint)bmpData.Height;
			bmpData2.PixelFormat   = PixelFormatID.PixelFormat32bppARGB;
			bmpData2.Scan0	       = bmpData.Scan0;
			bmpData2.Width	       = (uint)bmpData.Width;

			ImagingAPI.factory.CreateBitmapFromBuffer(ref bmpData2, out ibitmap);
		}
	}
}
