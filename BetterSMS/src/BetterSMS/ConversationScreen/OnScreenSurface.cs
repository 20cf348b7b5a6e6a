using System.Collections.Generic;
using System.Drawing;

namespace BetterSMS.ConversationScreen
{
    /// <summary>
    /// A group of on-screen icons drawn over the conversation list together. Hidden icons are
    /// neither saved nor painted.
    /// </summary>
    public class OnScreenSurface : List<OnScreenObject>
    {
        /// <summary>
        /// Opacity given once to every icon's image.
        /// </summary>
        public byte InitialAlpha
        {
            set
            {
                foreach (OnScreenObject obj in this)
                    obj.InitialAlpha = value;
            }
        }

        /// <summary>
        /// Alpha every icon is drawn with; 0 hides them all.
        /// </summary>
        public byte CurrentAlpha
        {
            set
            {
                foreach (OnScreenObject obj in this)
                    obj.Alpha = value;
            }
        }

        public void OverlaySave(Bitmap source)
        {
            foreach (OnScreenObject obj in this)
                if (obj.Visible)
                    obj.OverlaySave(source);
        }

        public void OverlayPaint(Graphics gfx)
        {
            foreach (OnScreenObject obj in this)
                if (obj.Visible)
                    obj.OverlayPaint(gfx);
        }

        /// <summary>
        /// An icon that saved nothing restores nothing, so every icon is asked.
        /// </summary>
        public void OverlayRestore(Bitmap destination)
        {
            foreach (OnScreenObject obj in this)
                obj.OverlayRestore(destination);
        }
    }
}
