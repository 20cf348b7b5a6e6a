/*
 * A boxed message window with a bold title strip above a wrapped body text, drawn in the system
 * info colours. Any key press or mouse press on it raises closeEventHandler. IsInputKey lets the
 * arrow keys reach OnKeyDown, so they raise the event too. The control itself neither hides nor
 * disposes on these events; listeners decide what closing means.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

namespace BetterSMS
{
	public class InfoWindowCtrl : System.Windows.Forms.Control
	{
        private static Font fontTitle = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
       
        const int MARGIN = 8;
		string body;
		string title;
        public event System.EventHandler closeEventHandler;
        private System.ComponentModel.IContainer components;

        public InfoWindowCtrl(string title, string body)
		{
		    InitializeComponent();
			this.body = body;
			this.title = title;
			this.Font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular);
		}

		protected override void OnPaint(PaintEventArgs pe)
		{            
		    // Width and height are cut by one so the right and bottom edges drawn by DrawRectangle
		    // stay inside the control.
		    Rectangle rect = new Rectangle( 0, 0, Bounds.Width - 1, Bounds.Height- 1 );		    
            
            pe.Graphics.FillRectangle( SystemBrushes.Info, rect );               
						
			pe.Graphics.DrawRectangle( SystemPens.InfoText, rect );

            SizeF size = pe.Graphics.MeasureString("A", fontTitle);

            // The title strip is twice MARGIN plus one line of the title font. If "A" measures 19
            // px high, the strip is 35 px tall, and the body box starts at y 43 with height
            // ClientRectangle.Height - 43.
            rect.Height = (MARGIN * 2) + (int)size.Height;

            pe.Graphics.DrawRectangle(SystemPens.InfoText, rect);

            pe.Graphics.DrawString(title, fontTitle, SystemBrushes.InfoText, MARGIN, MARGIN);
            pe.Graphics.DrawString(body, Font, SystemBrushes.InfoText, new RectangleF(MARGIN, rect.Height + MARGIN, this.ClientRectangle.Width - 2 * MARGIN, this.ClientRectangle.Height - rect.Height - MARGIN), Program.drawFormatLeftTop);			
		    base.OnPaint (pe);
		}


        /// <summary>
        /// Desktop Windows Forms takes the arrow keys for moving between controls unless the
        /// control asks for them.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            // Keys.Left through Keys.Down are consecutive values that cover the four arrow keys.
            return (keyData >= Keys.Left && keyData <= Keys.Down) || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (closeEventHandler != null)
            {
                closeEventHandler(this, EventArgs.Empty);
            }
            base.OnKeyDown(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (closeEventHandler != null)
            {
                closeEventHandler(this, EventArgs.Empty);
            }
            base.OnMouseDown(e);
        }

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
            this.components = new System.ComponentModel.Container();
        }
    }
}
