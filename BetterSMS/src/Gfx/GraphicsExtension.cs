/*
 * Extension methods that draw on a Graphics by taking its HDC for Win32 GDI or imaging COM calls,
 * releasing it again afterwards, plus a rounded-corner system built from eight slices. The static
 * constructor cuts a corner mask and white and black outline images from resources into
 * buttonCorners, using GetSrcCrnRectangles. DrawRoundedBitmap and CreateRoundedIImage lock a
 * bitmap, set every alpha to 255, clear shadow strips, copy mask alpha into the four corner slices
 * and add outline slices. CreateCornersOnColor prebuilds the eight slices on a solid colour, and
 * FastDrawRoundedRect places them around a rectangle via GetCornerRectangles, tiling the sides and
 * cropping the edges.
 */
using System;
using System.Drawing;
using Win32;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using Imaging = System.Drawing.Imaging;

namespace Gfx
{
    public static class GraphicsExtension
    {
        /// <summary>
        /// Slice data filled once by the static constructor; the rounded-drawing methods take it,
        /// or other slice data, as cornerData.
        /// </summary>
        public static GfxExtensCorners buttonCorners;

        static GraphicsExtension()
        {
            buttonCorners = new GfxExtensCorners();
            buttonCorners.shadow = 0;
            // Corners are 8 pixels on hi-DPI screens and 4 otherwise. With shadow 0 the slices
            // cover a 9×9 area at corner 4, and MaskShadows does nothing.
            Rectangle[] srcRects = GetSrcCrnRectangles(BetterSMS.Program.isHiDpi ? 8 : 4, buttonCorners.shadow);
            LoadCornerMaskFromResources(srcRects, ".RoundCornMask.png", ".RoundCornOutlineW.png", ".RoundCornOutlineB.png",
                out buttonCorners.roundCornMask, out buttonCorners.roundCornOutlineW, out buttonCorners.roundCornOutlineB, out buttonCorners.rMaskSize);

        }


        public enum RoundedBitmapOutColor
        {
            white,
            black
        }


        /// <summary>
        /// Fills rc with a two-colour gradient through GDI GradientFill. One vertex sits at the
        /// top-left in startColor and one at the bottom-right in endColor, and one GRADIENT_RECT
        /// joins vertices 0 and 1. fillDir is passed as the mode, and GDI's result is returned.
        /// </summary>
        public static bool GradientFill(this Graphics gr, Rectangle rc, Color startColor, Color endColor, Win32GDI.FillDirection fillDir)
        {



            Win32GDI.TRIVERTEX[] tvcVertextes = 
                new Win32GDI.TRIVERTEX[2] 
                { 
                    new Win32GDI.TRIVERTEX(rc.X, rc.Y, startColor), 
                    new Win32GDI.TRIVERTEX(rc.Right, rc.Bottom, endColor) 
                };

            Win32GDI.GRADIENT_RECT[] gRect = 
                new Win32GDI.GRADIENT_RECT[1] 
                { 
                    new Win32GDI.GRADIENT_RECT(0, 1) 
                };



            IntPtr hdc = gr.GetHdc();
            //Draw the gradient
            bool result = Win32GDI.GradientFill(hdc, tvcVertextes, (uint)tvcVertextes.Length, gRect, (uint)gRect.Length, (uint)fillDir);
            gr.ReleaseHdc(hdc);
            return result;
        }


        /// <summary>
        /// Converts the Rectangle to a GDI RECT of left, top, right and bottom before drawing.
        /// </summary>
        public static void DrawFocusRect(this Graphics gfx, Rectangle rect)
        {
            IntPtr hdc = gfx.GetHdc();
            Win32GDI.RECT myrect = new Win32GDI.RECT(rect.Left, rect.Top, rect.Right, rect.Bottom);
            Win32GDI.DrawFocusRect(hdc, ref myrect);
            gfx.ReleaseHdc(hdc);
        }

        public static void RoundRect(this Graphics gfx, Rectangle rect, int nWidth, int nHeight, Pen pen, Color brushColor)
        {
            RoundRect(gfx, rect.X, rect.Y, rect.Right, rect.Bottom, nWidth, nHeight, pen, brushColor);
        }




        /// <summary>
        /// Draws a GDI rounded rectangle outlined with a solid pen of the pen's colour and width
        /// (truncated to int) and filled with brushColor. nWidth and nHeight size the corner
        /// ellipse.
        /// </summary>
        public static void RoundRect(this Graphics gfx, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidth, int nHeight, Pen pen, Color brushColor)
        {
            IntPtr hdc = gfx.GetHdc();

            IntPtr hPen = Win32GDI.CreatePen(0, (int)pen.Width, (uint)Win32GDI.GdiRGB(pen.Color));
            IntPtr hBrush = Win32GDI.CreateSolidBrush((uint)Win32GDI.GdiRGB(brushColor));
            IntPtr hOldPen = Win32GDI.SelectObject(hdc, hPen);
            IntPtr hOldBrush = Win32GDI.SelectObject(hdc, hBrush);

            Win32GDI.RoundRect(hdc, nLeftRect, nTopRect, nRightRect, nBottomRect, nWidth, nHeight);

            // The old pen and brush are put back before the new ones are deleted, since GDI
            // objects should not be deleted while selected into a DC.
            Win32GDI.SelectObject(hdc, hOldPen);
            Win32GDI.DeleteObject(hPen);

            Win32GDI.SelectObject(hdc, hOldBrush);
            Win32GDI.DeleteObject(hBrush);

            gfx.ReleaseHdc(hdc);
        }


