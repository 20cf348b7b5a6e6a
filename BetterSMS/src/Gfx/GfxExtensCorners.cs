/*
 * Groups the images, mask bitmaps, mask sizes and shadow value used to draw rounded corners with
 * white or black outlines.
 */
using System.Drawing;
using InTheHand.WindowsMobile.Forms;
using InTheHand.WindowsMobile.PocketOutlook;
using InTheHand.WindowsMobile.Telephony;

using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Microsoft.Win32;
using Gfx;

namespace Gfx
{
    public class GfxExtensCorners
    {
        public IImage[] roundCornOutlineW;
        public IImage[] roundCornOutlineB;
        public IBitmapImage[] roundCornMask;
        public Size[] rMaskSize;
        public int shadow;
    }
}
