/*
 * Displays a passed string in a read-only, multiline text box that fills the whole form, with an
 * empty main menu and the current language's text-copy string as the title.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using InTheHand.WindowsMobile.PocketOutlook;
using BetterSMS.MainScreen;
using Notifications;
using BetterSMS.Links;
using InTheHand.WindowsMobile.Telephony;
using Win32;

namespace BetterSMS.ConversationScreen
{
    public class SimpleEditForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private BetterSMS.TextBoxEx textBox;

        public SimpleEditForm(String text)
        {
            // Must run before the text is assigned, because it creates textBox; assigning first
            // would dereference null.
            InitializeComponent();
            textBox.Text = text;
        }

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.textBox = new BetterSMS.TextBoxEx();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox.Location = new System.Drawing.Point(0, 0);
            this.textBox.Multiline = true;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.Size = new System.Drawing.Size(240, 268);
            this.textBox.TabIndex = 0;
            // 
            // SimpleEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.textBox);
            this.Menu = this.mainMenu1;
            this.Name = "SimpleEditForm";
            this.Text = Program.lang.messTextCopy;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
