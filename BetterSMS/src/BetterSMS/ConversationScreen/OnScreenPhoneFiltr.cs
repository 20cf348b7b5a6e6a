/*
 * Loads two overlay images from embedded resources, optionally inverting each, and paints one of
 * them with alpha chosen by GlobalOptions.includeTalks; setting InitialAlpha reapplies opacity to
 * both images before storing the value in the base.
 */
using System.Drawing;
using System.Reflection;
using Gfx;
using BetterSMS.MainScreen;

namespace BetterSMS.ConversationScreen
{
    class OnScreenPhoneFiltr : OnScreenObject
    {
        IImage[] iimageArr;

        public OnScreenPhoneFiltr(Assembly asm, bool invers)
        {
            iimageArr = new IImage[2];

            for (int i = 0; i < 2; i++)
            {
                // Loads FiltrPhone1.png and FiltrPhone2.png in turn; each call overwrites
                // imageInfo, so after the loop it describes the second image and is used for both.
                BmpOperation.GetImage(".on_screen.filtr.FiltrPhone" + (i + 1).ToString() + ".png",
                    asm, out iimageArr[i], out imageInfo);
                
                if (invers)
                {
                    BmpOperation.InversIimage(ref iimageArr[i], imageInfo);
                }
            }
        }

        public override void OverlayPaint(System.Drawing.Graphics gfx)
        {
            
            // Index 0 (the first image) is painted when includeTalks is set, otherwise index 1.
            OverlayPaintAlpha(gfx, iimageArr[GlobalOptions.includeTalks ? 0 : 1], imageInfo, this.Bounds);
        }
        
        public override byte InitialAlpha
        {
            set
            {
                for (int i = 0; i < 2; i++)
                {
                    if (iimageArr[i] != null)
                    {
                        // Both images get the opacity, so a later change of includeTalks keeps the
                        // same alpha.
                        BmpOperation.Opacity(ref iimageArr[i], imageInfo, value);
                    }
                }

                base.InitialAlpha = value;
            }
        }
    }
}