        /// <summary>
        /// Draws a one-pixel line from (x1, y1) to (x2, y2) with a GDI pen of style 2; the colour's
        /// alpha is ignored.
        /// </summary>
        public static void DrawDashedLine(this Graphics gfx, int x1, int y1, int x2, int y2, Color color)
        {
            uint red = color.R;
            uint green = color.G;
            uint blue = color.B;

            // Packs a COLORREF as 0x00BBGGRR: red 255, green 128, blue 0 gives 0x0080FF.
            uint colorref = (blue << 16) + (green << 8) + red;

            IntPtr hdc = gfx.GetHdc();
            IntPtr pen = Win32GDI.CreatePen(2, 1, colorref);
            IntPtr hOldPen = Win32GDI.SelectObject(hdc, pen);
            Win32GDI.MoveToEx(hdc, x1, y1, IntPtr.Zero);
            Win32GDI.LineTo(hdc, x2, y2);

            Win32GDI.SelectObject(hdc, hOldPen);
            Win32GDI.DeleteObject(pen);

            gfx.ReleaseHdc(hdc);
        }





        /// <summary>
        /// Blends srcBmp's source rectangle onto the destination rectangle with GDI AlphaBlend,
        /// stretching if the sizes differ. Opacity is one constant, from 0 (invisible) to 255
        /// (opaque). Returns GDI's result.
        /// </summary>
        public static bool AlphaBlend(this Graphics destGfx,
                                        int nXOriginDest,
                                        int nYOriginDest,
                                        int nWidthDest,
                                        int nHeightDest,
                                        Bitmap srcBmp,
                                        int nXOriginSrc,
                                        int nYOriginSrc,
                                        int nWidthSrc,
                                        int nHeightSrc,
                                        byte sourceConstantAlpha)
        {

            Win32GDI.BLENDFUNCTION BlendDef = new Win32GDI.BLENDFUNCTION();
            // AlphaFormat 0 makes GDI ignore per-pixel alpha, so only SourceConstantAlpha sets the
            // opacity.
            BlendDef.AlphaFormat = 0;
            BlendDef.BlendFlags = 0;
            BlendDef.BlendOp = 0;
            BlendDef.SourceConstantAlpha = sourceConstantAlpha;

            bool res;
            // A Graphics is opened on the source bitmap only to get an HDC for it; both HDCs are
            // held for the blend and released afterwards.
            using (Graphics srcGfx = Graphics.FromImage(srcBmp))
            {
                IntPtr srcHdc = srcGfx.GetHdc();
                IntPtr destHdc = destGfx.GetHdc();


                res = Win32GDI.AlphaBlend(destHdc, nXOriginDest,
                                            nYOriginDest,
                                            nWidthDest,
                                            nHeightDest,
                                            srcHdc,
                                            nXOriginSrc,
                                            nYOriginSrc,
                                            nWidthSrc,
                                            nHeightSrc,
                                            BlendDef);



                srcGfx.ReleaseHdc( srcHdc);
                destGfx.ReleaseHdc( destHdc);

            }
            return res;
        }



        /// <summary>
        /// Draws an imaging image into dstRect; the caller keeps and releases the image.
        /// </summary>
        public static void TranspBitmapDraw(this Graphics gfxDst, IImage imagingResource,
                                                                Rectangle dstRect)
        {
            IntPtr dstHdc = gfxDst.GetHdc();
            Win32GDI.RECT rcdst = new Win32GDI.RECT(dstRect.X, dstRect.Y, dstRect.Right, dstRect.Bottom);

            imagingResource.Draw(dstHdc, ref rcdst, new IntPtr(0));

            gfxDst.ReleaseHdc(dstHdc);
        }

