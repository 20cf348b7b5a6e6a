/*
 * Shows one e-mail address and offers two actions: attach it to a contact chosen from the address
 * book, or start a new message to it. Both menu handlers read the address back from LabelEmail,
 * and both close the form when they finish.
 */
using System;
using System.Windows.Forms;

using InTheHand.WindowsMobile.PocketOutlook;

namespace BetterSMS.Links
{
    public partial class Email_SaveForm : Form
    {
        public Email_SaveForm(string email)
        {
            InitializeComponent();
            // This replaces the designer's placeholder text, so the label becomes the only copy of
            // the address that the save and e-mail paths use.
            this.LabelEmail.Text = email;
        }

        private void menuItemSave_Click(object sender, EventArgs e)
        {
            ChooseContact();
        }

        private void ChooseContact()
        {
            InTheHand.WindowsMobile.Forms.ChooseContactDialog chooseContact = new InTheHand.WindowsMobile.Forms.ChooseContactDialog();
            chooseContact.ChooseContactOnly = true;
            chooseContact.Owner = this;
            chooseContact.AllowNewContactSelection = true;

            // If the dialog returns anything but OK, no contact is touched, but the form still
            // closes at the end of the method.
            DialogResult dr = chooseContact.ShowDialog();
            if (dr == DialogResult.OK)
            {
                AddEmailToContact aetc = new AddEmailToContact(LabelEmail.Text, chooseContact.SelectedContact);
                aetc.Owner = this;
                aetc.ShowDialog();
                // ShowDialog does not dispose a form when it closes, so the dialog is disposed
                // here once it returns.
                aetc.Dispose();
            }

            this.Close();
        }

        private void menuItemEmail_Click(object sender, EventArgs e)
        {
            // The label text goes into a mailto: URI, and the desktop's handler (xdg-open) opens
            // the e-mail editor.
            System.Diagnostics.Process.Start("xdg-open", "mailto:" + LabelEmail.Text);
            this.Close();
        }
    }
}
