using System.Drawing;
using System.Windows.Forms;
using BetterSMS.ConversationScreen;

namespace BetterSMS
{
    /// <summary>
    /// The conversation list's scrollbar, counted in items. With sys set it is a window of its own
    /// at the list's right edge; otherwise it stays hidden and a thin thumb is drawn over the list
    /// image through the overlay calls. It only displays; nothing scrolls through it.
    /// </summary>
    public class VScrollBarExt : Control
    {
        /// <summary> Width of the drawn thumb when it is not the system scrollbar. </summary>
        public const int THUMB_VIS_WIDTH = 4;

        readonly bool sys;
        int smallChange, largeChange, minimum, maximum, position;
        OverlayObject background = new OverlayObject();

        public VScrollBarExt(bool sys)
        {
            this.sys = sys;
            Visible = sys;
        }

        public int SmallChange { get { return smallChange; } set { smallChange = value; } }
        public int LargeChange { get { return largeChange; } set { largeChange = value; Invalidate(); } }
        public int Minimum { get { return minimum; } set { minimum = value; Invalidate(); } }
        public int Maximum { get { return maximum; } set { maximum = value; Invalidate(); } }
        public int Value { get { return position; } set { position = value; Invalidate(); } }

        /// <summary>
        /// Only the system scrollbar shows as a window.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(value && sys);
        }

        public void OverlaySave(Bitmap source, Rectangle rect)
        {
            background.OverlaySave(source, rect);
        }

        public void OverlayRestore(Bitmap destination)
        {
            background.OverlayRestore(destination);
        }

        public void OverlayPaint(Graphics gfx)
        {
            DrawThumb(gfx, Bounds, SahColorScheme.itemInterDayText);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(new SolidBrush(SystemColors.ScrollBar), ClientRectangle);
            DrawThumb(e.Graphics, ClientRectangle, SystemColors.ControlDark);
            base.OnPaint(e);
        }

        /// <summary>
        /// The thumb spans the visible items: it starts at Value and is LargeChange items tall. No
        /// thumb is drawn while every item is in view. Example: 20 items, 5 visible from item 10,
        /// in a 200 pixel bar give a thumb 50 pixels tall at y 100.
        /// </summary>
        void DrawThumb(Graphics gfx, Rectangle bar, Color color)
        {
            int count = maximum - minimum + 1;
            if (count <= largeChange)
                return;
            int top = bar.Height * (position - minimum) / count;
            int height = bar.Height * largeChange / count;
            gfx.FillRectangle(new SolidBrush(color), bar.X, bar.Y + top, bar.Width, height < 2 ? 2 : height);
        }
    }
}
