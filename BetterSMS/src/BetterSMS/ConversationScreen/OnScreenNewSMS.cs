using System.Drawing;
using System.Reflection;
using Gfx;

namespace BetterSMS.ConversationScreen
{
    /// <summary>
    /// The new-message badge: the count of unread messages in a round badge. It is drawn, not
    /// loaded; it takes the size of the filter icons stacked under it, so they line up.
    /// </summary>
    class OnScreenNewSMS : OnScreenObject
    {
        private int newSmsCount;
        private byte initialAlpha = 255;
        private bool invers;

        /// <summary>
        /// invers draws a dark badge, for a bright background.
        /// </summary>
        public OnScreenNewSMS(Assembly asm, bool invers)
        {
            IImage sizeOf;
            BmpOperation.GetImage(".on_screen.filtr.Filtr1.png", asm, out sizeOf, out imageInfo);
            this.invers = invers;
        }

        public int NewSmsCount
        {
            set { newSmsCount = value; }
        }

        public override byte InitialAlpha
        {
            set { initialAlpha = value; }
        }

        public override void OverlayPaint(Graphics gfx)
        {
            int a = initialAlpha * Alpha / 255;
            Color badge = invers ? Color.Black : Color.White;
            Color text = invers ? Color.White : Color.Black;
            Rectangle r = Bounds;
            gfx.FillEllipse(new SolidBrush(Color.FromArgb(a, badge)), r);
            using (Font font = new Font(FontFamily.GenericSansSerif, r.Height / 2f, FontStyle.Bold, GraphicsUnit.Pixel))
                gfx.DrawString(newSmsCount.ToString(), font, new SolidBrush(Color.FromArgb(a, text)), r, Program.drawFormatCenter);
        }
    }
}
