/*
 * Modal dialog that shows a URL and asks whether to open it, with Yes and No menu items and a
 * checkbox to stop future warnings. The constructor shows the URL and sets the checkbox to the
 * inverse of the warnURLNavigation option. Yes writes the inverted checkbox back and saves it, but
 * only when the user changed it; either menu item closes the dialog by setting DialogResult.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BetterSMS.Links
{
    public class UrlConfirm : Form
    {
        private IContainer components;
        private MainMenu mainMenu1;
        private Label label1;
        private Label labelURL;
        private CheckBox checkBoxWarninig;
        private MenuItem menuItemYes;
        private MenuItem menuItemNo;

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
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemYes = new System.Windows.Forms.MenuItem();
            this.menuItemNo = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.labelURL = new System.Windows.Forms.Label();
            this.checkBoxWarninig = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemYes);
            this.mainMenu1.MenuItems.Add(this.menuItemNo);
            // 
            // menuItemYes
            // 
            this.menuItemYes.Text = Program.lang.yes;
            this.menuItemYes.Click += new System.EventHandler(this.menuItemYes_Click);
            // 
            // menuItemNo
            // 
            this.menuItemNo.Text = Program.lang.no;
            this.menuItemNo.Click += new System.EventHandler(this.menuItemNo_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Font = new System.Drawing.Font("Segoe Condensed", 8F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(229, 20);
            this.label1.Text = Program.lang.continueURL;
            // 
            // labelURL
            // 
            this.labelURL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelURL.Font = new System.Drawing.Font("Segoe Condensed", 8F, System.Drawing.FontStyle.Bold);
            this.labelURL.Location = new System.Drawing.Point(8, 28);
            this.labelURL.Name = "labelURL";
            this.labelURL.Size = new System.Drawing.Size(229, 25);
            this.labelURL.Text = "url";
            // 
            // checkBoxWarninig
            // 
            this.checkBoxWarninig.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxWarninig.Font = new System.Drawing.Font("Segoe Condensed", 8F, System.Drawing.FontStyle.Regular);
            this.checkBoxWarninig.Location = new System.Drawing.Point(8, 83);
            this.checkBoxWarninig.Name = "checkBoxWarninig";
            this.checkBoxWarninig.Size = new System.Drawing.Size(232, 27);
            this.checkBoxWarninig.TabIndex = 2;
            this.checkBoxWarninig.Text = Program.lang.notShowInFuture;
            // 
            // UrlConfirm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 266);
            this.Controls.Add(this.checkBoxWarninig);
            this.Controls.Add(this.labelURL);
            this.Controls.Add(this.label1);
            Menu = this.mainMenu1;
            this.Name = "UrlConfirm";
            this.Text = "URL";
            this.ResumeLayout(false);
        }
        public UrlConfirm(string url)
        {
            InitializeComponent();
            labelURL.Text = url;
            checkBoxWarninig.Checked = (!GlobalOptions.warnURLNavigation);
        }

        private void menuItemYes_Click(object sender, EventArgs e)
        {
            // The option is stored as the inverse of the checkbox, so equality here means the user
            // toggled the box. Only then is the option rewritten and saved, which avoids a save on
            // every Yes.
            if (checkBoxWarninig.Checked == GlobalOptions.warnURLNavigation)
            {
                GlobalOptions.warnURLNavigation.Value = !checkBoxWarninig.Checked;
                GlobalOptions.warnURLNavigation.Save();
            }
            DialogResult = DialogResult.Yes;
        }

        private void menuItemNo_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No;
        }
    }
}
