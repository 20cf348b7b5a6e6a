/*
 * Draws images over the conversation screen with a per-object alpha, building on OverlayObject to
 * save the area they will cover. OnScreenObject holds one image with its ImageInfo and Bounds and
 * paints it through OverlayPaintAlpha. That method draws the image directly at full alpha and runs
 * it through an opacity step otherwise. OnScreenFiltr keeps three loaded images instead and picks
 * one by GlobalOptions.smsViewFilter on each paint.
 */
using System;

using System.Drawing;
using Gfx;
using System.Runtime.InteropServices;

namespace BetterSMS.ConversationScreen
{
    public class OnScreenObject : OverlayObject
    {
        protected Gfx.IImage iimage;
        protected Gfx.ImageInfo imageInfo;

        private byte alpha = 255;
        /// <summary> The alpha value of object (0-255 0 transparency, 255 no transparency) </summary>
        public byte Alpha { get { return alpha; } set { alpha = value; } }

        private Rectangle bounds;
        public virtual bool Visible
        {
            // An object whose Alpha is 0 reports itself hidden even when visible was set to true.
            get { return visible && alpha > 0; }
            set { visible = value; }
        }
        private bool visible;
        public Rectangle Bounds { get { return bounds; } set { bounds = value; } }
        public Gfx.ImageInfo ImageInfo { get { return imageInfo; } }

        public OnScreenObject() { }

        public OnScreenObject(IImage iimage, ImageInfo imageInfo, bool invers)
        {
            this.iimage = iimage;
            this.imageInfo = imageInfo;
            // Inversion is applied once here, so every later paint uses the already inverted
            // image.
            if (invers) Gfx.BmpOperation.InversIimage(ref this.iimage, imageInfo);
        }

        /// <summary>
        /// Saves the area under the current Bounds, so Bounds should be set before this call;
        /// OverlayRestore later puts that area back.
        /// </summary>
        public void OverlaySave(System.Drawing.Bitmap source)
        {
            OverlaySave(source, bounds);
        }

        /// <summary>
        /// Inital object alpha
        /// </summary>
        /// <remarks>
        /// Only works before any alpha blending. if it called after that will take no affect.
        /// </remarks>
        public virtual Byte InitialAlpha
        {
            set
            {
                if (iimage != null) Gfx.BmpOperation.Opacity(ref iimage, imageInfo, value);
            }
        }

        public virtual void OverlayPaint(System.Drawing.Graphics gfx)
        {
            if (iimage != null) OverlayPaintAlpha(gfx, iimage, imageInfo, bounds);
        }
        #region PAINT

        protected void OverlayPaintAlpha(Graphics gfx, IImage iimage, ImageInfo iinfo, Rectangle rect)
        {
            // At full alpha the image is drawn unchanged; any lower value first passes it through
            // Gfx.BmpOperation.Opacity with the current alpha.
            if (alpha == 255)
            {
                gfx.TranspBitmapDraw(iimage, rect);
            }
            else
            {
                Gfx.BmpOperation.Opacity(ref iimage, imageInfo, alpha);
                gfx.TranspBitmapDraw(iimage, rect);
                if (Marshal.IsComObject(iimage)) Marshal.FinalReleaseComObject(iimage);
            }
        }
        #endregion

    }

    /// <summary>sms view filter(s)</summary>
    class OnScreenFiltr : OnScreenObject
    {
        private Gfx.IImage[] iimageArr;
        public OnScreenFiltr(System.Reflection.Assembly asm, bool invers)
        {
            iimageArr = new Gfx.IImage[3];
            for (int i = 0; i < 3; i++)
            {
                // Loads the resources ending in .on_screen.filtr.Filtr1.png through Filtr3.png.
                // imageInfo is overwritten on each pass, so the info of the last image is used
                // with all three.
                Gfx.BmpOperation.GetImage(".on_screen.filtr.Filtr" + (i + 1).ToString() + ".png", asm, out iimageArr[i], out imageInfo);
                if (invers) Gfx.BmpOperation.InversIimage(ref iimageArr[i], imageInfo);
            }
        }

        public override void OverlayPaint(System.Drawing.Graphics gfx)
        {
            // GlobalOptions.smsViewFilter is cast to an index into the three images, so it must be
            // 0, 1 or 2 or the lookup throws.
            OverlayPaintAlpha(gfx, iimageArr[(int)GlobalOptions.smsViewFilter], imageInfo, Bounds);
        }

        public override Byte InitialAlpha
        {
            set
            {
                // Applies the opacity to each of the three filter images that is not null.
                for (int i = 0; i < 3; i++)
                {
                    if (iimageArr[i] != null) Gfx.BmpOperation.Opacity(ref iimageArr[i], imageInfo, value);
                }
                base.InitialAlpha = value;
            }
        }
    }
}
