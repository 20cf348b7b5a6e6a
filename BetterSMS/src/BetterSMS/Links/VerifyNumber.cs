/*
 * Shows a form prefilled with a number the user can edit. Each menu handler reads the text box
 * when clicked and passes that text to the phone dialler, the SMS compose form, or a contact
 * chooser followed by AddPhoneToContact. The SMS account comes from Program.outlook, and all
 * captions come from Program.lang.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using InTheHand.WindowsMobile.PocketOutlook;
using InTheHand.WindowsMobile.Telephony;

namespace BetterSMS.Links
{
    /// <summary>
    /// Lets the user check or edit a number before calling, texting or storing it. Every action
    /// closes the dialog.
    /// </summary>
    public class VerifyNumber : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxNumber;
        private MenuItem menuItemCall;
        private MenuItem menuItem2;
        private MenuItem menuItemSendSMS;
        private MenuItem menuItemToContacts;
        private MenuItem menuItemCancel;

        public VerifyNumber(string phone)
        {
            // InitializeComponent must run first, because textBoxNumber is created there and is
            // null until then.
            InitializeComponent();
            textBoxNumber.Text = phone;
        }

        private void menuItemSendSMS_Click(object sender, EventArgs e)
        {
            // The compose form gets the edited text box content, not the number passed to the
            // constructor.
            MessagingApplication.DisplayComposeForm(Program.outlook.SmsAccount.Name, textBoxNumber.Text, "");
            Close();
        }

        private void menuItemToContacts_Click(object sender, EventArgs e)
        {
            InTheHand.WindowsMobile.Forms.ChooseContactDialog dialog = new InTheHand.WindowsMobile.Forms.ChooseContactDialog();
            dialog.ChooseContactOnly = true;
            // Setting Owner ties the chooser to this form while it is shown modally.
            dialog.Owner = this;
            dialog.AllowNewContactSelection = true;
            DialogResult dr = dialog.ShowDialog();
            if (dr == DialogResult.OK)
            {
                // The number is read only after the chooser returns, so an edit made before
                // choosing this item is the one that gets stored.
                AddPhoneToContact apftc = new AddPhoneToContact(textBoxNumber.Text, dialog.SelectedContact);
                apftc.Owner = this;
                apftc.ShowDialog();
                // A form shown with ShowDialog is hidden rather than disposed when it closes, so
                // it is disposed here once it returns.
                apftc.Dispose();
            }
            dialog.Dispose();
            // The dialog closes whether or not a contact was chosen or the number was added.
            Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void menuItemCall_Click(object sender, EventArgs e)
        {
            // The number is dialled exactly as it stands in the text box.
            Phone phone = new InTheHand.WindowsMobile.Telephony.Phone();
            phone.Talk(textBoxNumber.Text);
            Close();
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

        /// <summary>
        /// Captions are read from Program.lang here, once, so the form shows the language in effect
        /// when it was constructed.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemCall = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItemSendSMS = new System.Windows.Forms.MenuItem();
            this.menuItemToContacts = new System.Windows.Forms.MenuItem();
            this.menuItemCancel = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxNumber = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemCall);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItemCall
            // 
            this.menuItemCall.Text = Program.lang.callExcl;
            this.menuItemCall.Click += new System.EventHandler(this.menuItemCall_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuItemSendSMS);
            this.menuItem2.MenuItems.Add(this.menuItemToContacts);
            this.menuItem2.MenuItems.Add(this.menuItemCancel);
            this.menuItem2.Text = Program.lang.menu;
            // 
            // menuItemSendSMS
            // 
            this.menuItemSendSMS.Text = Program.lang.sendTxtMess;
            this.menuItemSendSMS.Click += new System.EventHandler(this.menuItemSendSMS_Click);
            // 
            // menuItemToContacts
            // 
            this.menuItemToContacts.Text = Program.lang.saveToCont;
            this.menuItemToContacts.Click += new System.EventHandler(this.menuItemToContacts_Click);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = Program.lang.cancel;
            this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(8, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(223, 27);
            this.label1.Text = Program.lang.verNumberCorr + ":";
            // 
            // textBoxNumber
            // 
            this.textBoxNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxNumber.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.textBoxNumber.Location = new System.Drawing.Point(8, 38);
            this.textBoxNumber.Name = "textBoxNumber";
            this.textBoxNumber.Size = new System.Drawing.Size(223, 23);
            this.textBoxNumber.TabIndex = 1;
            // 
            // VerifyNumber
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 266);
            this.Controls.Add(this.textBoxNumber);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu1;
            this.Name = "VerifyNumber";
            this.Text = "SMS at Hand";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
