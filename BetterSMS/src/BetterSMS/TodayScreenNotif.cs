/*
 * Replaces the phone's own SMS popup with the app's own Today-screen popup. When a new-SMS event
 * arrives, it tries to remove the system popup registered under clsidMessNotif, and if that first
 * call fails, it retries on a 100 ms timer. While the mode is on and the app is in the background,
 * it stores the message and contacts in static fields and a 500 ms one-shot timer builds an HTML
 * body from them and shows it. Turning the mode on clears a bit in the registry Options value for
 * that popup class and remembers whether it was set, so turning it off restores the bit only in
 * that case.
 */
using InTheHand.WindowsMobile.PocketOutlook;
using InTheHand.WindowsMobile.Status;
using InTheHand.WindowsMobile.Telephony;
using Microsoft.WindowsCE.Forms;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace BetterSMS
{
    class TodayScreenNotif
    {
        [DllImport("aygshell.dll", SetLastError = true)]
        private static extern int SHNotificationRemove(ref Guid clsid, int dwID);
        /// <summary>
        /// Cap on retry ticks: trials is checked before it is incremented, so the timer stops at
        /// the latest on the tick that sees 20, which is the 21st tick, about 2.1 s at 100 ms.
        /// </summary>
        const int removeTimerTrialsMAX = 20;
        /// <summary>
        /// Registry key of the same popup class as clsidMessNotif; OUTLOOK_NOTIF_FLAG is the bit in
        /// its Options DWORD that TurnOffOutlookNotif clears and RestoreOutlookNotif sets again.
        /// </summary>
        const string OUTLOOK_NOTIF_KEY = @"HKEY_CURRENT_USER\ControlPanel\Notifications\{A877D65B-239C-47a7-9304-0D347F580408}";
        const int OUTLOOK_NOTIF_FLAG = 8;

        static Guid clsidMessNotif = new Guid("A877D65B-239C-47a7-9304-0D347F580408");
        private static readonly string appPath;
        static System.Windows.Forms.Timer removeTimer;
        static System.Windows.Forms.Timer addNotifTimer;
        static int removeTimerTrials = 0;
        /// <summary>
        /// Pending message and contacts, handed from QueueNotification to AddNotification and
        /// cleared after display.
        /// </summary>
        static MessageOrCall mocToNotify = null;
        static List<MyContact> mcListToNotify = null;
        private static bool ourNotificationOn = false;
        /// <summary>
        /// Whether the flag bit was set before we cleared it; only RestoreOutlookNotif reads it.
        /// </summary>
        private static bool outlookNotif;
        /// <summary>
        /// One popup instance is reused for every message; its itemId is replaced each time it is
        /// filled.
        /// </summary>
        static Notifications.NotificationWithSoftKeys notification = null;

        /// <summary>
        /// Runs before first use: builds the popup once, picks the icon by DPI and creates both
        /// timers disabled, so nothing fires until a handler enables them.
        /// </summary>
        static TodayScreenNotif()
        {
            appPath = "file://" + Utils.GetAppPath();

            notification = new Notifications.NotificationWithSoftKeys();
            notification.Caption = Program.APP_TITLE;
            notification.InitialDuration = 30;
            notification.Silent = true;
            notification.LeftSoftKey = new Notifications.NotificationSoftKey(Notifications.SoftKeyType.Hide, "Hide");
            notification.RightSoftKey = new Notifications.NotificationSoftKey(Notifications.SoftKeyType.Dismiss, "Dismiss");
            Assembly a = Assembly.GetExecutingAssembly();
            if (Program.isHiDpi)
                notification.Icon = new Icon(a.GetManifestResourceStream(Program.DEFAULT_NAMESPACE + ".images_hdpi.notif2.ico"));
            else
                notification.Icon = new Icon(a.GetManifestResourceStream(Program.DEFAULT_NAMESPACE + ".images.notif2.ico"));

            notification.ResponseSubmitted += notification_ResponseSubmitted;


            removeTimer = new System.Windows.Forms.Timer();
            removeTimer.Enabled = false;
            removeTimer.Interval = 100;
            removeTimer.Tick += removeTimer_Tick;

            addNotifTimer = new System.Windows.Forms.Timer();
            addNotifTimer.Enabled = false;
            addNotifTimer.Interval = 500;
            addNotifTimer.Tick += AddNotification;
        }

        public static bool OurNotificationOn
        {
            get { return ourNotificationOn; }
            // Returns early when the value is unchanged, because a second "true" would re-read the
            // already cleared bit and overwrite outlookNotif with false, so the bit would never be
            // restored.
            set
            {
                if (value == ourNotificationOn) return;
                if (value)
                    TurnOffOutlookNotif();
                else
                    RestoreOutlookNotif();
                ourNotificationOn = value;
            }
        }

        /// <summary>
        /// Nothing in this class reacts to SMS until this subscription is made.
        /// </summary>
        public static void SetInterceptor()
        {
            MyContactCollection.NewSMSRecieved += MyContactCollection_NewSMSRecieved;
        }

        public static void DisposeInterceptor()
        {
            // Switching the mode off first puts the registry bit back if we cleared it.
            OurNotificationOn = false;
            MyContactCollection.NewSMSRecieved -= MyContactCollection_NewSMSRecieved;
        }

        
        static void MyContactCollection_NewSMSRecieved(MessageOrCall moc, List<MyContact> mcList)
        {
            // The system popup is removed whenever our mode is on or the app is in the foreground.
            if((OurNotificationOn) || Utils.IsThisProsessForeground())
            {
                if (!RemoveOutlookSMSNotification())
                {
                    // The immediate removal can fail, so the retry timer starts from zero.
                    removeTimerTrials = 0;
                    removeTimer.Enabled = true;
                }
            }

            // Any popup of ours still showing is hidden before a new one is queued.
            if(OurNotificationOn)
                RemoveOurNotification();

            // Our popup is shown only while the mode is on and the app is in the background;
            // showing it is deferred to the timer tick.
            if(OurNotificationOn && !Utils.IsThisProsessForeground())
            {
                Thread.Sleep(500);
                QueueNotification(moc, mcList);
            }
            
        }

        /// <summary>
        /// A second message arriving before the tick overwrites the pending one, so only the latest
        /// is shown.
        /// </summary>
        static void QueueNotification(MessageOrCall moc, List<MyContact> mcList)
        {
            mocToNotify = moc;
            mcListToNotify = mcList;
            addNotifTimer.Enabled = true;
        }

        /// <summary>
        /// Adds three image links whose hrefs "command1" to "command3" come back as e.Response in
        /// notification_ResponseSubmitted; hi-DPI screens get the "H" image files.
        /// </summary>
        private static void HTMLAddButtons(StringBuilder sb)
        {
            sb.Append("<td style=\"text-align: center; vertical-align: top; width: 34px;\">");
             sb.Append("<a href=\"command1\"><img style=\"width: 24px; height: 24px;\" src=\"");
             sb.Append(
                                Path.Combine(appPath, Program.isHiDpi ? "notif_1butH.png" : "notif_1but.png")
                            );
                            sb.Append("\" hspace=\"2\" vspace=\"2\"></a>");
                            sb.Append("<br>");
                            sb.Append("<a href=\"command2\"><img style=\"width: 24px; height: 24px;\" src=\"");
                            sb.Append(
                                Path.Combine(appPath, Program.isHiDpi ? "notif_2butH.png" : "notif_2but.png")
                            );
                            sb.Append("\" hspace=\"2\" vspace=\"2\"></a>");
                            sb.Append("<br>");
                            sb.Append("<a href=\"command3\"><img style=\"width: 24px; height: 24px;\" src=\"");
                            sb.Append(
                                Path.Combine(appPath, Program.isHiDpi ? "notif_3butH.png" : "notif_3but.png")
                            );
                            sb.Append("\" hspace=\"2\" vspace=\"2\"></a>");
                        sb.Append("</td>");
        }

        /// <summary>
        /// Adds the row with the unread count; AddNotification calls it only when more than one
        /// message is unread.
        /// </summary>
        private static void HTMLAddMessages(StringBuilder sb, int count)
        {
            sb.Append("<td  style=\"height: 100%;\">");
            sb.Append(count);
            sb.Append(" new text messages, last:</td>");
        }

        /// <summary>
        /// Escapes the five HTML-special characters so message text cannot break the markup, e.g.
        /// "A&lt;B &amp; C" becomes "A&amp;lt;B &amp;amp; C"; null is returned as null.
        /// </summary>
        private static string HtmlEncode(string text)
        {
            if (text == null) return null;
            StringBuilder encoded = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '&': encoded.Append("&amp;"); break;
                    case '<': encoded.Append("&lt;"); break;
                    case '>': encoded.Append("&gt;"); break;
                    case '"': encoded.Append("&quot;"); break;
                    case '\'': encoded.Append("&#39;"); break;
                    default: encoded.Append(c); break;
                }
            }
            return encoded.ToString();
        }

        /// <summary>
        /// Reads mcListToNotify[0], so the list must hold at least one contact and this must run
        /// before AddNotification clears the field.
        /// </summary>
        private static void HTMLAddContactName(StringBuilder sb)
        {
            sb.Append("<td style=\"wrap-option:emergency; height: 1%;\"><big><big style=\"font-weight: bold; color: menutext;\">");
            sb.Append(HtmlEncode(mcListToNotify[0].Name));
            sb.Append("</big></big></td>");
        }

        /// <summary>
        /// Tick handler of addNotifTimer; disabling it first makes it one-shot. It builds an outer
        /// table with the text column on the left and the button column on the right.
        /// </summary>
        static void AddNotification(Object sender, EventArgs ea)
        {
            addNotifTimer.Enabled = false;
            StringBuilder sb = new StringBuilder();
            sb.Append("<body>");
            sb.Append("<table style=\"text-align: left; vertical-align: top; width: 100%;\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
                sb.Append("<tbody><tr>");
                    sb.Append("<td style=\"vertical-align: top;\">");
                        sb.Append("<table style=\"text-align: left; width: 100%;\" border=\"0\" cellpadding=\"2\" cellspacing=\"0\">");
                        sb.Append("<tbody><tr>");

                        SystemState sysMsg = new SystemState(SystemProperty.SmsUnreadCount);

                        // With 3 unread, a "3 new text messages, last:" row comes first; with 1 or
                        // 0, that row is left out.
                        if ((int)sysMsg.CurrentValue > 1)
                        {
                            HTMLAddMessages(sb, (int)sysMsg.CurrentValue);
                            sb.Append("</tr><tr>");
                        }

                        HTMLAddContactName(sb);
                        sb.Append("</tr><tr>");

                        
                        // Cleared before the lookup so that, if the message is gone, the buttons
                        // cannot act on the id of an earlier message.
                        notification.itemId = null;
                        sb.Append("<td style=\"wrap-option:emergency; vertical-align: top;\">");
                        try{
                            SmsMessage smsMessage = new SmsMessage(mocToNotify.ItemID);
                            sb.Append(HtmlEncode(smsMessage.Body));
                            notification.itemId = smsMessage.ItemId;
                        }
                        catch { } // text can be deleted inbetween these commands
                        sb.Append("</td>");
                        sb.Append("</tr>");

                        sb.Append("</tbody></table>");
                    sb.Append("</td>");

             HTMLAddButtons(sb);
                sb.Append("</tr>");
            sb.Append("</tbody></table>");
            sb.Append("</body>");

            // Shows the popup, then drops the pending data so it is not reused.
            notification.Text = sb.ToString();
            notification.Visible = true;
            mocToNotify = null;
            mcListToNotify = null;
       }

        
        
        static void notification_ResponseSubmitted(object sender, ResponseSubmittedEventArgs e)
        {
            try
            {
                // The message is opened only by the buttons that act on it. If it was deleted,
                // or never read so the id is null, they do nothing; finally still hides the popup.
                ItemId id = (sender as Notifications.NotificationWithSoftKeys).itemId;
                // e.Response is the href of the clicked button link.
                switch (e.Response)
                {
                    case "command1":
                        // command1 starts this assembly's own executable again with no arguments.
                        string appname = Assembly.GetExecutingAssembly().GetName().CodeBase;
                        Process.Start(appname, "");
                        break;
                    case "command2":
                        // command2 deletes the message the popup shows.
                        new SmsMessage(id).Delete();
                        break;
                    case "command3":
                        Phone p = new Phone();
                        // command3 places a call to the address the message came from.
                        p.Talk(new SmsMessage(id).From.Address);
                        break;
                    default:
                        break;
                }
            }
            catch { }
            finally
            {
                // The popup is hidden after every response, whether or not the action threw.
                RemoveOurNotification();
            }
        }

        public static void RemoveOurNotification()
        {
            notification.Visible = false;
        }

        static void removeTimer_Tick(Object sender, EventArgs ea)
        {
            // Stops as soon as a removal succeeds or the trial cap is reached; the counter still
            // increments on the final tick.
            if (RemoveOutlookSMSNotification() || removeTimerTrials == removeTimerTrialsMAX)
                removeTimer.Enabled = false;
            removeTimerTrials++;
        }

        static bool RemoveOutlookSMSNotification()
        {
            // A return of 0 from SHNotificationRemove counts as success.
            return (SHNotificationRemove(ref clsidMessNotif, 22) == 0);
        }

        static void TurnOffOutlookNotif()
        {
            // A missing Options value defaults to 0, so the bit counts as off, outlookNotif
            // becomes false and nothing is written.
            int currentOptions = (int)Microsoft.Win32.Registry.GetValue(OUTLOOK_NOTIF_KEY, "Options", 0);
            if((currentOptions & OUTLOOK_NOTIF_FLAG) == 0)
            {
                outlookNotif = false;
                return;
            }
            outlookNotif = true;
            // Clears only the flag bit, e.g. Options 13 (1101) becomes 5 (0101); the other bits
            // stay as they were.
            Microsoft.Win32.Registry.SetValue(OUTLOOK_NOTIF_KEY, "Options", (currentOptions & ~OUTLOOK_NOTIF_FLAG), RegistryValueKind.DWord);
        }
        static void RestoreOutlookNotif()
        {
            // Sets the bit again only if TurnOffOutlookNotif found it set, ORing it into the
            // current value so later changes to other bits are kept.
            if(outlookNotif)
            {
                int currentOptions = (int)Microsoft.Win32.Registry.GetValue(OUTLOOK_NOTIF_KEY, "Options", 0);
                Microsoft.Win32.Registry.SetValue(OUTLOOK_NOTIF_KEY, "Options", (currentOptions | OUTLOOK_NOTIF_FLAG));
            }
        }


    }
}