        /// <summary>
        /// Loads an embedded image resource, decodes it with the imaging factory, draws it at pos
        /// and then releases the decoded image.
        /// </summary>
        public static void TranspBitmapDraw(this Graphics gfxDst, IImagingFactory factory, Assembly asm, string pictName,
                                                                            Point pos)
        {

            // The resource is copied into a MemoryStream; GetBuffer can be longer than the data, so
            // the real length goes separately in size.
            MemoryStream mms = new MemoryStream();
            // The resource name is the assembly name plus pictName, so pictName must carry its
            // leading dot, as in ".RoundCornMask.png". A missing resource yields a null stream,
            // and the CopyTo call then throws.
            using (Stream resource = asm.GetManifestResourceStream(asm.GetName().Name + pictName))
                resource.CopyTo(mms);
            byte[] buf = mms.GetBuffer();
            uint size = (uint)mms.Length;

            IImage imagingResource;

            // With no disposal flag the factory does not take over buf, which stays with the
            // MemoryStream.
            factory.CreateImageFromBuffer(buf, size, BufferDisposalFlag.BufferDisposalFlagNone, out imagingResource);
            ImageInfo imageInfo;
            imagingResource.GetImageInfo(out imageInfo);



            IntPtr dstHdc = gfxDst.GetHdc();
            // The destination rectangle comes from the image's own width and height, so nothing is
            // scaled.
            Win32GDI.RECT rcdst = new Win32GDI.RECT(pos.X, pos.Y, pos.X + (int)imageInfo.Width, pos.Y + (int)imageInfo.Height);

            imagingResource.Draw(dstHdc, ref rcdst, new IntPtr(0));

            gfxDst.ReleaseHdc(dstHdc);
            if (Marshal.IsComObject(imagingResource)) Marshal.FinalReleaseComObject(imagingResource);
        }

        /// <summary>
        /// Copies a width×height block from the source's origin to the destination's origin with
        /// BitBlt SRCCOPY.
        /// </summary>
        private static void CopyGraphics(Graphics gxSrc, Graphics gxDest, int width, int height)
        {
            IntPtr hdcDestX = gxDest.GetHdc();
            IntPtr hdcSrcX = gxSrc.GetHdc();

            Win32GDI.BitBlt(hdcDestX, 0, 0, width, height, hdcSrcX, 0, 0, Win32GDI.CopyPixelOperation.SRCCOPY);

            gxSrc.ReleaseHdc(hdcSrcX);
            gxDest.ReleaseHdc(hdcDestX);
        }


        /// <summary>
        /// Fills a rectangle with a translucent colour. A 1×1 bitmap holds the colour, and
        /// AlphaBlend stretches that one pixel over width×height at the given constant alpha, e.g.
        /// 128 for about half coverage.
        /// </summary>
        public static void FillRectangleBlend(this Graphics destGfx,
                                                    int x,
                                                    int y,
                                                    int width,
                                                    int height,
                                                    Color color,
                                                    byte sourceConstantAlpha)
        {
            using (Bitmap bmp = new Bitmap(1, 1))
            {
                using (Graphics gfx = Graphics.FromImage(bmp))
                {
                    // The outline starting at (0, 0) covers pixel (0, 0), the bitmap's only pixel;
                    // the rest falls outside.
                    using (Pen pen = new Pen(color))
                        gfx.DrawRectangle(pen, 0, 0, 1, 1);
                }
                destGfx.AlphaBlend(x, y, width, height, bmp, 0, 0, 1, 1, sourceConstantAlpha);
            }
        }



