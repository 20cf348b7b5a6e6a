/*
 * Holds a single static notification form that other code drives through static calls. Setup
 * disposes any existing form before creating a new one, and SwitchOff disposes it and nulls the
 * field. Clear, ShowForm and IsNotifSmFormForeground check for null first, so before Setup or
 * after SwitchOff they do nothing or return false.
 */
using System.Windows.Forms;
using InTheHand.WindowsMobile.Forms;
using Microsoft.Win32;
using BetterSMS.ConversationScreen;
using BetterSMS.MainScreen;
using BetterSMS;
using Win32;

namespace Notifications
{
    /// <summary>
    /// Handles messaging and calling notifications. They are of the taskbar notification kind
    /// </summary>
    class SplashNotif
    {
        public static void Setup()
        {
            SwitchOff();
            notifSmForm = new NotifSmForm();
        }

        public static void Clear()
        {
            if (notifSmForm != null)
                notifSmForm.Clear();
        }

        public static void SwitchOff()
        {
            if (notifSmForm != null)
            {
                notifSmForm.Dispose();
                // Nulling the field keeps later calls away from the disposed form.
                notifSmForm = null;
            }
        }

        public static void ShowForm(MessageOrCall moc, MyContact mc)
        {
            if (notifSmForm != null)
                notifSmForm.Show(moc, mc);
        }

        public static bool IsNotifSmFormForeground()
        {
            if (notifSmForm != null && Utils.IsFormForeground(notifSmForm))
                return true;
            return false;
        }

        private static NotifSmForm notifSmForm;
    }
}
