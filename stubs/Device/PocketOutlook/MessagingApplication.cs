// Stands in for the phone's Messaging application: its compose form and its message view.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Device;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    public static class MessagingApplication
    {
        public static void DisplayComposeForm(string account, string to, string subject)
        {
            DisplayComposeForm(account, to, subject, "");
        }

        /// <summary>
        /// Opens a compose form; Send sends the SMS to the numbers in To (separated by ;) through
        /// the store.
        /// </summary>
        public static void DisplayComposeForm(string account, string to, string subject, string body)
        {
            // The compose form is a window of this stub that sends the SMS itself and puts the
            // subject only into its title, whereas the library's method opens the phone's
            // Messaging application with the given recipients, subject and body filled in.
            StandInForm form = new StandInForm(subject == "" ? account : account + ": " + subject);
            TextBox bodyBox = form.Add(new TextBox(), DockStyle.Fill);
            bodyBox.Multiline = true;
            bodyBox.AcceptsReturn = true;
            bodyBox.Text = body;
            TextBox toBox = form.Add(new TextBox(), DockStyle.Top);
            toBox.Text = to;
            Button send = form.Add(new Button(), DockStyle.Bottom);
            send.Text = "Send";
            send.Click += delegate
            {
                List<string> recipients = new List<string>();
                foreach (string number in toBox.Text.Split(';'))
                    if (number.Trim() != "")
                    {
                        ContactData c = DeviceData.MatchContact(number, true);
                        recipients.Add(number.Trim());
                        recipients.Add(c == null ? "" : c.FileAs);
                    }
                bool unicode = false;
                foreach (char ch in bodyBox.Text)
                    unicode |= ch > 0x7F;
                if (MessageStore.SendSms(recipients.ToArray(), recipients.Count / 2, bodyBox.Text, unicode))
                    form.Close();
            };
            form.ActiveControl = to == "" ? toBox : bodyBox;
            form.Show();
        }

        /// <summary>
        /// Opens a view of the message.
        /// </summary>
        public static void DisplayMessage(Message message)
        {
            string text = "";
            if (message.From != null)
                text += "From: " + message.From.Name + " <" + message.From.Address + ">\r\n";
            foreach (Recipient r in message.To)
                text += "To: " + r.Name + " <" + r.Address + ">\r\n";
            text += message.Received + "\r\n\r\n" + message.Body;
            StandInForm.TextWindow("Message", text).Show();
        }
    }
}
