/*
 * Shows a full-screen pop-up for an incoming SMS over a darkened copy of the screen as it looked
 * when the pop-up appeared. Show stores the message and contact, remembers the window that was in
 * front, and takes the screen copy before the form first becomes visible. OnPaint reloads the
 * message text and header each time, lays out header, name, optional contact picture and body for
 * portrait or landscape, then draws over the saved copy. Reply, Dismiss, Hide, a tap on the form,
 * or a one-second timer that starts when the form loses activation all end in Clear or
 * ReleasePtrs, which drop the stored references and the screen copy.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;
using InTheHand.WindowsMobile.Status;
using InTheHand.WindowsMobile.PocketOutlook;
using BetterSMS;
using MainScreen = BetterSMS.MainScreen;
using Gfx;

#endregion

namespace Notifications
{
    public class NotifSmForm : Form
    {
        #region components

        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuItemReply;
        private MenuItem menuItemHide;
        private MenuItem menuItemDismiss;

        #endregion

        #region FormCode

        private Bitmap bmp = null;
        /// <summary>
        /// Shared by all instances; it is loaded once in the static constructor and never disposed
        /// here.
        /// </summary>
        static Bitmap dottedline;
        private MessageOrCall moc = null;
        private MyContact mc = null;
        private IntPtr hwndBackWindow;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemReply = new System.Windows.Forms.MenuItem();
            this.menuItemDismiss = new System.Windows.Forms.MenuItem();
            this.menuItemHide = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemReply);
            this.mainMenu1.MenuItems.Add(this.menuItemDismiss);
            // 
            // menuItemReply
            // 
            this.menuItemReply.Text = Program.lang.reply;
            this.menuItemReply.Click += new System.EventHandler(menuItemReply_Click);
            // 
            // menuItemHide
            // 
            this.menuItemHide.Text = Program.lang.hide;
            this.menuItemHide.Click += new System.EventHandler(menuItemHide_Click);
            // 
            // menuItemDismiss
            // 
            this.menuItemDismiss.Text = Program.lang.dismiss;
            this.menuItemDismiss.Click += new System.EventHandler(menuItemDismiss_Click);
            // 
            // NotifSmForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 266);
            this.Menu = this.mainMenu1;
            this.Name = "NotifSmForm";
            this.Text = "SMS at Hand";
            this.ResumeLayout(false);

        }
        #endregion

        static NotifSmForm()
        {
            // The resource name is the image assembly's simple name followed by
            // ".backgrounds.dottedline.png".
            dottedline = new Bitmap(
                Program.imageCommonAssembly.GetManifestResourceStream(Program.imageCommonAssembly.GetName().Name + ".backgrounds.dottedline.png")
                );
        }

        public NotifSmForm()
        {
            InitializeComponent();
            // The timer starts disabled; OnDeactivate starts it, and its first tick clears the
            // form.
            hideTimer = new System.Windows.Forms.Timer();
            hideTimer.Tick += new System.EventHandler(hideTimer_Tick);
            hideTimer.Interval = 1000;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            string s_header = "";
            string s_name = "";
            string s_text = "";
            Image image = null;
            Size imageSize;

            Rectangle rectHeader = new Rectangle();
            Rectangle rectName = new Rectangle();
            Rectangle rectText = new Rectangle();
            Rectangle rectPicture = new Rectangle();

            int y;
            bool set_form_clip = false;

            MultiLineBase mlHeader = null;

            MultiLineBase mlText;

            //setup draw area
            Rectangle r = this.ClientRectangle;
            // Everything is laid out inside the client area shrunk by two DRAW_OFFSETs on each
            // side.
            int margin = MainScreen.MainContactListBox.DRAW_OFFSET * 2;
            r.Inflate(-margin, -margin);

            try
            {
                GetTexts(out s_header, out s_name, out s_text);
            }
            catch
            {
                // Any failure in GetTexts, such as a message that can no longer be opened or a
                // null contact, hides the form and releases its references. Layout and drawing
                // still go on with the empty strings.
                Clear();
            }
                
            Font headerFont = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold);

            // Landscape: the header is left-aligned at the top with the name below it. The picture
            // sits on the left, at most a third of the width wide and as tall as the space
            // remaining under the name, and the body wraps to its right.
            if (this.ClientRectangle.Width > this.ClientRectangle.Height)
            {
                set_form_clip = true;
                
                mlHeader = new MultiLineBase(e.Graphics, s_header, r.Width, 0, 0, new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular), int.MaxValue, false, false, false, StringAlignment.Near);
                
                rectHeader = new Rectangle(r.X, r.Y, r.Width, mlHeader.Height);
                
                rectName = new Rectangle(r.X, rectHeader.Y + mlHeader.Height + MainScreen.MainContactListBox.DRAW_OFFSET, r.Width, (int)e.Graphics.MeasureString("A", headerFont).Height);

                y = rectName.Bottom + MainScreen.MainContactListBox.DRAW_OFFSET;

                GetPicture(out image, new Size(r.Width / 3, (this.ClientSize.Height - y - MainScreen.MainContactListBox.DRAW_OFFSET)), out imageSize);

                if (image != null)
                {
                    rectPicture = new Rectangle(r.X, rectName.Bottom + MainScreen.MainContactListBox.DRAW_OFFSET, imageSize.Width, imageSize.Height);
                    rectText = new Rectangle(rectPicture.Right + margin, rectName.Bottom + MainScreen.MainContactListBox.DRAW_OFFSET, r.Width - rectPicture.Width - margin, 0);
                }
                else
                {
                    rectText = new Rectangle(r.X, rectName.Bottom + MainScreen.MainContactListBox.DRAW_OFFSET, r.Width, 0);
                }

                mlText = new MultiLineBase(e.Graphics, s_text, rectText.Width, 0, 0, new Font(FontFamily.GenericSansSerif, 9, FontStyle.Regular), int.MaxValue, true/*enclosedwords*/, false, true, StringAlignment.Near);
                rectText.Height = mlText.Height;
            }
            else
            {
                // Portrait: the header is centred at y = 0, and the picture is centred
                // horizontally, at most the full width and a third of the height. The name and
                // then the body follow below it.
                mlHeader = new MultiLineBase(e.Graphics, s_header, r.Width, 0, 0, new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular), int.MaxValue, false, false, false, StringAlignment.Center);
                rectHeader = new Rectangle(r.X, 0, r.Width, mlHeader.Height);

                GetPicture(out image, new Size(r.Width, this.ClientSize.Height / 3), out imageSize);

                if (image != null)
                {
                    rectPicture = new Rectangle((this.ClientSize.Width - imageSize.Width) / 2, rectHeader.Bottom + MainScreen.MainContactListBox.DRAW_OFFSET, imageSize.Width, imageSize.Height);
                    rectName = new Rectangle(r.X, rectPicture.Bottom + MainScreen.MainContactListBox.DRAW_OFFSET, r.Width, (int)e.Graphics.MeasureString("A", headerFont).Height);
                }
                else
                {
                    rectName = new Rectangle(r.X, rectHeader.Bottom + MainScreen.MainContactListBox.DRAW_OFFSET, r.Width, (int)e.Graphics.MeasureString("A", headerFont).Height);
                }

                mlText = new MultiLineBase(e.Graphics, s_text, r.Width, 0, 0, new Font(FontFamily.GenericSansSerif, 9, FontStyle.Regular), int.MaxValue, true/*enclosedwords*/, false, true, StringAlignment.Near);
                rectText = new Rectangle(r.X, rectName.Bottom + (MainScreen.MainContactListBox.DRAW_OFFSET * 2), r.Width, mlText.Height);
            }

            // When the body would run past the inner bottom edge, it is rebuilt with a line cap.
            // For example, 100 free pixels with a 15-pixel line height give 100 / 15 = 6 lines; if
            // no pixels or no whole line fit, the body keeps its full height.
            if (rectText.Bottom > r.Bottom)
            {
                //we can't be as big as mlText wants.

                //adjust mlText:
                int ablePix = r.Bottom - rectText.Top;
                if (ablePix > 0)
                {
                    int lines = ablePix / mlText.LineHeight;
                    if (lines > 0)
                    {
                        mlText = new MultiLineBase(e.Graphics, s_text, rectText.Width, 0, 0, new Font(FontFamily.GenericSansSerif, 9, FontStyle.Regular), lines, true/*enclosedwords*/, false, true, StringAlignment.Near);
                        rectText.Height = mlText.Height;
                    }
                }
            }

            if (image != null)
            {
                // Centres the content vertically by shifting every block down by half the unused
                // height. For example, a client height of 266 with content ending at 200 moves
                // everything down 33 pixels; content that already overflows gives a negative value
                // and is not moved.
                int movedown = (this.ClientSize.Height - Math.Max(rectPicture.Bottom, rectText.Bottom)) / 2;
                if (movedown > 0)
                {
                    rectHeader.Y += movedown;
                    rectName.Y += movedown;
                    rectText.Y += movedown;
                    rectPicture.Y += movedown;
                }
            }
            else
            {
                int movedown = (this.ClientSize.Height - rectText.Bottom) / 2;
                if (movedown > 0)
                {
                    rectHeader.Y += movedown;
                    rectName.Y += movedown;
                    rectText.Y += movedown;
                }
            }
    
            Rectangle allRects = Rectangle.Union(rectHeader, rectName);

            // The saved screen copy is only used when it is exactly as wide as the client area and
            // at least as tall. The source rectangle is the form's Bounds, so the part of the
            // screen that lay behind the form is what shows through.
            if (bmp != null && ClientRectangle.Width == bmp.Width && ClientRectangle.Height <= bmp.Height)
            {
                e.Graphics.DrawImage(bmp, this.ClientRectangle, this.Bounds, System.Drawing.GraphicsUnit.Pixel);
            }
            else
            {
                e.Graphics.FillRectangle(new SolidBrush(Color.Black), this.ClientRectangle);
            }

            if (image != null)
            {
                e.Graphics.DrawImage(image, rectPicture, new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
                e.Graphics.DrawRectangle(new Pen(Color.Gray), rectPicture);
            }

            SolidBrush whitebrush = new SolidBrush(Color.White);
            SolidBrush graybrush = new SolidBrush(Color.FromArgb(200, 200, 200));

            mlHeader.Draw(e.Graphics, graybrush, graybrush, new Point(rectHeader.X, rectHeader.Y), -1);
            
            if (set_form_clip)
            {
                // Landscape draws the name left-aligned with no dotted line; portrait centres it
                // and puts a one-pixel dotted line under it.
                e.Graphics.DrawString(s_name, headerFont, whitebrush, new RectangleF(rectName.X, rectName.Y, rectName.Width, rectName.Height), Program.drawFormatLeftClip);
            }
            else
            {
                e.Graphics.DrawString(s_name, headerFont, whitebrush, new RectangleF(rectName.X, rectName.Y, rectName.Width, rectName.Height), Program.drawFormatCenter);

                Rectangle rectDottedLine = new Rectangle(r.X, rectName.Bottom + MainScreen.MainContactListBox.DRAW_OFFSET, r.Width, 1);
                ImageAttributes ia = new ImageAttributes();
                // Black pixels of the dotted-line image are treated as transparent, so only its
                // dots are drawn over the background.
                ia.SetColorKey(Color.Black, Color.Black);
                e.Graphics.DrawImage(dottedline, rectDottedLine, 0, 0, r.Width, 1, GraphicsUnit.Pixel, ia);
            }

            mlText.Draw(e.Graphics, whitebrush, whitebrush, new Point(rectText.X, rectText.Y), -1);

            
            base.OnPaint(e);
        }

        /// <summary>
        /// Leaves picture null and resSize empty when there is no contact or contact item id;
        /// otherwise Utils.GetContactPicture fills both for the requested bounding size.
        /// </summary>
        void GetPicture(out Image picture, Size size, out Size resSize)
        {
            ItemId i = mc != null ? mc.contactItemId : null;
            resSize = new Size(0, 0);
            picture = null;
            if (i != null)
            {
                Utils.GetContactPicture(i, new Size(size.Width, size.Height), out picture, out resSize);
                // Beautify:
                if (picture != null)
                    resSize = new Size(resSize.Width, resSize.Height);
            }
        }

        /// <summary>
        /// Rethrows any failure to open the message as a plain Exception, and it also throws if mc
        /// is null; OnPaint catches both.
        /// </summary>
        private void GetTexts(out string header, out string name, out string text)
        {
            SmsMessage sm_;
            try
            {
                sm_ = new SmsMessage(moc.ItemID);
                text = sm_.Body;
            }
            catch
            {
                // nåt gick fel... typ gamla message...
                throw new Exception();
            }

            //Set header:
            SystemState ss = new SystemState(SystemProperty.PhoneWaitingMessages);
            // The header wording depends on the phone's count of waiting messages: more than 4,
            // then 2 to 4, then 1 or none. Each wording also includes the received time of the
            // shown message.
            if ((int)ss.CurrentValue > 4)
                header = string.Format(Program.lang.notification1b, ss.CurrentValue, sm_.Received);
            else if ((int)ss.CurrentValue > 1)
                header = string.Format(Program.lang.notification1a, ss.CurrentValue, sm_.Received);
            else
                header = string.Format(Program.lang.notification2, sm_.Received);

            name = mc.Name;
        }

        public void Show(MessageOrCall moc, MyContact mc)
        {
            this.moc = moc;
            this.mc = mc;

            // Taken before this form is brought forward, so Hide and Dismiss can hand focus back
            // to what was in front; a repeat Show over the pop-up in front keeps the earlier one.
            IntPtr front = Utils.GetForegroundWindow();
            if (front != Handle) hwndBackWindow = front;

            // The screen is only captured while the form is hidden, so the copy never contains the
            // pop-up itself. A capture error is swallowed and leaves bmp null, which makes OnPaint
            // fall back to plain black.
            if (!Visible)
            {
                if (bmp != null)
                {
                    bmp.Dispose();
                    bmp = null;
                }

                try
                {
                    bmp = BmpOperation.CreateBmpFromScreen();
                    if (bmp != null)
                        BmpOperation.FillRectangleBlend(bmp, 0, 0, bmp.Width, bmp.Height, Color.Black, 190);
                }
                catch
                {
                }

                base.Show();
            }
            else
            {
                //Not bad behaviour, first time the form exists and is erased then repaints...
                Invalidate();
            }

            // Sets the low bit of the handle, which Windows CE reads as a request to bring the
            // window's owned windows forward with it.
            Win32.Win32Window.SetForegroundWindow((IntPtr)((int)Handle | 1));
        }

        /// <summary>
        /// Left empty because OnPaint covers the whole client area itself, so erasing first would
        /// only add a flash.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        private void menuItemDismiss_Click(object sender, EventArgs e)
        {
            // Gives the foreground back to the remembered window before hiding; Dismiss also calls
            // NotifMain.Clear, which Hide does not.
            Win32.Win32Window.SetForegroundWindow(hwndBackWindow);
            Clear();
            NotifMain.Clear();
        }

        protected override void OnClick(EventArgs e)
        {
            // A tap anywhere on the form acts like the Reply menu item.
            menuItemReply_Click(this, EventArgs.Empty);
            base.OnClick(e);
        }

        private void menuItemHide_Click(object sender, EventArgs e)
        {
            Win32.Win32Window.SetForegroundWindow(hwndBackWindow);
            Clear();
        }

        private void menuItemReply_Click(object sender, EventArgs e)
        {
            // Starts a reply only when a contact is known. Focus is not handed back to the
            // remembered window here, unlike Dismiss and Hide.
            if (mc != null)
                Program.ReplyRqst(mc, null);
            Hide();
            ReleasePtrs();
            NotifMain.Clear();
        }

        System.Windows.Forms.Timer hideTimer;

        void hideTimer_Tick(object sender, EventArgs ea)
        {
            // Disabled first so the timer fires only once per deactivation.
            hideTimer.Enabled = false;

            Clear();
        }

        public void Clear()
        {
            Hide();
            ReleasePtrs();
        }

        /// <summary>
        /// After this, moc and mc are null, so a repaint fails in GetTexts and clears the form
        /// again; the next Show takes a fresh screen copy.
        /// </summary>
        void ReleasePtrs()
        {
            if (bmp != null)
            {
                bmp.Dispose();
                bmp = null;
            }
            moc = null;
            mc = null;
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // Disabling and then enabling restarts the countdown, so the form clears one second
            // after the most recent deactivation.
            hideTimer.Enabled = false;
            hideTimer.Enabled = true;
        }

        protected override void OnActivated(EventArgs e)
        {
            // Activation within that second cancels the pending clear.
            hideTimer.Enabled = false;
            base.OnActivated(e);
        }

        #endregion
    }
}