        /// <summary>
        /// Clears the alpha of a shadow-wide strip down the right edge and along the bottom edge of
        /// a locked 32-bit bitmap. Does nothing when shadow is 0 or less.
        /// </summary>
        unsafe static void MaskShadows(GfxExtensCorners cornerData, Imaging.BitmapData dstBmpData)
        {

            if (cornerData.shadow <= 0)
                return;

            byte* dstPtr;
            int bound;
            // bound is the first shadow column. With width 100 and shadow 2, columns 98 and 99 are
            // cleared in every row; byte 3 of each 4-byte pixel is its alpha.
            bound = dstBmpData.Width - cornerData.shadow;
            for (int y = 0; y < dstBmpData.Height; ++y)
            {
                dstPtr = (byte*)dstBmpData.Scan0 + y * dstBmpData.Stride + bound * 4 + 3;
                for (int x = bound; x < dstBmpData.Width; ++x)
                {

                    *dstPtr = 0;

                    dstPtr += 4;
                }
            }
            // The bottom strip stops at bound, since the right strip already cleared those
            // columns. With height 40 and shadow 2 it covers rows 38 and 39, columns 0 to 97.
            int heightBound = dstBmpData.Height - cornerData.shadow;
            for (int y = heightBound; y < dstBmpData.Height; ++y)
            {
                dstPtr = (byte*)dstBmpData.Scan0 + y * dstBmpData.Stride + 3;
                for (int x = 0; x < bound; ++x)
                {
                    *dstPtr = 0;

                    dstPtr += 4;
                }
            }

        }
        /// <summary>
        /// Copies the alpha bytes of mask slice n into dst within the locked bitmap and leaves the
        /// colour bytes alone. For sides 3 and 4 with a height other than the mask's, every row
        /// reuses the mask's first row. For edges 1 and 6 with a width other than the mask's, every
        /// row repeats the first pixel of its own mask row. Otherwise the mask is copied pixel for
        /// pixel, so dst should not exceed the mask's size.
        /// </summary>
        unsafe static void MaskCorner(GfxExtensCorners cornerData, int n, Imaging.BitmapData dstBmpData, Rectangle dst)
        {
            BitmapData MaskBmpData;

            Win32GDI.RECT rcDest = new Win32GDI.RECT(0, 0, cornerData.rMaskSize[n].Width, cornerData.rMaskSize[n].Height);

            // The mask slice is locked read-only as 32bpp ARGB and is unlocked on each return
            // path.
            cornerData.roundCornMask[n].LockBits(ref rcDest, (uint)Win32GDI.BitmapLockFlags.ReadOnly, PixelFormatID.PixelFormat32bppARGB, out MaskBmpData);
            byte* maskPtr = (byte*)MaskBmpData.Scan0;
            if (n == 4 || n == 3)
            {
                if (dst.Height != cornerData.rMaskSize[n].Height)
                {
                    byte* dstPtr;
                    for (int y = 0; y < dst.Height; ++y)
                    {

                        dstPtr = (byte*)dstBmpData.Scan0 + ((dst.Y + y) * dstBmpData.Stride) + dst.X * 4 + 3;
                        // Restarting at the mask's first row on each line stretches a one-row
                        // slice down the full height.
                        maskPtr = (byte*)MaskBmpData.Scan0;
                        for (int x = 0; x < dst.Width; ++x)
                        {
                            *dstPtr = *maskPtr;
                            dstPtr += 4;
                            maskPtr += 4;
                        }
                    }
                    cornerData.roundCornMask[n].UnlockBits(ref MaskBmpData);
                    return;
                }
            }
            if (n == 6 || n == 1)
            {
                if (dst.Width != cornerData.rMaskSize[n].Width)
                {
                    byte* dstPtr;
                    for (int y = 0; y < dst.Height; ++y)
                    {
                        dstPtr = (byte*)dstBmpData.Scan0 + ((dst.Y + y) * dstBmpData.Stride) + dst.X * 4 + 3;
                        // maskPtr moves by row but never across it, so the row's first alpha fills
                        // the whole width.
                        maskPtr = (byte*)MaskBmpData.Scan0 + y * MaskBmpData.Stride;
                        for (int x = 0; x < dst.Width; ++x)
                        {
                            *dstPtr = *maskPtr;
                            dstPtr += 4;
                        }
                    }
                    cornerData.roundCornMask[n].UnlockBits(ref MaskBmpData);
                    return;
                }
            }

            // The mask is read as one packed run of 4-byte pixels without its Stride, while dst
            // rows step by the bitmap's Stride.
            byte* newDstPtr;
            for (int y = 0; y < dst.Height; ++y)
            {
                newDstPtr = (byte*)dstBmpData.Scan0 + ((dst.Y + y) * dstBmpData.Stride) + dst.X * 4 + 3;
                for (int x = 0; x < dst.Width; ++x)
                {
                    *newDstPtr = *maskPtr;
                    newDstPtr += 4;
                    maskPtr += 4;
                }
            }

            cornerData.roundCornMask[n].UnlockBits(ref MaskBmpData);

        }

        /// <summary>
        /// Splits dst into the eight RoundEnum slices, sized by sizes in the same order. Corners
        /// keep their own size, edges 1 and 6 span between their corners, and sides 3 and 4 span
        /// between the corners above and below. Example: dst (0, 0, 100, 40) with 4×4 corners and
        /// 1×1 middles gives slice 1 (4, 0, 92, 1), slice 4 (99, 4, 1, 32) and slice 7 (96, 36, 4,
        /// 4).
        /// </summary>
        private static Rectangle[] GetCornerRectangles(Size[] sizes, Rectangle dst)
        {

            Rectangle[] dstCornerRects = new Rectangle[8];

            dstCornerRects[0] = new Rectangle(dst.X, dst.Y, sizes[0].Width, sizes[0].Height);
            dstCornerRects[1] = new Rectangle(dst.X + sizes[0].Width, dst.Y, dst.Width - sizes[0].Width - sizes[2].Width, sizes[1].Height);
            dstCornerRects[2] = new Rectangle(dst.Right - sizes[2].Width, dst.Y, sizes[2].Width, sizes[2].Height);
            dstCornerRects[3] = new Rectangle(dst.X, dst.Y + sizes[0].Height, sizes[3].Width, dst.Height - sizes[0].Height - sizes[5].Height);
            dstCornerRects[4] = new Rectangle(dst.Right - sizes[4].Width, dst.Y + sizes[2].Height, sizes[4].Width, dst.Height - sizes[2].Height - sizes[7].Height);
            dstCornerRects[5] = new Rectangle(dst.X, dst.Bottom - sizes[5].Height, sizes[5].Width, sizes[5].Height);
            dstCornerRects[6] = new Rectangle(dst.X + sizes[5].Width, dst.Bottom - sizes[6].Height, dst.Width - sizes[5].Width - sizes[7].Width, sizes[6].Height);
            dstCornerRects[7] = new Rectangle(dst.Right - sizes[7].Width, dst.Bottom - sizes[7].Height, sizes[7].Width, sizes[7].Height);

            return dstCornerRects;
        }

