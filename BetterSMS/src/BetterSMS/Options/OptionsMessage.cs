/*
 * Options page that loads message settings from GlobalOptions into its check boxes in Init and
 * writes back only what changed in Done, so Init must run before Done. The sent-notification and
 * Unicode states are read through methods rather than option objects, so Init caches them in
 * fields and Done compares the boxes against those cached values.
 */
using System.Windows.Forms;

namespace BetterSMS.Options
{
    public partial class OptionsMessage : UserControl, IOptions
    {
        private bool isSetSentNotification;
        private bool isUseUnicode;
        public OptionsMessage()
        {
            InitializeComponent();            
        }

        public void Init()
        {
            checkBoxHomeScreenNotif.Checked = (bool)GlobalOptions.homeScreenMenu;
            checkBoxSlpash.Checked = (bool)GlobalOptions.homeScreenSplash;

            isSetSentNotification = GlobalOptions.IsSetSentNotification();
            checkBoxSentNotif.Checked = isSetSentNotification;
            

            isUseUnicode = GlobalOptions.IsUnicodeSetForSMS();
            checkBoxUseUnicode.Checked = isUseUnicode;

            checkBoxWarnDeleting.Checked = (bool)GlobalOptions.warnMessDeleting;
            checkBoxWarnFilter.Checked = (bool)GlobalOptions.warnOfFilterActive;
        }

        public void Done()
        {
            // If either home-screen flag differs, both are saved, then NotifMain is switched off
            // and set up again; when both are unchanged the notifications are left untouched.
            if (checkBoxSlpash.Checked != (bool)GlobalOptions.homeScreenSplash ||
                (bool)GlobalOptions.homeScreenMenu != checkBoxHomeScreenNotif.Checked
                )
            {
                GlobalOptions.homeScreenSplash.SaveIfDiff(checkBoxSlpash.Checked);
                GlobalOptions.homeScreenMenu.SaveIfDiff(checkBoxHomeScreenNotif.Checked);
                Notifications.NotifMain.SwitchOff();
                Notifications.NotifMain.Setup();
            }

            // Compared with the value cached in Init, so an unchanged box triggers neither switch
            // call.
            if (checkBoxSentNotif.Checked != isSetSentNotification)
            {
                if (checkBoxSentNotif.Checked)
                    GlobalOptions.SwitchOnSentNotification();
                else
                    GlobalOptions.SwitchOffSentNotification();
            }

            if (checkBoxUseUnicode.Checked != isUseUnicode)
            {
                if (checkBoxUseUnicode.Checked)
                    GlobalOptions.SetUnicodeForSMS();
                else
                    GlobalOptions.ResetUnicodeForSMS();

            }

            // These two rely on SaveIfDiff alone to skip unchanged values.
            GlobalOptions.warnMessDeleting.SaveIfDiff(checkBoxWarnDeleting.Checked);
            GlobalOptions.warnOfFilterActive.SaveIfDiff(checkBoxWarnFilter.Checked);
        }
    }
}
