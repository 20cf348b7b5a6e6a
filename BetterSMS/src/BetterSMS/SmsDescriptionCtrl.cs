/*
 * Popup control that shows the details of a message or call as an info-colored box over its parent
 * form, and pages through the text when it is too tall. Init builds the SmsDescription, sizes the
 * box to fit the parent and places it beside a given point. OnPaint draws the current page, and
 * OnKeyDown either advances a page or asks the parent ConversationForm to hide the box. Init must
 * be called after the control has been given a Form as its parent.
 */
using System.Drawing;
using System.ComponentModel;
using InTheHand.WindowsMobile.PocketOutlook;
using System.Windows.Forms;

namespace BetterSMS
{
	public class SmsDescriptionCtrl: System.Windows.Forms.Control
	{
		private const int MARGIN = 4;
		private const int MARGIN2 = 8;
		private const int MARGIN_OUT = 4;

		private SmsDescription smsDescription;
		private bool manyWindows;
		private int fromLine;
		private int maxLinesInOneWin;

		/// <summary>
		/// Static, so every instance shares one font object.
		/// </summary>
		static private Font font = new Font(FontFamily.GenericSansSerif,9,FontStyle.Regular);
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Ctrl Overrides
	
		public SmsDescriptionCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.Font = font;
			this.Visible = false;
		}

		public void Init(MessageOrCall moc, Point pNear)
		{
			smsDescription = new SmsDescription(moc);
			
			Graphics g = this.CreateGraphics();
			int lineHeight = SmsDescription.MeasureLineHeight(g, this.Font);
			int height = lineHeight * smsDescription.LineCount;
			Size parentSize = ((Form)this.Parent).ClientSize;
			// The usable area is the parent's client size minus 30 pixels of width and minus the
			// outer margin at both top and bottom.
			parentSize.Width = parentSize.Width - 30;
			parentSize.Height = parentSize.Height - 2 * SmsDescriptionCtrl.MARGIN_OUT;
			fromLine = 0;
			Rectangle rect = new Rectangle();
			if (height + SmsDescriptionCtrl.MARGIN2 <= parentSize.Height)
			{
				manyWindows = false;
				rect.Height = height + SmsDescriptionCtrl.MARGIN2;
				maxLinesInOneWin = smsDescription.LineCount;
			}
			else
			{
				manyWindows = true;
				rect.Height = parentSize.Height;
				// Paging case: a client height of 200 leaves 192 usable pixels. With 14-pixel
				// lines and 20 lines, 280+8 is too tall, so the box is 192 pixels high and shows
				// (192-8)/14 = 13 lines per page.
				maxLinesInOneWin = (rect.Height - SmsDescriptionCtrl.MARGIN2) / lineHeight;
			}

			int width = smsDescription.CheckMaxWidth(g, this.Font);
			if (width + SmsDescriptionCtrl.MARGIN2 <= parentSize.Width)
			{
				rect.Width = width + SmsDescriptionCtrl.MARGIN2;
			}
			else
			{
				rect.Width = parentSize.Width;
				// Lines that are too wide are shortened to fit the box width minus its inner
				// margins.
				smsDescription.ShortenLines(g, this.Font, rect.Width - SmsDescriptionCtrl.MARGIN2);
			}
			rect.X = pNear.X;
			// The box is centered vertically on pNear, then moved down to respect the top margin
			// or moved up to keep the bottom margin inside the client area.
			rect.Y = pNear.Y - rect.Height / 2;
			if (rect.Y < SmsDescriptionCtrl.MARGIN_OUT)
			{
				rect.Y = SmsDescriptionCtrl.MARGIN_OUT;
			}
			else if (rect.Bottom > ((Form)this.Parent).ClientRectangle.Bottom - SmsDescriptionCtrl.MARGIN_OUT)
			{
				rect.Y = ((Form)this.Parent).ClientRectangle.Bottom - SmsDescriptionCtrl.MARGIN_OUT - rect.Height;
			}
			this.Bounds = rect;
			g.Dispose();
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// Shrinking by one pixel in each direction keeps the right and bottom border edges
			// inside the control.
			Rectangle r = new Rectangle(0,0, Bounds.Width - 1, Bounds.Height -1);
			pe.Graphics.FillRectangle(SystemBrushes.Info, r);
			pe.Graphics.DrawRectangle(SystemPens.InfoText, r);
			using (SolidBrush text = new SolidBrush(SystemColors.InfoText))
				smsDescription.Draw(pe.Graphics, text, new Point(SmsDescriptionCtrl.MARGIN, SmsDescriptionCtrl.MARGIN), this.Font, fromLine, maxLinesInOneWin);
			base.OnPaint (pe);
		}

		/// <summary>
		/// Desktop Windows Forms takes the arrow keys for moving between controls unless the
		/// control asks for them.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			return (keyData >= Keys.Left && keyData <= Keys.Down) || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Any key acts as next page, but a single-page box, Escape and Back close it at once.
			// In the example above, the first key moves fromLine to 13, and the second finds 13+13
			// >= 20 and closes the box.
			if (!manyWindows || e.KeyCode == Keys.Escape || e.KeyCode == Keys.Back)
			{
				((ConversationForm)this.Parent).HideSmsDescription();
			}
			else if (this.fromLine + this.maxLinesInOneWin >= this.smsDescription.LineCount)
			{
				((ConversationForm)this.Parent).HideSmsDescription();
			}
			else
			{
				this.fromLine += this.maxLinesInOneWin;
				this.Refresh();
			}
			e.Handled = true;
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
	}
}
