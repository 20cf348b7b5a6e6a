/*
 * Shows a maximized window that paints an application-name image, a version string and a progress
 * bar while callers report progress through ProgBar and LabelProgress. The image is loaded once
 * from an embedded resource. On each resize it is shrunk to fit the client area and centred. The
 * progress bar and version text are then placed at fixed points given in the image's original
 * pixels, scaled by the accumulated shrink factor and offset by the image's top-left corner. All
 * drawing happens in OnPaint.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BetterSMS
{
    public class ProgressDlg : Form
    {
        private System.ComponentModel.IContainer components;
        private ProgressBar progBar;
        private Label labelProgress;
        private Label labelVersion;

        Bitmap appNameBmp;
        Point appNamePt;
        /// <summary>
        /// Product of every shrink factor applied to appNameBmp so far; it maps the constant
        /// rectangle and point, given in the image's unscaled pixels, onto the shrunk image.
        /// </summary>
        double scale = 1;

        Point verPt;
        Point verPtConst = new Point(226, 61);

        Rectangle progBarRect;
        Rectangle progBarRectConst = new Rectangle(25, 116, 192, 12);

        public ProgressDlg()
        {
            InitializeComponent();

            Assembly commonAsm = Program.imageCommonAssembly;

            // If the resource is missing or unreadable, the exception is swallowed and appNameBmp
            // stays null, so OnResize and OnPaint skip the image and all placement work.
            try
            {
                appNameBmp = new Bitmap(commonAsm.GetManifestResourceStream(commonAsm.GetName().Name + ".SMSatHand240.png"));
            }
            catch { }

            //get Version
            labelVersion.Text = String.Format(labelVersion.Text, Utils.AppVersion(2));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public ProgressBar ProgBar
        {
            get { return progBar; }
        }

        public Label LabelProgress
        {
            get { return labelProgress; }
        }

        /// <summary>
        /// Shrinks bmp in place to fit s, first by width and then by height, disposing each
        /// replaced bitmap, and returns the total factor; it never enlarges. Example: a 480x200
        /// image in a 240x320 area gives scale1 0.5 (240x100), the height already fits, so it
        /// returns 0.5.
        /// </summary>
        private double Shorten(ref Bitmap bmp, Size s)
        {

            double scale1 = 1.0f;
            double scale2 = 1.0f;

            if (bmp.Width > s.Width)
            {
                scale1 = (double)s.Width / bmp.Width;
                try
                {
                    Bitmap nb = new Bitmap((int)(bmp.Width * scale1), (int)(bmp.Height * scale1));
                    using (Graphics tg = Graphics.FromImage(nb))
                    {
                        tg.DrawImage(bmp,
                            new Rectangle(0, 0, nb.Width, nb.Height),
                            new Rectangle(0, 0, bmp.Width, bmp.Height),
                            GraphicsUnit.Pixel);
                    }

                    bmp.Dispose();
                    bmp = nb;
                }
                catch { }
            }

            if (bmp.Height > s.Height)
            {
                scale2 = (double)s.Height / bmp.Height;
                try
                {
                    Bitmap nb = new Bitmap((int)(bmp.Width * scale2), (int)(bmp.Height * scale2));
                    using (Graphics tg = Graphics.FromImage(nb))
                    {
                        tg.DrawImage(bmp,
                            new Rectangle(0, 0, nb.Width, nb.Height),
                            new Rectangle(0, 0, bmp.Width, bmp.Height),
                            GraphicsUnit.Pixel);
                    }

                    bmp.Dispose();
                    bmp = nb;
                }
                catch { }
            }


            return (scale1 * scale2);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Color.White);

            if (appNameBmp != null)
            {
                e.Graphics.DrawImage(appNameBmp, appNamePt.X, appNamePt.Y);
            }
            // The version is drawn here because labelVersion itself is hidden; verPt comes from
            // OnResize.
            e.Graphics.DrawString(labelVersion.Text, labelVersion.Font, Brushes.Black, verPt.X, verPt.Y);
            base.OnPaint(e);
        }

        protected override void OnResize(EventArgs e)
        {
            if (appNameBmp != null)
            {
                // The bitmap is replaced by its shrunk copy, so later resizes can only shrink it
                // further and multiply scale again; its size is never restored.
                scale *= Shorten(ref appNameBmp, this.ClientSize);

                appNamePt.X = (this.ClientRectangle.Width - appNameBmp.Width) / 2;
                appNamePt.Y = this.ClientSize.Height - appNameBmp.Height;
                // Shifting right by one halves the leftover height, centring the image vertically.
                appNamePt.Y = appNamePt.Y >> 1;

                progBarRect = new Rectangle((int)(progBarRectConst.X * scale),
                                            (int)(progBarRectConst.Y * scale),
                                            (int)(progBarRectConst.Width * scale),
                                            (int)(progBarRectConst.Height * scale));

                Rectangle pbr = progBarRect;
                // The bar's rectangle is relative to the image, so it is moved by the image's
                // top-left corner to land in client coordinates.
                pbr.Offset(appNamePt.X, appNamePt.Y);
                progBar.Bounds = pbr;

                verPt = new Point((int)(verPtConst.X * scale), (int)(verPtConst.Y * scale));
                SizeF sz;
                using (Graphics graph = this.CreateGraphics())
                {
                    sz = graph.MeasureString(labelVersion.Text, labelVersion.Font);
                }
                // Subtracting the measured text size makes verPt the text's top-left, so the
                // text's bottom-right corner ends at the scaled anchor point.
                verPt.X += appNamePt.X - (int)sz.Width;
                verPt.Y += appNamePt.Y - (int)sz.Height;
            }

            base.OnResize(e);
        }

        /// <summary>
        /// Left empty because OnPaint clears the whole client area to white itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            //doNothing
        }

        private void InitializeComponent()
        {
            this.progBar = new System.Windows.Forms.ProgressBar();
            this.labelProgress = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progBar
            // 
            this.progBar.Anchor = AnchorStyles.None;
            this.progBar.Location = new System.Drawing.Point(9, 180);
            this.progBar.Name = "progBar";
            this.progBar.Size = new System.Drawing.Size(223, 26);
            // 
            // labelProgress
            // 
            this.labelProgress.Anchor = AnchorStyles.None;
            this.labelProgress.BackColor = System.Drawing.Color.Transparent;
            this.labelProgress.Font = new System.Drawing.Font("Segoe Condensed", 9F, System.Drawing.FontStyle.Regular);
            this.labelProgress.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelProgress.Location = new System.Drawing.Point(9, 158);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(221, 19);
            this.labelProgress.Visible = false;
            this.labelProgress.TextChanged += new System.EventHandler(this.labelProgress_TextChanged);
            // 
            // labelVersion
            // 
            this.labelVersion.Anchor = AnchorStyles.None;
            this.labelVersion.Font = new Font("Segoe Condensed", 8F, FontStyle.Bold);
            this.labelVersion.ForeColor = System.Drawing.Color.Black;
            this.labelVersion.Location = new System.Drawing.Point(140, 59);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(92, 17);
            this.labelVersion.Text = "v {0}";
            this.labelVersion.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.labelVersion.Visible = false;
            // 
            // ProgressDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelProgress);
            this.Controls.Add(this.progBar);
            this.Name = "ProgressDlg";
            this.Text = "Folders scan";
            this.WindowState = FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        private void labelProgress_TextChanged(object sender, EventArgs e)
        {
            //force Update
            this.Invalidate(labelProgress.Bounds);
            // Update paints the invalidated area at once instead of waiting for a later paint
            // message.
            this.Update();
        }


        /// <summary>
        /// Releases the image bitmap, which is not held in components.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (appNameBmp != null)
            {
                appNameBmp.Dispose();
            }
            base.OnClosing(e);
        }

        
    }
}
