/*
 * Shows the licence as a read-only, scrolling text with an acceptance line built from the version
 * and the platform. It reports the user's choice through DialogResult, which ends a modal
 * ShowDialog call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using InTheHand.WindowsCE.Forms;

namespace BetterSMS
{
    /// <summary>
    /// The licence agreement. Accept stamps the running version (LicenceMngm), so the licence is
    /// not shown again until the version changes, and returns Yes; Decline returns No.
    /// </summary>
    public class LicenseForm : Form
    {
        private MainMenu mainMenu1;
        private MenuItem menuItemAccept;
        private MenuItem menuItemDecline;
        private TextBox textBoxLicence;
        private Label labelAccept;

        public LicenseForm()
        {
            InitializeComponent();

            // The language text breaks lines with a bare \n. A multiline TextBox needs
            // Environment.NewLine to show them as line breaks.
            textBoxLicence.Text = Program.lang.licenceAgreemContent.Replace("\n", Environment.NewLine);
            // Placeholder 0 takes the version and placeholder 1 the platform.
            labelAccept.Text = String.Format(Program.lang.acceptLicence, Utils.AppVersion(3), SystemSettingsHelper.Platform);
            // The text is only read: entering it selects nothing.
            textBoxLicence.GotFocus += delegate { textBoxLicence.Select(0, 0); };
        }

        private void menuItemAccept_Click(object sender, EventArgs e)
        {
            // The version is stamped only on Accept. Decline stores nothing, so the licence
            // appears again next time.
            LicenceMngm.StampVersion();
            DialogResult = DialogResult.Yes;
        }

        private void menuItemDecline_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No;
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.menuItemAccept = new MenuItem();
            this.menuItemDecline = new MenuItem();
            this.textBoxLicence = new TextBox();
            this.labelAccept = new Label();
            this.SuspendLayout();
            // mainMenu1
            this.mainMenu1.MenuItems.Add(this.menuItemAccept);
            this.mainMenu1.MenuItems.Add(this.menuItemDecline);
            // menuItemAccept
            this.menuItemAccept.Text = Program.lang.accept;
            this.menuItemAccept.Click += new EventHandler(this.menuItemAccept_Click);
            // menuItemDecline
            this.menuItemDecline.Text = Program.lang.decline;
            this.menuItemDecline.Click += new EventHandler(this.menuItemDecline_Click);
            // textBoxLicence
            this.textBoxLicence.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxLicence.Font = new Font("Tahoma", 8F, FontStyle.Regular);
            this.textBoxLicence.Location = new Point(0, 0);
            this.textBoxLicence.Multiline = true;
            this.textBoxLicence.Name = "textBoxLicence";
            this.textBoxLicence.ReadOnly = true;
            this.textBoxLicence.ScrollBars = ScrollBars.Vertical;
            this.textBoxLicence.Size = new Size(240, 226);
            this.textBoxLicence.TabIndex = 0;
            // labelAccept
            this.labelAccept.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.labelAccept.Font = new Font("Tahoma", 8F, FontStyle.Bold);
            this.labelAccept.Location = new Point(0, 228);
            this.labelAccept.Name = "labelAccept";
            this.labelAccept.Size = new Size(240, 38);
            // LicenseForm
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(240, 266);
            this.Controls.Add(this.textBoxLicence);
            this.Controls.Add(this.labelAccept);
            this.Menu = this.mainMenu1;
            this.Name = "LicenseForm";
            this.Text = Program.lang.licenceAgreem;
            this.ResumeLayout(false);
        }
    }
}
