/*
 * Saves a rectangle of a bitmap before an overlay is drawn on it and puts the rectangle back
 * afterwards. OverlaySave copies the area into a private bitmap, and OverlayRestore draws it back
 * at the same place and then frees it. OverlayRelease frees it without restoring, so each save
 * serves one restore.
 */
namespace BetterSMS.ConversationScreen
{
    public class OverlayObject
    {
        /// <summary> Used only for save and restore </summary>
        protected System.Drawing.Rectangle ovRectangle;

        #region image save and restore

        private System.Drawing.Bitmap saveBmp;

        public void OverlaySave(System.Drawing.Bitmap source, System.Drawing.Rectangle ovRectangle)
        {
            this.ovRectangle = ovRectangle;

            // The saved bitmap is reused when the rectangle keeps its size and is recreated
            // otherwise. For example, a 50x30 area at (10,20) gives a 50x30 bitmap whose pixel
            // (0,0) holds source pixel (10,20).
            if (saveBmp != null)
            {
                // if rectangle size has changed. realease bitmap
                if (saveBmp.Width != ovRectangle.Width || saveBmp.Height != ovRectangle.Height)
                {
                    saveBmp.Dispose();
                    saveBmp = null;
                }
            }

            if (saveBmp == null)
                saveBmp = new System.Drawing.Bitmap(ovRectangle.Width, ovRectangle.Height);

            using (System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(saveBmp))
            {
                gfx.DrawImage(source, new System.Drawing.Rectangle(0, 0, ovRectangle.Width, ovRectangle.Height), ovRectangle, System.Drawing.GraphicsUnit.Pixel);
            }
        }

        public void OverlayRestore(System.Drawing.Bitmap destination)
        {
            // If there was no prior save, or the saved copy was already restored or released,
            // nothing is drawn.
            if (saveBmp != null)
            {
                using (System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(destination))
                {
                    gfx.DrawImage(saveBmp, ovRectangle, new System.Drawing.Rectangle(0, 0, ovRectangle.Width, ovRectangle.Height), System.Drawing.GraphicsUnit.Pixel);
                }
                OverlayRelease();
            }
        }
        public void OverlayRelease()
        {
            if (saveBmp != null)
            {
                saveBmp.Dispose();
                saveBmp = null;
            }
        }

        #endregion
    }
}
