/*
 * A status bar control that starts hidden and out of the tab order. It paints its Text on the
 * system info colours, with a separator line along its top edge.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

namespace BetterSMS
{
	public class InfoBarCtrl : System.Windows.Forms.Control
	{
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		private void InitializeComponent()
		{
            this.SuspendLayout();

            this.TabStop = false;
            this.Visible = false;
            this.ResumeLayout(false);
		}

		public InfoBarCtrl()
		{			
			InitializeComponent();
		}
		
		protected override void OnPaint(PaintEventArgs pe)
		{
            pe.Graphics.FillRectangle(SystemBrushes.Info, ClientRectangle);
            pe.Graphics.DrawLine(SystemPens.InfoText, 0, 0, ClientRectangle.Width, 0);
            // The text starts one pixel down so it clears the top line, and a leading space gives
            // it a left gap.
            pe.Graphics.DrawString(" " + Text, Font, SystemBrushes.InfoText, new RectangleF( 0, 1, Size.Width, Size.Height), Program.drawFormatLeft);                                       
            base.OnPaint (pe);
        }

        /// <summary>
        /// OnPaint fills the whole client area itself, so the default background erase is skipped.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent){/* leave blank */}		
	}
}