        /// <summary>
        /// Builds one bitmap per slice. A block of onColor takes its alpha from the mask slice and
        /// is drawn over background, and then the white or black outline slice is drawn on top, so
        /// masked parts show the background. The caller owns the returned bitmaps.
        /// </summary>
        public static Bitmap[] CreateCornersOnColor(Color onColor, Color background, GfxExtensCorners cornerData, RoundedBitmapOutColor rbcolor)
        {
            int i;
            int count = cornerData.roundCornMask.Length;
            Bitmap[] bmpStore = new Bitmap[count];
            Imaging.BitmapData srcBmpData;
            for (i = 0; i < count; ++i)
            {
                Rectangle rc;
                // Side piece 4 is built screen-tall and the top and bottom edges 1 and 6
                // screen-wide, so any button up to maxScreen can be cut from them without
                // stretching.
                if (i == 4)
                {
                    rc = new Rectangle(0, 0, cornerData.rMaskSize[i].Width, BetterSMS.Program.maxScreen);
                }
                else if (i == 6 || i == 1)
                {
                    rc = new Rectangle(0, 0, BetterSMS.Program.maxScreen, cornerData.rMaskSize[i].Height);
                }
                else
                {
                    rc = new Rectangle(0, 0, cornerData.rMaskSize[i].Width, cornerData.rMaskSize[i].Height);
                }

                bmpStore[i] = new Bitmap(rc.Width, rc.Height);
                using (Bitmap bmp = new Bitmap(rc.Width, rc.Height))
                {
                    using (Graphics gfxB = Graphics.FromImage(bmp))
                    {
                        gfxB.Clear(onColor);
                        srcBmpData = bmp.LockBits(rc, Imaging.ImageLockMode.ReadWrite, Imaging.PixelFormat.Format32bppRgb);
                        // Every alpha is set to 255 first, so only pixels the mask writes change
                        // opacity.
                        BmpOperationAction.SetAlpha(srcBmpData.Scan0, bmp.Width * bmp.Height, 255);
                        MaskCorner(cornerData, i, srcBmpData, rc);
                        // The locked pixels are described to the imaging factory as 32bpp ARGB, so
                        // the alpha just written is used when drawing, although GDI+ locked them
                        // as 32bpp RGB.
                        BitmapData bmpx = new BitmapData();
                        bmpx.Stride = srcBmpData.Stride;
                        bmpx.Height = (uint)srcBmpData.Height;
                        bmpx.PixelFormat = PixelFormatID.PixelFormat32bppARGB;
                        bmpx.Scan0 = srcBmpData.Scan0;
                        bmpx.Width = (uint)srcBmpData.Width;
                        IBitmapImage srcBmp;
                        ImagingFactory.factory.CreateBitmapFromBuffer(ref bmpx, out srcBmp);
                        // The colour block goes over the background first and the outline slice
                        // over both, each filling rc.
                        using (Graphics gr = Graphics.FromImage(bmpStore[i]))
                        {
                            gr.Clear(background);
                            gr.TranspBitmapDraw((IImage)srcBmp, rc);
                            gr.TranspBitmapDraw(rbcolor == RoundedBitmapOutColor.white ? cornerData.roundCornOutlineW[i] : cornerData.roundCornOutlineB[i], rc);
                        }

                        bmp.UnlockBits(srcBmpData);
                        if (Marshal.IsComObject(srcBmp)) Marshal.FinalReleaseComObject(srcBmp);
                    }
                }
            }
            return bmpStore;
        }




