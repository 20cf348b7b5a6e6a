/*
 * Builds the main window, which lists contacts gathered from the SMS folders and lets the user
 * sort them, open conversations, call, and change options. The constructor records the screen DPI,
 * opens the Outlook session, initialises the message folders and contact collection, adds the sort
 * bar and list box, shows the form, loads the folders, and only then subscribes to system contact
 * notifications. Those notification handlers mostly just record pending changes; the next
 * OnActivated acts on them by warning the user and rescanning everything. Conversations open as
 * modal dialogs, one at a time, and one dialog can hand off to another contact's conversation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using InTheHand.WindowsMobile.Telephony;
using InTheHand.WindowsMobile.PocketOutlook;
using InTheHand.Windows;

namespace BetterSMS
{
  public partial class MainContactForm : BaseForm2
  {
    /// <summary>
    /// The same collection object is passed to the list box, so sorting or removing items here only
    /// shows after ResetView or Invalidate.
    /// </summary>
    public MyContactCollection myContacts;
    /// <summary>
    /// Non-null only while a conversation dialog is open; DoConversation uses it to refuse a
    /// second, nested conversation.
    /// </summary>
    private ConversationForm conversationDlg;
    private SortBarCtrl sortBarCtrl;
    private MainContactListBox listBox;
    /// <summary>
    /// Set by OnContactDeleted and cleared by OnActivated after it starts a rescan.
    /// </summary>
    private bool sysContactDeleted;
    /// <summary>
    /// Contacts whose system entry changed in a way that needs a rescan; OnActivated clears the
    /// list and rescans whenever it is not empty.
    /// </summary>
    private List<MyContact> conChangedNotHandled = new List<MyContact>();
    private InfoWindowCtrl infoWindowCtrl;

    
    public bool activated;
    /// <summary>
    /// False while ScanFoldersAndSort runs; OnActivated queues AddCallDetails only when this is
    /// true.
    /// </summary>
    private bool scanedFoldersAndSorted;

    /// <summary>
    /// Date of the last trial check, so the About dialog and the days check run at most once per
    /// calendar day, on activation.
    /// </summary>
    private DateTime dtTrialCheck;

    /// <summary>
    /// Matches the signature of myContacts.AddCallDetails so that method can be passed to
    /// BeginInvoke.
    /// </summary>
    private delegate bool AddCallDetails();

    public MainContactForm()
    {
      InitializeComponent();
      using (Graphics g = this.CreateGraphics())
      {
        // A horizontal DPI above 131 counts as high DPI, so 192 gives true and 96 gives false.
        Program.isHiDpi = g.DpiX > 131.0f;
        Program.Dpi = new Point((int)g.DpiX, (int)g.DpiY);
      }

      // The session must exist before SysMessFolders.Init reads its SMS account and before
      // SetContactChangeHandler subscribes to its contacts folder.
      Program.outlook = new OutlookSession();
      SysMessFolders.Init(Program.outlook.SmsAccount);
      myContacts = new MyContactCollection();

      if (GlobalOptions.firstTimeMain)
      {
        FirstTimeInfoWindowCtrl();
      }

      // One flag per sort button, true only for the button whose order matches the stored
      // contactsSortOrder.
      this.sortBarCtrl = new SortBarCtrl(new bool[]{GlobalOptions.contactsSortOrder == (int)GlobalOptions.ContactsSortOrder.ByAlpha, 
                                                   GlobalOptions.contactsSortOrder == (int)GlobalOptions.ContactsSortOrder.ByIncomingTime,
                                                   GlobalOptions.contactsSortOrder == (int)GlobalOptions.ContactsSortOrder.ByMostCount});
      this.Controls.Add(sortBarCtrl);
      this.sortBarCtrl.Visible = true;
      sortBarCtrl.SortBarEvent += new SortBarDelegate(sortBarCtrl_SortBarEvent);
      dtTrialCheck = DateTime.Today;

      AddListBox();
      // The form is shown before the scan so the progress dialog it owns appears while loading.
      this.Show();
      ScanFoldersAndSort();
      this.SetContactChangeHandler();
      listBox.Focus();
    }

    private void FirstTimeInfoWindowCtrl()
    {
      this.infoWindowCtrl = new InfoWindowCtrl("First Time Help", "Tap Contact to enter conversation.\nContact items are being added automatically when any SMS to or from Contact exists. First time if there is no contact on the list use \"To new Contact\" command.");
      // Insets the help window by 15 pixels on each side, so a 240x266 client area gives a 210x236
      // window.
      this.infoWindowCtrl.Bounds = new Rectangle(15, 15, this.ClientRectangle.Width - 30, this.ClientRectangle.Height - 30);
      this.infoWindowCtrl.Visible = true;
      this.Controls.Add(infoWindowCtrl);
      this.infoWindowCtrl.closeEventHandler += new EventHandler(OnFirstTimeInfoWindowCtrlClose);
    }

    public void AddListBox()
    {
      listBox = new MainContactListBox(myContacts);
      // The list stays disabled while the first-time help is shown; OnFirstTimeInfoWindowCtrlClose
      // enables it again.
      if (GlobalOptions.firstTimeMain)
        listBox.Enabled = false;
      this.Controls.Add(listBox);
      listBox.ItemActivated += new EventHandler(menuItemConversation_Click);
    }

    private void OnFirstTimeInfoWindowCtrlClose(object sender, EventArgs e)
    {
      // Only a visible help window is hidden and persisted as FirstTimeMain = 0; if the registry
      // key cannot be opened, only the in-memory flag is cleared. The list is enabled and focused
      // in every case.
      if (infoWindowCtrl != null)
        if (infoWindowCtrl.Visible)
        {
          infoWindowCtrl.Hide();
          GlobalOptions.firstTimeMain = false;
          Microsoft.Win32.RegistryKey r = GlobalOptions.HKCU_OpenToWriteToRegistry();
          if (r != null)
            try
            {
              r.SetValue("FirstTimeMain", 0, Microsoft.Win32.RegistryValueKind.DWord);
            }
            finally
            {
              r.Close();
            }
        }
      listBox.Enabled = true;
      listBox.Focus();
    }

    public void ScanFoldersAndSort()
    {
      ProgressDlg progressDlg = new ProgressDlg();
      progressDlg.Owner = this;
      progressDlg.Show();
      myContacts.NotifiactionOFF();
      myContacts.NotifiactionON();
      scanedFoldersAndSorted = false;
      try
      {
        // On any load failure the user is told and Application.Exit is called; the progress dialog
        // is closed afterwards either way.
        myContacts.LoadFromSystem(progressDlg.ProgBar, progressDlg.LabelProgress);
      }
      catch (OutOfMemoryException)
      {
        MessageBox.Show("Sorry, not enough memory to load all data. Application will quit.", Program.APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
        Application.Exit();
      }
      catch
      {
        MessageBox.Show("Sorry, but application is not able to load data from the system folders and will quit", Program.APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
        Application.Exit();
      }
      progressDlg.Close();
      scanedFoldersAndSorted = true;
    }

    private void DoConversation(MyContact myContact)
    {
      // Ignores the request while another conversation is already open.
      if (conversationDlg != null) 
        return;

      // Repeats while the dialog closes with Retry and names a contact to switch to, so the user
      // moves between conversations without returning to the list. Any other result ends the loop.
      // During each dialog, the main title carries the conversation's title as a prefix, such as
      // "<conversation title> - SMS at Hand", and is restored afterwards.
      do
      {
        Cursor wasCursor = Cursor.Current;
        Cursor.Current  = Cursors.WaitCursor;
        myContact.SetFilteredList();
        this.conversationDlg = new ConversationForm(this, myContact);
        string mcfTitleText = this.Text;
        this.Text = conversationDlg.Text + " - " + mcfTitleText;
        Cursor.Current = wasCursor;
        conversationDlg.ShowDialog();
        this.Text = mcfTitleText;
        if (conversationDlg.DialogResult == DialogResult.Retry)
          myContact = conversationDlg.myContactSwitchTo;
        else
          myContact = null;
        conversationDlg.Dispose();
        conversationDlg = null;
        // The filter set by SetFilteredList is cleared after every dialog, including before
        // switching to the next contact.
        MyContact.DeactivateFilter();
      }
      while(myContact != null);
      this.Invalidate();
    }


    private void menuItemConversation_Click(object sender, EventArgs e)
    {
      if (listBox.SelectedIndex > -1)
      {
        DoConversation(listBox.Items[listBox.SelectedIndex]);
      }
    }

    private void sortBarCtrl_SortBarEvent(object sender, SortBarEventArgs se)
    {
      // Maps the pressed button to a sort order; an unknown button returns with nothing changed.
      // The order is saved, the collection re-sorted and the view reset only when the order
      // actually changed.
      int wasSortOrder = GlobalOptions.contactsSortOrder;
      switch(se.bmpNum)
      {
        case SortBarCtrl.BmpNum.abc:
          GlobalOptions.contactsSortOrder = (int)GlobalOptions.ContactsSortOrder.ByAlpha;
          break;
        case SortBarCtrl.BmpNum.time:
          GlobalOptions.contactsSortOrder = (int)GlobalOptions.ContactsSortOrder.ByIncomingTime;
          break;
        case SortBarCtrl.BmpNum.count:
          GlobalOptions.contactsSortOrder = (int)GlobalOptions.ContactsSortOrder.ByMostCount;
          break;
        default:
          return;
      }

      if (wasSortOrder != GlobalOptions.contactsSortOrder)
      {
        Microsoft.Win32.RegistryKey r = GlobalOptions.HKCU_OpenToWriteToRegistry();
        if (r != null)
          try
          {
            r.SetValue("ContactsSortOrder", GlobalOptions.contactsSortOrder, Microsoft.Win32.RegistryValueKind.DWord);
          }
          finally
          {
            r.Close();
          }
        myContacts.SortMyContacts();
        listBox.ResetView();
      }
    }

    /// <summary>
    /// The sort-order dialog writes GlobalOptions itself, so the value is compared before and after
    /// to decide whether to re-sort.
    /// </summary>
    private void menuItemSortOrder_Click(object sender, EventArgs e)
    {
      ContactSortOrderForm cso = new ContactSortOrderForm();
      int wasSortOrder = GlobalOptions.contactsSortOrder;
      cso.ShowDialog();
      cso.Dispose();
      if (wasSortOrder != GlobalOptions.contactsSortOrder)
      {
        myContacts.SortMyContacts();
        listBox.ResetView();
      }
    }

    private void menuItemExit_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    private void OnClose(object sender, EventArgs e)
    {
      // Unsubscribes from the system contact events hooked in SetContactChangeHandler, pairing
      // that subscription.
      ContactChangeHandlerRelease();
      myContacts.NotifiactionOFF();
      listBox.ItemActivated -= new EventHandler(menuItemConversation_Click);
    }

    protected override void OnDeactivate(EventArgs e)
    {
      activated = false;
      // The G-sensor is switched off while the form is inactive and on again in OnActivated, only
      // when auto-rotation is enabled.
      if (GlobalOptions.autoRotation)
        GSensor.Off();
      base.OnDeactivate(e);
    }

    protected override void OnActivated(EventArgs e)
    {
      base.OnActivated(e);
      activated = true;
      if (GlobalOptions.autoRotation)
        GSensor.On();
      // On the first activation of a new day, shows About and exits if the trial check returns
      // zero or fewer days.
      if (DateTime.Today != dtTrialCheck)
      {
        dtTrialCheck = DateTime.Today;
        menuItemAbout_Click(this, EventArgs.Empty);
        if (Trial.CheckDays() <= 0)
          Application.Exit();
      }

      if (GlobalOptions.homeScreenMenu)
        TodayScreenNotif.RemoveOurNotification();
      if (scanedFoldersAndSorted)
        this.BeginInvoke(new AddCallDetails(myContacts.AddCallDetails));
      if (listBox != null)
        listBox.HideExtendedItem();
      // With no recorded contact changes or deletions, activation ends here; otherwise the flags
      // are reset and a full rescan follows the warning.
      if (conChangedNotHandled.Count == 0 && !sysContactDeleted)
        return;

      conChangedNotHandled.Clear();
      sysContactDeleted = false;
      MessageBox.Show("Some of the Contacts has changed. Application will rescan message folders.", Program.APP_TITLE,
        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
      ScanFoldersAndSort();
      listBox.ClientSize = listBox.ClientSize;
      listBox.Invalidate();

    }

    protected override void OnBackKeyPressUp(object sender, KeyPressEventArgsEx e)
    {
      // While the first-time help is visible, Back closes it and is marked handled instead of
      // passing through as a normal Back press.
      if (this.infoWindowCtrl != null)
      {
        if (this.infoWindowCtrl.Visible)
        {
          OnFirstTimeInfoWindowCtrlClose(this, EventArgs.Empty);
          e.Handled = true;
          e.repressVK_BACK = false;
          base.OnBackKeyPressUp(sender, e);
          return;
        }
      }
      base.OnBackKeyPressUp(sender, e);
    }

    /// <summary>
    /// The sort bar takes the top SortBarCtrl.HEIGHT pixels and the list box gets the rest; for a
    /// client height of 266, the list starts at y = HEIGHT and is 266 - HEIGHT tall.
    /// </summary>
    protected override void OnResize(EventArgs e)
    {
      Rectangle r = this.ClientRectangle;
      if (sortBarCtrl != null)
      {
        sortBarCtrl.Bounds = new Rectangle(0, 0, r.Width, SortBarCtrl.HEIGHT);
        r.Height -= SortBarCtrl.HEIGHT;
        r.Y += SortBarCtrl.HEIGHT;
      }

      if (infoWindowCtrl != null)
        if (infoWindowCtrl.Visible)
          infoWindowCtrl.Bounds = new Rectangle(15, 15, this.ClientRectangle.Width - 30, this.ClientRectangle.Height - 30);

      if (listBox != null)
      {
        listBox.Bounds = r;
      }

      base.OnResize(e);
    }

    protected override void OnSettingChange(IntPtr hWnd, uint msg, uint wparam, int lparam)
    {
      // Paints and colours are rebuilt and both controls repainted only when LoadBaseHue reports
      // true.
      if (GlobalOptions.LoadBaseHue())
      {
        MainContactListBox.InitPaints();
        if (listBox != null)
          listBox.Invalidate();
        SortBarCtrl.InitColors();
        if (sortBarCtrl != null)
          sortBarCtrl.Invalidate();
      }

      base.OnSettingChange(hWnd, msg, wparam, lparam);
    }

    private void menuItemRefresh_Click(object sender, System.EventArgs e)
    {
      this.ScanFoldersAndSort();
      listBox.ClientSize = listBox.ClientSize;
      listBox.Invalidate();
    }

    public void SetContactChangeHandler()
    {
      // Additions and changes share one handler; deletions only set a flag.
      Program.outlook.Contacts.Notification = PimFolderNotification.Local;
      Program.outlook.Contacts.Items.ItemAdded += new PimItemEventHandler(OnContactChanged);
      Program.outlook.Contacts.Items.ItemChanged += new PimItemEventHandler(OnContactChanged);
      Program.outlook.Contacts.Items.ItemDeleted += new PimItemEventHandler(OnContactDeleted);
    }

    private void ContactChangeHandlerRelease()
    {
      Program.outlook.Contacts.Items.ItemAdded -= new PimItemEventHandler(OnContactChanged);
      Program.outlook.Contacts.Items.ItemChanged -= new PimItemEventHandler(OnContactChanged);
      Program.outlook.Contacts.Items.ItemDeleted -= new PimItemEventHandler(OnContactDeleted);
    }

    /// <summary>
    /// For a contact already in the list, a different phone-property hash queues it for a rescan,
    /// while the same hash with a new FileAs only renames it in place. For a contact not yet
    /// listed, each phone property is normalised and looked up among unknown numbers, and the first
    /// match is queued.
    /// </summary>
    private void OnContactChanged(object sender, PimItemEventArgs e)
    {
      MyContact myContact = null;
      
      Contact contactItem;
      try { contactItem = new Contact(e.ItemId); }
      catch { return; } //contact hasn't been loaded - should never hapen

      myContact = myContacts.FindMyContact(contactItem);
      if (myContact != null)
      {
        if (!MyContact.HashEquals(MyContact.GetPhonePropsHash(contactItem), myContact.ContactPropsHash))
        {
          conChangedNotHandled.Add(myContact);
          return;
        }
        else if (contactItem.FileAs != myContact.Name)
        {
            myContact.Name = contactItem.FileAs;
        }
      }
      else
      {
        for (int i = 0; i < PhoneNumber.contactPropertyArr.Length; i++)
        {
          if (contactItem.Properties[PhoneNumber.contactPropertyArr[i]] != null)
          {
            myContact = myContacts.FindInUknown(PhoneNumber.Normalize((string)contactItem.Properties[PhoneNumber.contactPropertyArr[i]]));
            if (myContact != null)
            {
              conChangedNotHandled.Add(myContact);
              break;
            }
          }
        }
      }
    }

    private void OnContactDeleted(object sender, PimItemEventArgs e)
    {
      // No details of the deleted item are kept; the flag alone forces a full rescan on the next
      // activation.
      sysContactDeleted = true;
    }

    private void menuItemClearEmpty_Click(object sender, EventArgs e)
    {
      // Removes in place, advancing i only when nothing was removed, so the item that shifts into
      // slot i is still checked. With [A empty, B empty, C], A and B are both removed at i = 0,
      // then C is kept.
      int i = 0;
      string n = "";
      while (true)
      {
        if (i >= myContacts.Count)
          break;
        if (myContacts[i].folders.AreEmpty())
        {
          n += " " + myContacts[i].Name + "\n";
          myContacts.RemoveAt(i);
        }
        else
          i++;
      }
      if (n.Length > 0)
        MessageBox.Show("Following contacts were removed from view:\n" + n, "Clearing contacts", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
      else
        MessageBox.Show("No contacts were removed from view.", "Clearing contacts", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
      listBox.ClientSize = listBox.ClientSize;
      listBox.Invalidate();
    }

    private void menuItemNew_Click(object sender, EventArgs e)
    {
      // Opens the system compose form on the SMS account with empty recipient and body.
      MessagingApplication.DisplayComposeForm(Program.outlook.SmsAccount.Name, "", "");
    }

    private void menuItem2_Popup(object sender, EventArgs e)
    {
      // Opening the menu also dismisses the first-time help and enables the list.
      if (infoWindowCtrl != null)
        if (infoWindowCtrl.Visible)
          OnFirstTimeInfoWindowCtrlClose(this, EventArgs.Empty);
    }

    private void menuItemAbout_Click(object sender, EventArgs e)
    {
      AboutForm about = new AboutForm();
      
      about.Owner = this;
      
      about.ShowDialog();
      about.Dispose();
    }

    private void menuItemOptions_Click(object sender, EventArgs e)
    {
      OptionsForm options = new OptionsForm();
      options.Owner = this;

      if (options.ShowDialog() == DialogResult.OK)
      {
        listBox.ResetView();
      }
      options.Dispose();
    }
    
    private void menuItemLM_Click(object sender, EventArgs e)
    {
      // With no system contact item id, the default number is dialled if it is not empty;
      // otherwise the system contact card is shown.
      if ((this.listBox.SelectedIndex < 0) || (this.listBox.SelectedIndex >= this.listBox.Items.Count))
        return;
      ItemId itemId = listBox.Items[listBox.SelectedIndex].contactItemId;
      if (itemId == null)
      {
        string num = listBox.Items[listBox.SelectedIndex].DefaultPhoneNumber;
        if (num != "")
        {
          Phone p = new Phone();
          p.Talk(num);
        }
      }
      else
      {
        Contact contact = new Contact(itemId);
        contact.ShowDialog();
      }
    }


  }

}
