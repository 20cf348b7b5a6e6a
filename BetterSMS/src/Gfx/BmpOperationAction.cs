/*
 * Per-pixel loops over 32-bit buffers laid out as blue, green, red and alpha bytes, each handling
 * count pixels from the given pointers. Callers must pass buffers holding at least count pixels,
 * because no bounds are checked. ApplyColorsBaseOnAlpha, MaskOnBackground, BlendOverlay and
 * BlendNormal mix colours through operBlendNormal, a linear mix weighted by a 0..1 alpha. Mask,
 * SetAlpha and Opacity change only the alpha byte, while ApplyColorsBaseOnAlpha sets it to opaque.
 */
using System;



namespace Gfx
{
    internal class  BmpOperationAction
    {
        public static unsafe void ApplyColorsBaseOnAlpha(Byte* bmpPtr, int count, System.Drawing.Color apply, System.Drawing.Color background)
        {
            double LA;
            for (int i = 0; i < count; i++)
            {
                // Each pixel's own alpha chooses between the two colours. For example, alpha 128
                // with apply.B 200 and background.B 0 gives a blue of 100 (200 x 0.502,
                // truncated), and the pixel is then made opaque.
                LA = *(bmpPtr + 3) / 255d;

                *bmpPtr = operBlendNormal(background.B, apply.B, LA);
                bmpPtr += 1;
                *bmpPtr = operBlendNormal(background.G, apply.G, LA);
                bmpPtr += 1;
                *bmpPtr = operBlendNormal(background.R, apply.R, LA);
                bmpPtr += 1;
                *bmpPtr = 255;
                bmpPtr += 1;
            }
        }

        /// <summary>pixsels equals alpha</summary>
        public static unsafe void Mask(Byte* bmpPtr, Byte* maskPtr, int count)
        {
            // Both pointers start at the alpha byte and move one pixel at a time, so only alpha is
            // copied from the mask.
            bmpPtr += 3;
            maskPtr += 3;
            for (int i = 0; i < count; i++)
            {
                *bmpPtr = *maskPtr;
                bmpPtr += 4;
                maskPtr += 4;
            }
        }

        public static unsafe void MaskOnBackground(Byte* bmpPtr, Byte* maskPtr, int count, System.Drawing.Color background)
        {
            double LA;
            for (int i = 0; i < count; i++)
            {
                // The weight is the mask's first (blue) byte, inverted: a mask value of 255 keeps
                // the pixel, and 0 replaces it with the background colour.
                LA = (255 - (*maskPtr)) / 255d;
                *bmpPtr = operBlendNormal(*bmpPtr, background.B, LA);
                bmpPtr += 1;
                *bmpPtr = operBlendNormal(*bmpPtr, background.G, LA);
                bmpPtr += 1;
                *bmpPtr = operBlendNormal(*bmpPtr, background.R, LA);
                // Skips the target's alpha byte, while the mask pointer moves a whole pixel.
                bmpPtr += 2;
                maskPtr += 4;
            }
        }


        // -- BLEND OVERLAY
        private static Byte operBlendOverlay(Byte B, Byte L)
        {
            // Base values from 128 up lighten screen-style and lower values multiply. For example,
            // B 200 and L 200 give 255 - 55 x 55 / 127 = 255 - 23 = 232 in integer math.
            if (B >= 128)
            {
                return (Byte)(255 - (255 - (int)B) * (255 - (int)L) / 127);
            }
            else
                return (Byte)(B * L / 127);
        }

        /// <summary>
        /// Increase Color over saved color.
        /// </summary>
        /// <param name="image1">changed</param>
        /// <param name="image2">not changed</param>
        public static unsafe void BlendOverlay(Byte* image1Ptr, Byte* image2Ptr, int count)
        {
            double LA;
            for (int i = 0; i < count; i++)
            {
                // image2's alpha sets how much of the overlay result replaces image1's channel.
                LA = *(image2Ptr + 3) / 255d;
                *image1Ptr = operBlendNormal(*image1Ptr, operBlendOverlay(*image1Ptr, *image2Ptr), LA);
                image1Ptr += 1;
                image2Ptr += 1;

                *image1Ptr = operBlendNormal(*image1Ptr, operBlendOverlay(*image1Ptr, *image2Ptr), LA);
                image1Ptr += 1;
                image2Ptr += 1;

                *image1Ptr = operBlendNormal(*image1Ptr, operBlendOverlay(*image1Ptr, *image2Ptr), LA);
                image1Ptr += 2;
                image2Ptr += 2;
            }
        }

        public static unsafe void SetAlpha(IntPtr adress, int count, Byte alpha)
        {
            Byte* bmpPtrA = (Byte*)adress + 3;
            for (int i = 0; i < count; i++)
            {
                *bmpPtrA = alpha;
                bmpPtrA += 4;
            }
        }



        // -- BLEND NORMAL
        private static Byte operBlendNormal(Byte B, Byte L, double LA)
        {
            double B1 = (double)B;
            double L1 = (double)L;

            // A linear mix truncated to a byte: B 100, L 200 and LA 0.25 give 200 x 0.25 + 100 x
            // 0.75 = 125.
            return (Byte)(L1 * LA + (1 - LA) * B1);
        }

        /// <summary>
        /// T2 transparency is the image transparency itself.
        /// </summary>
        /// <param name="image1">changed, on (Image) background that is not listed in this method.</param>
        /// <param name="image2">not changed, (Image) background is transparency.</param>
        public static unsafe void BlendNormal(Byte* image1Ptr, Byte* image2Ptr, int count)
        {
            double LA;
            for (int i = 0; i < count; i++)
            {
                // image2 is laid over image1 using image2's alpha: alpha 0 leaves image1 as it is,
                // and 255 copies image2's colour.
                LA = *(image2Ptr + 3) / 255d;
                *image1Ptr = operBlendNormal(*image1Ptr, *image2Ptr, LA);
                image1Ptr += 1;
                image2Ptr += 1;

                *image1Ptr = operBlendNormal(*image1Ptr, *image2Ptr, LA);
                image1Ptr += 1;
                image2Ptr += 1;

                *image1Ptr = operBlendNormal(*image1Ptr, *image2Ptr, LA);
                image1Ptr += 2;
                image2Ptr += 2;
            }
        }

        public static unsafe void Opacity(Byte* image1Ptr, int count, Byte alpha)
        {
            image1Ptr += 3;
            Byte image1A = 0;
            // Alpha is scaled rather than set, so repeated calls compound. For example, alpha 200
            // at opacity 128 becomes 100, and a second call makes it 50.
            double alphaD = alpha / 255d;
            for (int i = 0; i < count; i++)
            {
                image1A = *image1Ptr;
                if (image1A > 0)
                    *image1Ptr = (Byte)(image1A * alphaD);
                image1Ptr += 4;
            }
        }


        public static unsafe void Invers(Byte* image1Ptr, int count)
        {
            Byte image1A = 0;
            for (int i = 0; i < count; i++)
            {
                image1A = *image1Ptr;
                *image1Ptr = (Byte)(255 - image1A);
                image1Ptr += 1;

                *image1Ptr = (Byte)(255 - image1A);
                image1Ptr += 1;

                *image1Ptr = (Byte)(255 - image1A);
                image1Ptr += 2;
            }
        }
    }
}