        /// <summary>
        /// Draws a rounded rectangle from slices made by CreateCornersOnColor, after filling
        /// rectDst with fill when fill isn't null. Corners are drawn at their sizes, sides 3 and 4
        /// are tiled downward, and edges 1 and 6 are cropped. Each edge bitmap must therefore be at
        /// least as wide as the edge it fills; CreateCornersOnColor builds them maxScreen wide.
        /// </summary>
        public static void FastDrawRoundedRect(this Graphics gfx, Bitmap[] corners, Size[] sizes, Rectangle rectDst, SolidBrush fill, RoundSide rs)
        {


            int i;
            Rectangle[] dstCornerRects = GetCornerRectangles(sizes, rectDst);

            if (fill != null)
                gfx.FillRectangle(fill, rectDst);

            if (rs == RoundSide.both)
            {
                for (i = 0; i < corners.Length; ++i)
                {
                    if (i == 4 || i == 3)   // These bitmaps are long and have to be vertical tiled as opposed to stretched in order not to look distorted
                    {
                        gfx.DrawImageVTile(corners[i], dstCornerRects[i]);
                    }
                    else if (i == 6 || i == 1)
                    {
                        // Source and destination have the same size, so the edge is copied
                        // unscaled from the bitmap's left part.
                        gfx.DrawImage(corners[i], dstCornerRects[i], new Rectangle(0, 0, dstCornerRects[i].Width, dstCornerRects[i].Height), GraphicsUnit.Pixel);
                    }
                    else
                    {
                        gfx.DrawImage(corners[i], dstCornerRects[i], new Rectangle(0, 0, sizes[i].Width, sizes[i].Height), GraphicsUnit.Pixel);
                    }
                }
                return;
            }
            // Only the left corners and side are drawn, and the top and bottom edges run on to the
            // right border: a 100-wide rect with 4-pixel corners gets edges 96 wide starting at x
            // 4.
            if (rs == RoundSide.left)
            {
                dstCornerRects[1].Width = rectDst.Width - sizes[0].Width;
                dstCornerRects[6].Width = dstCornerRects[1].Width;
                i = 0;
                gfx.DrawImage(corners[i], dstCornerRects[i], new Rectangle(0, 0, sizes[i].Width, sizes[i].Height), GraphicsUnit.Pixel);
                i = 1;
                gfx.DrawImage(corners[i], dstCornerRects[i], new Rectangle(0, 0, dstCornerRects[i].Width, dstCornerRects[i].Height), GraphicsUnit.Pixel);
                i = 3;
                gfx.DrawImageVTile(corners[i], dstCornerRects[i]);
                i = 5;
                gfx.DrawImage(corners[i], dstCornerRects[i], new Rectangle(0, 0, sizes[i].Width, sizes[i].Height), GraphicsUnit.Pixel);
                i = 6;
                gfx.DrawImage(corners[i], dstCornerRects[i], new Rectangle(0, 0, dstCornerRects[i].Width, dstCornerRects[i].Height), GraphicsUnit.Pixel);
            }
            else if (rs == RoundSide.right)
            {
                // Mirror of the left case: edges start at rectDst.X and stop where the right
                // corners begin.
                dstCornerRects[1].X = rectDst.X;
                dstCornerRects[1].Width = rectDst.Width - sizes[2].Width;
                dstCornerRects[6].X = rectDst.X;
                dstCornerRects[6].Width = dstCornerRects[1].Width;
                i = 1;
                gfx.DrawImage(corners[i], dstCornerRects[i], new Rectangle(0, 0, dstCornerRects[i].Width, dstCornerRects[i].Height), GraphicsUnit.Pixel);
                i = 2;
                gfx.DrawImage(corners[i], dstCornerRects[i], new Rectangle(0, 0, sizes[i].Width, sizes[i].Height), GraphicsUnit.Pixel);
                i = 4;
                gfx.DrawImageVTile(corners[i], dstCornerRects[i]);
                i = 6;
                gfx.DrawImage(corners[i], dstCornerRects[i], new Rectangle(0, 0, dstCornerRects[i].Width, dstCornerRects[i].Height), GraphicsUnit.Pixel);
                i = 7;
                gfx.DrawImage(corners[i], dstCornerRects[i], new Rectangle(0, 0, sizes[i].Width, sizes[i].Height), GraphicsUnit.Pixel);
            }


        }

        // this is meant to be used for a side corner, so that the height can tile and stretch to whatever size it needs
        private static void DrawImageVTile(this Graphics gfx, Bitmap bmp, Rectangle rect)
        {
            // A rect no taller than the bitmap is copied from the bitmap's top part in one go. A
            // taller one is tiled from the top with the last tile cut short: a 10-pixel bitmap in
            // a 25-pixel rect gives tiles of 10, 10 and 5.
            if (rect.Height <= bmp.Height)
            {
                gfx.DrawImage(bmp, rect, new Rectangle(0, 0, rect.Width, rect.Height), GraphicsUnit.Pixel);
                return;
            }

            int height = bmp.Height;
            for (int y = rect.Y; y < rect.Bottom; y += bmp.Height)
            {
                if (y + height > rect.Bottom)
                {
                    height = rect.Bottom - y;
                }
                gfx.DrawImage(bmp, new Rectangle(rect.X, y, rect.Width, height), new Rectangle(0, 0, rect.Width, height), GraphicsUnit.Pixel);
            }
        }


        /// <summary>
        /// The eight slices in GetSrcCrnRectangles3 order.
        /// </summary>
        public enum RoundEnum
        {
            leftTop,
            middleHorisontal,
            rightTop,
            middleVertical,
            middleRightVertical,
            leftBottom,
            middleBottomHorisontal,
            rightBottom
        }


        public enum RoundSide
        {
            left,
            right,
            both
        }




        /// <summary>
        /// Rounds bmp by alpha, draws it at (locx, locy) and then draws the eight outline slices
        /// over it. bmp's own pixels change: every alpha is set to 255, the shadow strips are
        /// cleared and corners 0, 2, 5 and 7 take the mask's alpha. The edge slices are not masked.
        /// </summary>
        public static void DrawRoundedBitmap(this Graphics gfx, Bitmap bmp, GfxExtensCorners cornerData, int locx, int locy, RoundedBitmapOutColor color)            // Operation to create a rounded bitmap (by making corners transparent) or rounded "bordered" object
        {
            Imaging.BitmapData srcBmpData;
            IBitmapImage bmpa;


            srcBmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), Imaging.ImageLockMode.ReadWrite, Imaging.PixelFormat.Format32bppRgb);
            BmpOperationAction.SetAlpha(srcBmpData.Scan0, bmp.Height * bmp.Width, 255);
            int i;

