/*
 * Receives the window messages for on-screen notifications and routes each one to the matching
 * NotificationWithSoftKeys, looked up by id in a dictionary shared with the creator. Notify
 * messages carry an NMSHN header whose code selects a callback: balloon shown or dismissed, link
 * selected, or spinner navigation. Command messages encode both the notification id and the soft
 * key in WParam. Messages for ids not in the dictionary are ignored, and every message is still
 * passed to the base handler.
 */
using System;
using System.Collections.Generic;
using Microsoft.WindowsCE.Forms;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace Notifications
{
    class NotificationMessageWindow : MessageWindow
    {
        #region Enums

#pragma warning disable 1591

        /// <summary>
        /// These are the standard Win32 message numbers WM_NOTIFY and WM_COMMAND; any other message
        /// goes straight to the base class.
        /// </summary>
        private enum Message : uint
        {
            Notify = 0x4E,
            Command = 0x111
        }

#pragma warning restore 1591
#endregion Enums

#region Fields

        /// <summary>
        /// Stored by reference, not copied, so notifications the caller later adds to or removes
        /// from its dictionary are seen here.
        /// </summary>
        private Dictionary<int, NotificationWithSoftKeys> m_notifications;

#endregion Fields

#region Constructor

/// <summary>
/// Creates a message window for the active notifications.
/// </summary>
/// <param name="notifications">Dictionary containing the list of active notifications.</param>
        public NotificationMessageWindow(Dictionary<int, NotificationWithSoftKeys> notifications)
        {
            m_notifications = notifications;
        }

#endregion Constructor

#region Event Handling
        protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message m)
        {
            switch ((Message)m.Msg)
            {
                case Message.Notify:
                    // LParam points to an NMSHN header, and its idFrom is the notification id used
                    // as the dictionary key.
                    NMSHN notificationHeader = (NMSHN)Marshal.PtrToStructure(m.LParam, typeof(NMSHN));
                    //make sure we've got the notification
                    if (m_notifications.ContainsKey(notificationHeader.idFrom))
                    {
                        NotificationWithSoftKeys notification = m_notifications[notificationHeader.idFrom];
                        //determine what happended
                            switch (notificationHeader.code)
                            {
                                // Any code other than these five is ignored.
                                case SHNN.DISMISS:
                                    notification.OnBalloonChanged(
                                        new BalloonChangedEventArgs(false));
                                    break;
                                case SHNN.SHOW:
                                    notification.OnBalloonChanged(
                                        new BalloonChangedEventArgs(true));
                                    break;
                                case SHNN.LINKSEL:
                                    // For a link selection, union1 holds a pointer to the Unicode
                                    // string of the selected link, which is passed on as the
                                    // response text.
                                    string text = Marshal.PtrToStringUni((IntPtr)notificationHeader.union1);
                                    notification.OnResponseSubmitted(new ResponseSubmittedEventArgs(text));
                                    break;
                                case SHNN.NAVNEXT:
                                    notification.OnSpinnerClick(new SpinnerClickEventArgs(true));
                                    break;
                                case SHNN.NAVPREV:
                                    notification.OnSpinnerClick(new SpinnerClickEventArgs(false));
                                    break;
                            }
                    }
                    break;
                case Message.Command:
                    // Only the low 16 bits of WParam are used. The high byte of those is the
                    // notification id and the low byte is the soft key, e.g. 0x0301 gives id 3 and
                    // soft key 1. Only ids 0 to 255 can therefore be matched here.
                    uint commandId = (uint)m.WParam.ToInt64() & 0xFFFF;
                    int id = (int)(commandId >>8);
                    byte softKey = (byte)(commandId & 0xFF);
                    if (m_notifications.ContainsKey(id))
                    {
                        NotificationWithSoftKeys notification = m_notifications[id];
                        // Soft key 0 is the left key; any other value counts as the right key.
                        if (softKey == 0)
                        {
                            //leftsoftkey
                            notification.OnLeftSoftKeyClick(EventArgs.Empty);
                        }
                        else
                        {
                            notification.OnRightSoftKeyClick(EventArgs.Empty);
                        }
                    }
                    break;
            }
            // Called for both handled and unhandled messages, after any notification callback has
            // run.
            base.WndProc(ref m);
        }
#endregion Event Handling
    }
}
