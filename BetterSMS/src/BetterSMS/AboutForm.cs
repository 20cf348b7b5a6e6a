/*
 * Shows a modal about box: the constructor builds the labels, then fills in the version and trial
 * text. The OK soft key, Enter or Escape each set DialogResult to OK, which ends a ShowDialog
 * call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BetterSMS
{
    /// <summary>
    /// The program's name, version and the evaluation days left (Trial); once none is left it says
    /// an upgrade is needed.
    /// </summary>
    public class AboutForm : Form
    {
        private MainMenu mainMenu1;
        private MenuItem menuItemOK;
        private Label labelTitle;
        private Label labelVersion;
        private Label labelTrial;

        public AboutForm()
        {
            // The labels must exist before the constructor writes their texts below.
            InitializeComponent();

            labelVersion.Text = "v" + Utils.AppVersion(3);
            // Zero or a negative count falls through to the upgrade text. For example, 1 gives
            // "Trial version: 1 day(s) left".
            int days = Trial.CheckDays();
            if (days > 0)
                labelTrial.Text = String.Format("Trial version: {0} day(s) left", days);
            else
                labelTrial.Text = Program.lang.upgradeNeed;
        }

        private void menuItemOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter, like the soft key, and Back close it.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape)
                DialogResult = DialogResult.OK;
            // The key is still passed on after the result is set.
            base.OnKeyDown(e);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.menuItemOK = new MenuItem();
            this.labelTitle = new Label();
            this.labelVersion = new Label();
            this.labelTrial = new Label();
            this.SuspendLayout();
            // mainMenu1
            this.mainMenu1.MenuItems.Add(this.menuItemOK);
            // menuItemOK
            this.menuItemOK.Text = "OK";
            this.menuItemOK.Click += new EventHandler(this.menuItemOK_Click);
            // labelTitle
            this.labelTitle.Font = new Font("Tahoma", 12F, FontStyle.Bold);
            this.labelTitle.Location = new Point(6, 20);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(228, 26);
            this.labelTitle.Text = Program.APP_TITLE;
            // labelVersion
            this.labelVersion.Font = new Font("Tahoma", 9F, FontStyle.Regular);
            this.labelVersion.Location = new Point(6, 50);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new Size(228, 20);
            // labelTrial
            this.labelTrial.Font = new Font("Tahoma", 9F, FontStyle.Regular);
            this.labelTrial.Location = new Point(6, 80);
            this.labelTrial.Name = "labelTrial";
            this.labelTrial.Size = new Size(228, 40);
            // AboutForm
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(240, 266);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelTrial);
            this.Menu = this.mainMenu1;
            this.Name = "AboutForm";
            this.Text = Program.lang.about;
            this.ResumeLayout(false);
        }
    }
}