            Rectangle[] dstCornerRects = GetCornerRectangles(cornerData.rMaskSize, new Rectangle(0, 0, bmp.Width, bmp.Height));
            MaskShadows(cornerData, srcBmpData);
            i = 0;
            MaskCorner(cornerData, i, srcBmpData, dstCornerRects[i]);
            i = 2;
            MaskCorner(cornerData, i, srcBmpData, dstCornerRects[i]);
            i = 5;
            MaskCorner(cornerData, i, srcBmpData, dstCornerRects[i]);
            i = 7;
            MaskCorner(cornerData, i, srcBmpData, dstCornerRects[i]);



            BmpOperation.ConvertToIBitmapImage(srcBmpData, out bmpa);
            gfx.TranspBitmapDraw((IImage)bmpa, new Rectangle(locx, locy, bmp.Width, bmp.Height));
            bmp.UnlockBits(srcBmpData);
            if (Marshal.IsComObject(bmpa)) Marshal.FinalReleaseComObject(bmpa);

            if (color == RoundedBitmapOutColor.white)
                for (i = 0; i < 8; ++i)
                {
                    // The slices were computed at the bitmap's origin, so each one is moved to
                    // (locx, locy) before its outline is drawn.
                    dstCornerRects[i].Offset(locx, locy);
                    gfx.TranspBitmapDraw(cornerData.roundCornOutlineW[i], dstCornerRects[i]);
                }
            else
                for (i = 0; i < 8; ++i)
                {
                    dstCornerRects[i].Offset(locx, locy);
                    gfx.TranspBitmapDraw(cornerData.roundCornOutlineB[i], dstCornerRects[i]);
                }

        }

        /// <summary>
        /// Makes a rounded imaging image from bmp and returns a clone of the result in iimage. The
        /// outlines go into bmp first; then every alpha is set to 255, the shadows are cleared and
        /// the four corners are masked. bmp is changed in place, and the caller owns iimage.
        /// </summary>
        public static void CreateRoundedIImage(Bitmap bmp, out IImage iimage, GfxExtensCorners cornerData, RoundedBitmapOutColor color)            // Operation to create a rounded bitmap (by making corners transparent) or rounded "bordered" object
        {
            Rectangle[] dstCornerRects = GetCornerRectangles(cornerData.rMaskSize, new Rectangle(0, 0, bmp.Width, bmp.Height));
            int i;
            // The outlines are drawn before the alpha pass, so corner masking also trims the
            // outline pixels.
            using (Graphics gfx = Graphics.FromImage(bmp))
            {

                if (color == RoundedBitmapOutColor.white)
                    for (i = 0; i < 8; ++i)
                    {
                        gfx.TranspBitmapDraw(cornerData.roundCornOutlineW[i], dstCornerRects[i]);
                    }
                else
                    for (i = 0; i < 8; ++i)
                    {
                        gfx.TranspBitmapDraw(cornerData.roundCornOutlineB[i], dstCornerRects[i]);
                    }
            }
            Imaging.BitmapData srcBmpData;
            IBitmapImage bmpa;


            IBasicBitmapOps ops;
            srcBmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), Imaging.ImageLockMode.ReadWrite, Imaging.PixelFormat.Format32bppRgb);
            BmpOperationAction.SetAlpha(srcBmpData.Scan0, bmp.Height * bmp.Width, 255);


            MaskShadows(cornerData, srcBmpData);
            i = 0;
            MaskCorner(cornerData, i, srcBmpData, dstCornerRects[i]);
            i = 2;
            MaskCorner(cornerData, i, srcBmpData, dstCornerRects[i]);
            i = 5;
            MaskCorner(cornerData, i, srcBmpData, dstCornerRects[i]);
            i = 7;
            MaskCorner(cornerData, i, srcBmpData, dstCornerRects[i]);



            BmpOperation.ConvertToIBitmapImage(srcBmpData, out bmpa);
            ops = (IBasicBitmapOps)bmpa;
            Win32GDI.RECT rcSrc = new Win32GDI.RECT(0, 0, bmp.Width, bmp.Height);
            // The clone is taken while the bits are still locked and before ops is released; bmpa
            // then refers to the clone.
            ops.Clone(ref rcSrc, out bmpa, true);
            if (Marshal.IsComObject(ops)) Marshal.FinalReleaseComObject(ops);
            iimage = (IImage)bmpa;
            bmp.UnlockBits(srcBmpData);
        }


        /// <summary>
        /// Gives the source slices of a corner image in RoundEnum order. Corners are corner pixels
        /// square, and those on the right or bottom grow by shadow; edge and side slices are one
        /// pixel across. At corner 4 and shadow 0: slice 0 is (0, 0, 4, 4), slice 2 (5, 0, 4, 4),
        /// slice 4 (8, 4, 1, 1) and slice 7 (5, 5, 4, 4). The centre pixel (4, 4) is in no slice.
        /// </summary>
        public static Rectangle[] GetSrcCrnRectangles(int corner, int shadow)
        {
            Rectangle[] srcCornerRects = new Rectangle[8];
            srcCornerRects[0] = new Rectangle(0, 0, corner, corner);
            srcCornerRects[1] = new Rectangle(corner, 0, 1, 1);
            srcCornerRects[2] = new Rectangle(corner + 1, 0, corner + shadow, corner);

            srcCornerRects[3] = new Rectangle(0, corner, 1, 1);
            srcCornerRects[4] = new Rectangle(corner + corner, corner, 1 + shadow, 1);

            srcCornerRects[5] = new Rectangle(0, corner + 1, corner, corner + shadow);
            srcCornerRects[6] = new Rectangle(corner, corner + corner, 1, 1 + shadow);
            srcCornerRects[7] = new Rectangle(corner + 1, corner + 1, corner + shadow, corner + shadow);
            return srcCornerRects;
        }

        /// <summary>
        /// Same layout with no shadow, but edges 1 and 6 are corner pixels tall and sides 3 and 4
        /// corner pixels wide, each one pixel in the other direction.
        /// </summary>
        public static Rectangle[] GetSrcCrnRectangles3(int corner)
        {
            Rectangle[] srcCornerRects = new Rectangle[8];
            srcCornerRects[0] = new Rectangle(0, 0, corner, corner);
            srcCornerRects[1] = new Rectangle(corner, 0, 1, corner);
            srcCornerRects[2] = new Rectangle(corner + 1, 0, corner, corner);

            srcCornerRects[3] = new Rectangle(0, corner, corner, 1);
            srcCornerRects[4] = new Rectangle(corner + 1, corner, corner, 1);

            srcCornerRects[5] = new Rectangle(0, corner + 1, corner, corner);
            srcCornerRects[6] = new Rectangle(corner, corner + 1, 1, corner);
            srcCornerRects[7] = new Rectangle(corner + 1, corner + 1, corner, corner);
            return srcCornerRects;
        }

        /// <summary>
        /// Loads the white outline, black outline and mask images from imageHiLowAssembly in that
        /// order and cuts each into one piece per rectangle in rects. roundMaskSize records each
        /// rectangle's size. Outline pieces are returned as IImage for drawing, and mask pieces as
        /// IBitmapImage so MaskCorner can lock them.
        /// </summary>
        public static void LoadCornerMaskFromResources(Rectangle[] rects, string maskName, string wName, string bName,
            out IBitmapImage[] roundCornMask, out IImage[] roundCornOutlineW, out IImage[] roundCornOutlineB, out Size[] roundMaskSize)
        {
            int count = rects.GetLength(0);
            IImage mImg;
            ImageInfo mii;

            BmpOperation.GetImage(wName, BetterSMS.Program.imageHiLowAssembly, out mImg, out mii);
            IBitmapImage imgx;
            ImagingFactory.factory.CreateBitmapFromImage(mImg, mii.Width, mii.Height, mii.pixelFormat,
                InterpolationHint.InterpolationHintDefault, out imgx);

            // ops keeps the whole decoded image, so writing each clone into imgx does not change
            // what later pieces are cut from.
            IBasicBitmapOps ops = (IBasicBitmapOps)imgx;
            roundCornOutlineW = new IImage[count];
            roundMaskSize = new Size[count];
            for (int i = 0; i < count; ++i)
            {
                Win32GDI.RECT rcSrc = new Win32GDI.RECT(rects[i]);
                ops.Clone(ref rcSrc, out imgx, true);
                roundCornOutlineW[i] = (IImage)imgx;
                roundMaskSize[i] = new Size(rects[i].Width, rects[i].Height);
            }

            BmpOperation.GetImage(bName, BetterSMS.Program.imageHiLowAssembly, out mImg, out mii);
            ImagingFactory.factory.CreateBitmapFromImage(mImg, mii.Width, mii.Height, mii.pixelFormat,
                InterpolationHint.InterpolationHintDefault, out imgx);

            ops = (IBasicBitmapOps)imgx;
            roundCornOutlineB = new IImage[count];
            for (int i = 0; i < count; ++i)
            {
                Win32GDI.RECT rcSrc = new Win32GDI.RECT(rects[i]);
                ops.Clone(ref rcSrc, out imgx, true);
                roundCornOutlineB[i] = (IImage)imgx;
            }


            // now get the mask
            BmpOperation.GetImage(maskName, BetterSMS.Program.imageHiLowAssembly, out mImg, out mii);
            ImagingFactory.factory.CreateBitmapFromImage(mImg, mii.Width, mii.Height, mii.pixelFormat,
                InterpolationHint.InterpolationHintDefault, out imgx);
            ops = (IBasicBitmapOps)imgx;
            roundCornMask = new IBitmapImage[count];
            for (int i = 0; i < count; ++i)
            {
                Win32GDI.RECT rcSrc = new Win32GDI.RECT(rects[i]);
                ops.Clone(ref rcSrc, out roundCornMask[i], true);
            }


        }



    }

}
