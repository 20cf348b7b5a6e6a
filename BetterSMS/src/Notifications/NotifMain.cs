/*
 * Coordinates home-screen notifications for new SMS, with all state held statically. Setup, guided
 * by the options, hooks splash popups to the new-SMS event and subscribes to the system unread-SMS
 * count that drives the home-screen menu indicator; SwitchOff undoes both and restores Outlook's
 * own notification. Outlook's notification is switched off by clearing a bit in its registry
 * Options value, remembering whether it was set. A timer keeps retrying removal of the currently
 * shown system notification.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using InTheHand.WindowsMobile.Status;
using Microsoft.Win32;
using System.Windows.Forms;
using BetterSMS;

namespace Notifications
{
  public class NotifMain
  {
    /// <summary>
    /// Bit in the Outlook notification Options value that enables it.
    /// </summary>
    const int OUTLOOK_NOTIF_FLAG = 0x08;
    const string OUTLOOK_NOTIF_KEY = @"HKEY_CURRENT_USER\ControlPanel\Notifications\{A877D65B-239C-47a7-9304-0D347F580408}";


    [DllImport("aygshell.dll", SetLastError = true)]
    static extern int SHNotificationRemove(ref Guid clsid, int dwID);

    static SystemState state = null;

    static int messagingSmsUnread = 0;

    static Guid clsidMessNotif = new Guid("A877D65B-239C-47a7-9304-0D347F580408");

    const int removeTimerTrialsMAX = 20;
    /// <summary>
    /// Counts removal attempts. Tick stops the timer once removal succeeds or this reaches
    /// removeTimerTrialsMAX, so there are at most 21 attempts, 5 s apart.
    /// </summary>
    static int removeTimerTrials = 0;

    static Timer removeTimer;
    static bool outlookNotif = true;      //true = outlook notification is ON

    static NotifMain()
    {
      removeTimer = new Timer();
      removeTimer.Enabled = false;
      removeTimer.Interval = 5000;
      removeTimer.Tick += new EventHandler(removeTimer_Tick);
    }

    public static void Setup()
    {
      if (GlobalOptions.homeScreenSplash)
      {
        SplashNotif.Setup();
        MyContactCollection.NewSMSRecieved += new MOCInsertedHandler(MyContactCollection_NewSMSRecieved);
      }
      if (GlobalOptions.homeScreenMenu)
      {
        HomeScreenMenuNotif.Setup();
        // Setup turns the option off when the Contacts entry can't be read.
        if (GlobalOptions.homeScreenMenu)
          SetSmsUnreadStateNotif();
      }

    }

    public static void SwitchOff()
    {
      HomeScreenMenuNotif.SwitchOff();
      ResetSmsUnreadStateNotif();
      SplashNotif.SwitchOff();
      RestoreOutlookNotif();
    }

    public static void Clear()
    {
      if (GlobalOptions.homeScreenMenu)
      {
        HomeScreenMenuNotif.Clear();
      }
      if (GlobalOptions.homeScreenSplash)
        SplashNotif.Clear();

    }


    /// <summary>
    /// Drops any earlier subscription first so the handler is never attached twice. The current
    /// unread count becomes the baseline that state_Changed compares against.
    /// </summary>
    static void SetSmsUnreadStateNotif()
    {
      if (state != null)
      {
        ResetSmsUnreadStateNotif();
      }

      state = new SystemState(SystemProperty.MessagingSmsUnread);
      messagingSmsUnread = (int)state.CurrentValue;
      state.Changed += new ChangeEventHandler(state_Changed);
    }

    static void ResetSmsUnreadStateNotif()
    {
      if (state != null)
      {
        state.Changed -= new ChangeEventHandler(state_Changed);
        state = null;
      }
    }


    /// <summary>
    /// A rising unread count means a new message arrived. The menu indicator is set only when the
    /// app is in the background or its own notification form is in front. A count that stays the
    /// same or falls clears it, and the baseline is updated either way.
    /// </summary>
    static void state_Changed(object sender, ChangeEventArgs args)
    {
      if ((int)args.NewValue > messagingSmsUnread)
      {
        if (!Utils.IsThisProsessForeground() || SplashNotif.IsNotifSmFormForeground())
        {
          HomeScreenMenuNotif.Set();
        }
      }
      else
        HomeScreenMenuNotif.Clear();

      messagingSmsUnread = (int)args.NewValue;
    }

    static void MyContactCollection_NewSMSRecieved(MessageOrCall moc, List<MyContact> mcList)
    {
      // Outlook's notification is cleared when this app is in front or already shows its own menu
      // indicator, to avoid a duplicate alert.
      if (Utils.IsThisProsessForeground() || GlobalOptions.homeScreenMenu) ClearOutlookNotif();
      if (!Utils.IsThisProsessForeground() || SplashNotif.IsNotifSmFormForeground())
      {
        if (GlobalOptions.homeScreenSplash)
          SplashNotif.ShowForm(moc, mcList[0]);
      }

    }

    static void removeTimer_Tick(object sender, EventArgs ea)
    {
      // SHNotificationRemove returns 0 when the notification was removed, which ends the retries.
      if ((SHNotificationRemove(ref clsidMessNotif, 22) == 0) || (removeTimerTrials == removeTimerTrialsMAX))
      {
        removeTimer.Enabled = false;
      }
      removeTimerTrials++;
    }


    /// <summary>
    /// Records whether the flag was on so RestoreOutlookNotif re-enables it only in that case. A
    /// missing value reads as 0 and is treated as off, and registry errors are ignored.
    /// </summary>
    public static void TurnOffOutlookNotif()
    {
      try
      {
        int options = (int)Registry.GetValue(OUTLOOK_NOTIF_KEY, "Options", 0);
        if ((options & OUTLOOK_NOTIF_FLAG) == 0)
          outlookNotif = false;       //Outlook notif is not On
        else
        {
          outlookNotif = true;
          Registry.SetValue(OUTLOOK_NOTIF_KEY, "Options", options & (~OUTLOOK_NOTIF_FLAG), RegistryValueKind.DWord);      //Turn Outlook notif OFF
        }
      }
      catch
      {
      }
    }

    public static void RestoreOutlookNotif()
    {
      if (outlookNotif)
      {
        try
        {
          // Only the flag bit is ORed back in; any other bits changed since then are kept.
          int options = (int)Registry.GetValue(OUTLOOK_NOTIF_KEY, "Options", 0);
          Registry.SetValue(OUTLOOK_NOTIF_KEY, "Options", options | OUTLOOK_NOTIF_FLAG);      //Turn Outlook notif ON
        }
        catch
        {
        }
      }
    }

    public static void ClearOutlookNotif()
    {
      // Restarting resets the attempt count, so each call gets the full retry budget.
      removeTimerTrials = 0;
      removeTimer.Enabled = true;
    }

  }

}
