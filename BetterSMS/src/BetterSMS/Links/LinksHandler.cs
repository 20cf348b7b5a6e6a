using System.Diagnostics;
using System.Windows.Forms;

namespace BetterSMS.Links
{
    /// <summary>
    /// Opens what a link chosen in a message leads to. Each dialog is modal over the given form.
    /// </summary>
    public static class LinksHandler
    {
        /// <summary>
        /// Offers to save the address to a contact or to write an e-mail to it.
        /// </summary>
        public static void Email(Form owner, string email)
        {
            Email_SaveForm form = new Email_SaveForm(email);
            form.Owner = owner;
            form.ShowDialog();
            form.Dispose();
        }

        /// <summary>
        /// Lets the user check the number, then call it, text it or save it to a contact.
        /// </summary>
        public static void Phone(Form owner, string phone)
        {
            VerifyNumber form = new VerifyNumber(phone);
            form.Owner = owner;
            form.ShowDialog();
            form.Dispose();
        }

        /// <summary>
        /// Opens the address in the browser, after asking while warnURLNavigation is on. An address
        /// without a scheme, such as "www.example.com", is opened as http.
        /// </summary>
        public static void URL(Form owner, string url)
        {
            if (GlobalOptions.warnURLNavigation)
            {
                UrlConfirm form = new UrlConfirm(url);
                form.Owner = owner;
                DialogResult dr = form.ShowDialog();
                form.Dispose();
                if (dr != DialogResult.Yes)
                    return;
            }
            if (url.IndexOf("://") < 0)
                url = "http://" + url;
            Process.Start("xdg-open", url);
        }
    }
}
