/*
 * Main window that loads the SMS and call history into a contact collection and shows it in a list
 * box. It opens at most one conversation form at a time, and it changes sort order from the menu
 * or the right key. It deletes conversations or empty contacts, and it dials or edits a contact
 * from the menu. Address book events from the Outlook session only record a pending action in
 * sysContactChangedReqAction, and CheckContactChanges applies it at once when the form is active
 * or at the next OnActivated. The constructor creates the session and the collection before
 * loading, and subscribes to contact events only after the scan.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;

using InTheHand.WindowsMobile.PocketOutlook;
using InTheHand.WindowsMobile.Telephony;
using InTheHand.WindowsMobile.Forms;

using BetterSMS.Links;
using BetterSMS.Options;
using Sensors;

namespace BetterSMS.MainScreen
{
	public class MainContactForm : BaseForm2 
	{
        /// <summary>
        /// The full collection loaded from the system; the list box reads it through
        /// myContactsFiltr, and every sort or removal here must be followed by listBox.ResetView.
        /// </summary>
        public MyContactCollection myContacts;
        private MyContactsCollectionFiltr myContactsFiltr;
        /// <summary>
        /// The one open conversation form, or null; DoConversationNM refuses to open another while
        /// this is set.
        /// </summary>
        private ConversationForm conversationDlg;
        private MainContactListBox listBox;
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.MainMenu mainMenu1;

        private System.Windows.Forms.MenuItem menuItemRM;

        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem12;
        private System.Windows.Forms.MenuItem menuItemSortOrder;
        private System.Windows.Forms.MenuItem menuItemSortOrderTime;
        private System.Windows.Forms.MenuItem menuItemSortOrderCount;
        private System.Windows.Forms.MenuItem menuItemSortOrderAbc;
        private System.Windows.Forms.MenuItem menuItemExit;
        private System.Windows.Forms.MenuItem menuItemClearEmpty;
        private System.Windows.Forms.MenuItem menuItemLM;
        private System.Windows.Forms.MenuItem menuItemNew;
        private System.Windows.Forms.MenuItem menuItemAbout;
        private System.Windows.Forms.MenuItem menuItemOptions;
        private System.Windows.Forms.MenuItem menuItemHelp;
        private System.Windows.Forms.MenuItem menuAddPhoneToContacts;
        private System.Windows.Forms.MenuItem menuEditContact;
        private System.Windows.Forms.MenuItem menuTools;
        private System.Windows.Forms.MenuItem menuItemDeleteConv;

        /// <summary>
        /// One pending action from the contact event handlers; each event overwrites it, and
        /// CheckContactChanges reads it and sets it back to none.
        /// </summary>
        private ContactChangedReqAction sysContactChangedReqAction = ContactChangedReqAction.none;

        /// <summary>
        /// When false, contact changes are left pending until the next OnActivated instead of being
        /// applied at once.
        /// </summary>
        public bool activated = false; // form in foreground
        /// <summary>
        /// False while ScanFoldersAndSort runs, so an activation during loading does not post
        /// AddCallDetails against a half-loaded collection.
        /// </summary>
        private bool scanedFoldersAndSorted = false;

        /// <summary>
        /// Holds the day of the last daily About/trial check; OnActivated repeats the check only
        /// when the date differs.
        /// </summary>
        private DateTime dtTrialCheck;

    	private InfoWindowCtrl infoWindowCtrl;

        public MainContactForm()
        {
            InitializeComponent();
            // The session must exist before SysMessFolders.Init and the collection, which use its
            // SMS account.
            Program.outlook = new OutlookSession();
            SysMessFolders.Init(Program.outlook.SmsAccount);
            myContacts = new MyContactCollection();

            myContactsFiltr = new MyContactsCollectionFiltr(myContacts);

			if (GlobalOptions.firstTimeMain)
				FirstTimeInfoWindowCtrl();
			
            // Set to today so the first activation after start does not run the daily check.
            dtTrialCheck = DateTime.Today; // check only every day

			AddListBox();

			if (GlobalOptions.firstTimeMain)
			{
				listBox.Enabled = false; // to avoid user confusion
			}

			// Shown before scanning so the progress dialog, owned by this form, has a visible
			// owner.
			Show();// show at least some buttons that instruct user what to do :-)

			ScanFoldersAndSort();

			// Subscribed only after loading, so change events always find a filled collection.
			SetContactChangeHandler();

			listBox.SetFirstItem();
			listBox.Focus();

			Program.ReplyRqstHandler += new EventHandler(ReplyRqstProc);
        }

        /// <summary>
        /// Opens the conversation for a reply to the contact carried in the event. If another
        /// contact's conversation is open it is closed and replaced. If the same one is open it is
        /// only brought to the front.
        /// </summary>
        private void ReplyRqstProc(object sender, EventArgs ea)
        {
            EventArgsO ea_o = (EventArgsO)ea;
            MyContact myContact = (MyContact)ea_o.obj;

            if (conversationDlg == null)
            {
                Win32.Win32Window.SetForegroundWindow(this.Handle);
                DoConversationNM(myContact, true);
                return;
            }

            // A different contact is open: closing it clears conversationDlg in
            // conversationDlg_Closed, which DoConversationNM needs to open the new one.
            if (!conversationDlg.myContact.Equals(myContact))
            {
                Win32.Win32Window.SetForegroundWindow(this.Handle);
                conversationDlg.Close();
                DoConversationNM(myContact, true); // it will be shown when this function exits
            }
            else
                Win32.Win32Window.SetForegroundWindow(conversationDlg.Handle);
        }

		private void FirstTimeInfoWindowCtrl()
		{
			infoWindowCtrl = new InfoWindowCtrl(Program.lang.firstTimeHelp, Program.lang.firstTimeHelpMainSM);
			// The window is inset 15 pixels on every side; with the 240x266 designer size it is
			// 210x236 at (15,15).
			infoWindowCtrl.Bounds = new Rectangle(15, 
				15, 
				this.ClientRectangle.Width - 30, 
				this.ClientRectangle.Height - 30);
			infoWindowCtrl.Visible = true;
			this.Controls.Add(infoWindowCtrl);
			infoWindowCtrl.closeEventHandler += new EventHandler(OnFirstTimeInfoWindowCtrlClose);
		}

		public void AddListBox()
		{
			listBox = new MainContactListBox(myContactsFiltr);
			// Client-sized so the list box fills the form; OnResize keeps it in step.
			listBox.Bounds = ClientRectangle; // the phone resized the form when shown, Mono does not
			
			Controls.Add(listBox);

            // Activating an item, for example by pressing Enter in the list, opens that contact's
            // conversation; the right key cycles the sort order.
            listBox.ItemActivated += new EventHandler(menuItemConversation_Click);
            listBox.FilterChanged += new EventHandler(listBox_FilterChanged);
            listBox.rightKeyPressed += new EventHandler(SetNextSortOrder);
		}

		private void OnFirstTimeInfoWindowCtrlClose(object sender, EventArgs e)
		{
			if (infoWindowCtrl != null && infoWindowCtrl.Visible)
			{
				infoWindowCtrl.Hide();
				// Saved only when the window was really visible, so the help is never shown again
				// after the user closes it.
				GlobalOptions.firstTimeMain.SaveIfDiff(false);
			}
			listBox.Enabled = true;
            listBox.Focus(); // it will focus at first shown item
		}

        public void ScanFoldersAndSort()
        {
            ProgressDlg pd = new ProgressDlg();
            pd.Owner = this;
            pd.Show();
            myContacts.NotifiactionOFF();
            myContacts.NotifiactionON();
            // Cleared before loading and set after; OnActivated reads it to decide whether to post
            // AddCallDetails.
            scanedFoldersAndSorted = false;
            try { 
                myContacts.LoadFromSystem(pd.ProgBar, pd.LabelProgress); 
            } catch (OutOfMemoryException) {
                MessageBox.Show(Program.lang.errNoMem, Program.APP_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
                Application.Exit();
            } catch {
                MessageBox.Show(Program.lang.errNoMessLoad, Program.APP_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
                Application.Exit();
            }
            pd.Close();
            scanedFoldersAndSorted = true;
        }

        private void DoConversationNM(MyContact myContact, bool openForReply)
        {
            // Together with the null test this keeps at most one conversation form open.
            lock (this)
            {
                if (conversationDlg != null)
                    return;

                Cursor oldCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                // Sets the filter for this contact; conversationDlg_Closed clears it again with
                // MyContact.DeactivateFilter.
                myContact.SetFilteredListForThis();

                conversationDlg = new ConversationForm(this, myContact, openForReply);
                conversationDlg.Closed += new EventHandler(conversationDlg_Closed);

                // Lets pending paint messages run while the wait cursor is still shown, before the
                // cursor is restored.
                Application.DoEvents();
                Cursor.Current = oldCursor;

                conversationDlg.Show();

                // The first-use help is skipped when the form is opened for a reply.
                if (GlobalOptions.firstTimeConversation && !openForReply)
                {
                    MessageBox.Show(Program.lang.firstTimeHelpPPC, Program.lang.firstTimeHelp,
                        MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    GlobalOptions.firstTimeConversation.SaveIfDiff(false);
                }
            }
        }

        private void conversationDlg_Closed(object sender, EventArgs ae)
        {
            MyContact myContact;

            // Retry means the conversation asked to switch to another contact, given in
            // myContactSwitchTo.
            if (conversationDlg.DialogResult == DialogResult.Retry)
                myContact = conversationDlg.myContactSwitchTo;
            else
                myContact = null;

            conversationDlg.Dispose();
            // Must be null before the switch below, or DoConversationNM would return without
            // opening anything.
            conversationDlg = null;
            MyContact.DeactivateFilter();

            if (myContact != null)
            {
                DoConversationNM(myContact, false);
            }
        }

        private void menuItemConversation_Click(object sender, System.EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected.
            if (listBox.SelectedIndex > -1)
            {
                DoConversationNM(listBox.Items[listBox.SelectedIndex], false);
            }
        }

        private void listBox_FilterChanged(object sender, EventArgs e)
        {
        }

        private void menuItemSortOrder_Click(object sender, System.EventArgs e)
        {
            ContactSortOrderForm cso = new ContactSortOrderForm();

            // Compared after the dialog so the list is re-sorted only when the user picked a
            // different order.
            int old = (int) GlobalOptions.contactsSortOrder;
            cso.ShowDialog();
            cso.Dispose();

            if (old != (int) GlobalOptions.contactsSortOrder)
            {
                DoChangeSortOrderOperations();
            }
        }

        /// <summary>
        /// Cycles alphabetical, then most recent, then most messages, then alphabetical again; an
        /// unknown stored value is left as it is but is still saved and re-sorted.
        /// </summary>
        private void SetNextSortOrder(object sender, EventArgs ea)
        {
            switch ((int)GlobalOptions.contactsSortOrder)
            {
                case (int)GlobalOptions.ContactsSortOrder.ByAlpha:
                    GlobalOptions.contactsSortOrder.Value = (int)GlobalOptions.ContactsSortOrder.ByIncomingTime;
                    break;
                case (int)GlobalOptions.ContactsSortOrder.ByIncomingTime:
                    GlobalOptions.contactsSortOrder.Value = (int)GlobalOptions.ContactsSortOrder.ByMostCount;
                    break;
                case (int)GlobalOptions.ContactsSortOrder.ByMostCount:
                    GlobalOptions.contactsSortOrder.Value = (int)GlobalOptions.ContactsSortOrder.ByAlpha;
                    break;
                default:
                    break;
            }
            GlobalOptions.contactsSortOrder.Save();
            DoChangeSortOrderOperations();
        }

        private void DoChangeSortOrderOperations()
        {
             // The collection is sorted first, because ResetView rebuilds the view from the sorted
             // collection.
             myContacts.SortMyContacts();
             listBox.ResetView();
        }

        /// <summary>
        /// Re-sorts only when SaveIfDiff reports that the stored value changed. Count is 0,
        /// alphabetical is 1 and time is 2, the same as in SetNextSortOrder and menuItemRM_Popup.
        /// </summary>
        private void menuItemSortOrderCount_Click(object sender, EventArgs e)
        {
            if (GlobalOptions.contactsSortOrder.SaveIfDiff((int)GlobalOptions.ContactsSortOrder.ByMostCount))
                DoChangeSortOrderOperations();
        }

        private void menuItemSortOrderTime_Click(object sender, System.EventArgs e)
        {
            if (GlobalOptions.contactsSortOrder.SaveIfDiff((int)GlobalOptions.ContactsSortOrder.ByIncomingTime))
                DoChangeSortOrderOperations();
        }

        private void menuItemSortOrderAbc_Click(object sender, System.EventArgs e)
        {
            if (GlobalOptions.contactsSortOrder.SaveIfDiff((int)GlobalOptions.ContactsSortOrder.ByAlpha))
                DoChangeSortOrderOperations();
        }

        private void menuItemExit_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void OnClose(object sender, System.EventArgs e)
        {
            // Unsubscribing with new delegates works because delegates compare equal by target and
            // method.
            ContactChangeHandlerRelease(); // make sure is released

            myContacts.NotifiactionOFF();
            listBox.ItemActivated -= new EventHandler(menuItemConversation_Click);
            listBox.FilterChanged -= new EventHandler(listBox_FilterChanged);
            listBox.rightKeyPressed -= new EventHandler(SetNextSortOrder);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            activated = false;

            // The sensor is off while the form is in the background and is turned on again in
            // OnActivated.
            if (GlobalOptions.autoRotation)
                GSensor.Off();

            base.OnDeactivate(e);
        }

        private void CheckContactChanges()
        {
            // Read and cleared before acting, so each pending action runs once even when the
            // reload below shows a message box.
            ContactChangedReqAction action = sysContactChangedReqAction;
            sysContactChangedReqAction = ContactChangedReqAction.none;

            switch (action)
            {
                case ContactChangedReqAction.invalidate:
                    listBox.Invalidate();
                    break;
                case ContactChangedReqAction.resetview:
                    listBox.ResetView();
                    break;
                case ContactChangedReqAction.resetAndSort:
                    myContacts.SortMyContacts();
                    listBox.ResetView();
                    break;
                // Reload warns the user, then rescans all folders, because a number change can
                // move messages between contacts.
                case ContactChangedReqAction.reload:
                    MessageBox.Show(Program.lang.contactChanged, Program.APP_TITLE,
                            System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    ScanFoldersAndSort();
                    listBox.ResetView();
                    break;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            activated = true;

            if (GlobalOptions.autoRotation)
                GSensor.On();

            // For example, a form started on one day and brought to the front the next day shows
            // About once, then exits if Trial.CheckDays returns zero or less.
            if (DateTime.Today != dtTrialCheck)
            {
                dtTrialCheck = DateTime.Today;
                menuItemAbout_Click(this, EventArgs.Empty);
                if (Trial.CheckDays() <= 0)
                {
                    Application.Exit();
                }
            }

            Notifications.NotifMain.Clear(); // clear missed call notification

            // Posted with BeginInvoke so the call details are added after activation finishes, and
            // only once the scan is complete.
            if (scanedFoldersAndSorted)
                BeginInvoke(new AddCallDetails(myContacts.AddCallDetails));

            if (listBox != null)
				listBox.OnActivate();

            // Applies any contact change that arrived while the form was in the background.
            CheckContactChanges();
        }

        protected override void OnBackKeyPressUp(object sender, KeyPressEventArgsEx e)
        {
		    // Back first closes the first-use help; otherwise, while a key match filter is set, it
		    // goes to the list box as Keys.Back; in both cases the key is marked handled.
		    if (infoWindowCtrl != null && infoWindowCtrl.Visible)
		    {
				OnFirstTimeInfoWindowCtrlClose(this, EventArgs.Empty);
				e.Handled = true;
				e.repressVK_BACK = false;
		    }
		    else if (listBox.IsMatchingSet)
            {
                listBox.SetFilter(MyContactsCollectionFiltr.FilterType.onKeyMatching, Keys.Back);
                e.Handled = true;
                e.repressVK_BACK = false;
            }
            base.OnBackKeyPressUp(sender, e);
        }

        protected override void OnResize(EventArgs e)
        {
            Rectangle cr = this.ClientRectangle;

			if (infoWindowCtrl != null && infoWindowCtrl.Visible)
			{
				infoWindowCtrl.Bounds = new Rectangle(15, 
					15, 
					this.ClientRectangle.Width - 30, 
					this.ClientRectangle.Height - 30);
			}

           if (listBox != null) 
               listBox.Bounds = cr;

            base.OnResize(e); // background can be drawn restoring rect with these new rect values
        }

        // WM_SETTINGCHANGE
        protected override void OnSettingChange(IntPtr hWnd, uint msg, uint wparam, int lparam)
        {
            // Only refreshes colors and repaints when LoadBaseHue returns true.
            if (GlobalOptions.LoadBaseHue())
            {
                SahColorScheme.RefreshAndNotify(); // rise event that color sheme changed
                if (listBox != null)
                    listBox.Invalidate();
            }
            base.OnSettingChange(hWnd, msg, wparam, lparam);
        }
 
        public void SetContactChangeHandler()
        {
            // Set before subscribing, so the Contacts folder raises events for new and changed
            // items.
            Program.outlook.Contacts.Notification = PimFolderNotification.NewAndChanged;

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

        // problem - phone number can be added to contact, only number is new event, not the changed contact 
        // scenario - add 1 phone number and 2 email contact. Then edit add missing phone number - for every 
        // device can be defferent situations so it is unpredictable what events will be raised.
        // only thing is for sure - or it is completly new contact or it is phone number change
        // possible events scenarios:
        //   1. event OnContactChanged (raised for phone or email changes), potentialy SAH shows
        //        MsgBox with message that devices has been changed; then rescan device
        //   2. event OnContactChanged (raised for one number change) and OnContactChanged added to
        //        first contact list
        //   3. event OnContactAdded

        private void OnContactChanged(object sender, PimItemEventArgs e)
        {
            MyContact myContact = null;
            Contact chContact;
            try {
                chContact = new Contact(e.ItemId);
            } catch {
                return; // contact not found
            }

            // A known address book contact is matched by item id; otherwise each phone property of
            // the changed contact is looked up among contacts not yet in the address book.
            myContact = myContacts.FindMyContact(chContact.ItemId);
            if (myContact == null) 
            {
                 int cnt = 0;
                 for (int pix = 0; pix < PhoneNumber.contactPropertyArr.Length; pix++)
                 {
                     if (chContact.Properties[PhoneNumber.contactPropertyArr[pix]] != null)
                     {
                         if ((myContact = myContacts.FindInUknown(
                             PhoneNumber.Normalize((string)chContact.Properties[PhoneNumber.contactPropertyArr[pix]]))) != null)
                         {
                             if (cnt == 0)
                             {
                                 // The first number that matches an unknown contact links it to
                                 // this address book entry and asks for a re-sort.
                                 myContact.SetProps(chContact.FileAs, "", chContact);
                                 sysContactChangedReqAction = ContactChangedReqAction.resetAndSort;
                                 cnt++;
                                 break; // for loop
                             }
                             else // cnt == 1
                             {
                                 sysContactChangedReqAction = ContactChangedReqAction.reload;
                                 break;
                             }
                         }
                     }
                 }
            }
            else if (!MyContact.HashEquals(MyContact.GetPhonePropsHash(chContact), myContact.ContactPropsHash))
            {
                    sysContactChangedReqAction = ContactChangedReqAction.reload;
            }
            else if (chContact.FileAs != myContact.Name)
            {
                // Only the display name changed, so renaming and re-sorting is enough.
                myContact.Name = chContact.FileAs; // it changes also Normalized name used for sorting
                sysContactChangedReqAction = ContactChangedReqAction.resetAndSort;
            }

            if (activated)
                CheckContactChanges();
        }

        private void OnContactDeleted(object sender, PimItemEventArgs e)
        {
            // A deleted contact only sets a pending reload, which is applied at the next
            // OnActivated or the next applied contact change.
            MyContact myContact = myContacts.FindMyContact(e.ItemId);
            if (myContact != null)
            {
                sysContactChangedReqAction = ContactChangedReqAction.reload;
            }
        }

        private void menuItemDeleteConv_Click(object sender, EventArgs e)
        {
            // The selection is checked against both ends of the list before it is used as an
            // index.
            if (listBox.SelectedIndex < 0 || listBox.SelectedIndex >= listBox.Items.Count)
                return;

            MyContact myContact = listBox.Items[listBox.SelectedIndex];
            int totalCount = myContact.folders.AllCount;

            if (totalCount > 0)
            {
                // Button2 makes No the default answer, so a careless key press does not delete.
                DialogResult res = MessageBox.Show(string.Format(Program.lang.deleteConversationQ, totalCount, myContact.Name), "SMS at Hand",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                if (res == DialogResult.Yes)
                {
                    Cursor oldCursor = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;
                    List<ItemId> items = new List<ItemId>();

                    // copy items, since myContact.MocList will change when deleted
                    foreach (MessageOrCall mocTmp in myContact.MocList)
                        if (mocTmp.IsSMS)
                            items.Add(mocTmp.ItemID);

                    foreach (ItemId itemId in items)
                    {
                        try
                        {
                            SmsMessage sms = new SmsMessage(itemId);
                            sms.Delete();
                        }
                        catch
                        {
                            // it can be that message was deleted, but we still have it in our list
                            // e.g. if SmsAndMailAtHand devices has not been restarted yet after messages were deleted
                        }
                    }

                    myContacts.Remove(myContact);
                    myContacts.SortMyContacts();
                    listBox.ResetView();
                    Cursor.Current = oldCursor;
                }
            }
            else
            {
                // The contact has no messages, so only its entry is removed from the collection;
                // nothing is deleted from the store.
                DialogResult res = MessageBox.Show(string.Format(Program.lang.deleteConversationQ2, myContact.Name), "SMS at Hand",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                if (res == DialogResult.Yes)
                {
                    myContacts.Remove(myContact);
                    myContacts.SortMyContacts();
                    listBox.ResetView();
                }
            }     
        }

        private void menuItemClearEmpty_Click(object sender, EventArgs e)
        {
            int i = 0;
            StringBuilder sb = new StringBuilder();
            // The index moves on only when nothing was removed, since RemoveAt shifts the next
            // contact into slot i; for [A:0, B:3, C:0], A is removed, B is kept at 0, C is removed
            // at 1, and the loop ends at count 1.
            while (true)
            {
                if (i >= myContacts.Count)
                    break;
                if (myContacts[i].folders.AllCount == 0)
                {
                    sb.Append(" ");
                    sb.Append(myContacts[i].Name);
                    sb.Append("\n");
                    myContacts.RemoveAt(i);
                }
                else
                {
		            i++;
                }
            }
            // An empty builder means no contact was removed, so the list is left as it is.
            if (sb.Length > 0)
            {
                myContacts.SortMyContacts();
                listBox.ResetView();
                MessageBox.Show(Program.lang.contactRemoved + "\n" + sb.ToString(), "Clearing contacts",
                        MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
            else
            {
                MessageBox.Show(Program.lang.noContactRemoved, "Clearing contacts",
                        MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
        }

        private void menuItemNew_Click(object sender, EventArgs e)
        {
            MessagingApplication.DisplayComposeForm(Program.outlook.SmsAccount.Name, "", "");
        }

        private void menuItemRM_Popup(object sender, System.EventArgs e)
        {
			// Opening the menu also closes the first-use help, so the help window does not stay
			// over the list.
			if (infoWindowCtrl != null && infoWindowCtrl.Visible)
				OnFirstTimeInfoWindowCtrlClose(this, EventArgs.Empty);

            if (listBox.SelectedIndex >= 0 && listBox.SelectedIndex < listBox.Items.Count)
            {
                // A null contactItemId means the number is not in the address book, so it can be
                // added but not edited.
                if (listBox.Items[listBox.SelectedIndex].contactItemId == null)
                {
                    menuAddPhoneToContacts.Enabled = true;
                    menuEditContact.Enabled = false;
                }
                else
                {
                    menuAddPhoneToContacts.Enabled = false; // already added
                    menuEditContact.Enabled = true;
                }
                menuItemDeleteConv.Enabled = true;
            }
            else
            {
                menuAddPhoneToContacts.Enabled = false;
                menuEditContact.Enabled = false;
                menuItemDeleteConv.Enabled = false;
            }

            // Exactly one sort item is checked when the stored order is one of the three known
            // values.
            menuItemSortOrderTime.Checked = (int)GlobalOptions.contactsSortOrder == (int)GlobalOptions.ContactsSortOrder.ByIncomingTime;
            menuItemSortOrderCount.Checked = (int)GlobalOptions.contactsSortOrder == (int)GlobalOptions.ContactsSortOrder.ByMostCount;
            menuItemSortOrderAbc.Checked = (int)GlobalOptions.contactsSortOrder == (int)GlobalOptions.ContactsSortOrder.ByAlpha;

        }

        private void menuItemAbout_Click(object sender, EventArgs e)
        {
            AboutForm about = new AboutForm();
            about.Owner = this;
            about.ShowDialog();
            about.Dispose();
        }

        private void menuItemHelp_Click(object sender, EventArgs e)
        {
            // xdg-open runs the app associated with htm; Mono does not open documents itself
            System.Diagnostics.Process.Start("xdg-open", "\"file://" + Utils.GetAppPath() +
                    @"/SAH_manual(" + GlobalOptions.language + ").htm\"");
        }

        private void menuItemOptions_Click(object sender, EventArgs e)
        {
            // Snapshots taken before the dialog, so only the options that changed are applied
            // afterwards.
            int oldConversationTextSize = GlobalOptions.conversBodyTxtSize;
            bool oldShowHistory = GlobalOptions.showContactHistory;
            string old_colorScheme = GlobalOptions.colorScheme;

			AllOptionsFormSM optDlg = new AllOptionsFormSM();
			optDlg.Owner = this;
            optDlg.ShowDialog();
            optDlg.Dispose();

            if (oldConversationTextSize != GlobalOptions.conversBodyTxtSize)
                ConversationItem.InitFonts(); // recreate all fonts

            if (old_colorScheme != GlobalOptions.colorScheme)
                SahColorScheme.RefreshAndNotify(); // rise the event

            if (oldShowHistory != GlobalOptions.showContactHistory)
                listBox.ResetView();
        }

        private void editContact_Click(object sender, EventArgs e)
        {
            if (listBox.SelectedIndex >= 0 && listBox.SelectedIndex < listBox.Items.Count)
            {
                ItemId iid = listBox.Items[listBox.SelectedIndex].contactItemId;
                if (iid != null)
                {
                    try
                    {
                        // The item id value is passed as an int object id to the native editor;
                        // any failure is ignored.
                        ContactEdit((int)iid.Value, Handle);
                    }
                    catch
                    { } // contact does not exist
                }
            }
        }

        [DllImport("mh1.dll")]
        public static extern void ContactEdit(int oid, IntPtr hwnd); // open Pocket Outlook's item for editing

        [DllImport("mh1.dll")]
        public static extern void ContactDisplay(int oid, IntPtr hwnd); // open Pocket Outlook's item for displaying

        private void menuCall_Click(object sender, EventArgs e)
        {
            if (listBox.SelectedIndex >= 0 && listBox.SelectedIndex < listBox.Items.Count)
            {
                string number;
                ItemId iid = listBox.Items[listBox.SelectedIndex].contactItemId;
                // A number with no address book entry is dialed directly from its default number;
                // an empty number is not dialed.
                if (iid == null)
                {
                    number = listBox.Items[listBox.SelectedIndex].DefaultPhoneNumber;
                    if (number != "")
                    {
                        Phone phone = new Phone();

                        phone.Talk(number);
                    }
                }
                else
                {
                    try
                    {
                        // An address book contact may have several numbers, so the user picks one;
                        // an empty result means nothing to dial.
                        number = EstablishCallNumber(listBox.Items[listBox.SelectedIndex]);
                        if (number != "")
                        {
                            Phone phone = new Phone();
                            phone.Talk(number);
                        }
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// Returns the chosen phone property value, or "" when the contact cannot be loaded, is
        /// null, or the dialog is not confirmed with OK.
        /// </summary>
        private string EstablishCallNumber(MyContact myContact)
        {
            ChooseContactDialog ccd = new ChooseContactDialog();
            ccd.ChoosePropertyOnly = true;
            ccd.Owner = this;
            ccd.RequiredProperties = new ContactProperty[] { 
                 ContactProperty.WorkTelephoneNumber, ContactProperty.HomeTelephoneNumber, ContactProperty.MobileTelephoneNumber,
                 ContactProperty.Telephone, ContactProperty.Telephone2, ContactProperty.Telephone3};

            try
            {
                ccd.SelectedContact = new Contact(myContact.contactItemId);
            }
            catch
            {
                ccd.Dispose();
                return "";
            }

            if (ccd.SelectedContact == null)
            {
                ccd.Dispose();
                return "";
            }

            ccd.Title = Program.lang.callView;

            DialogResult res = ccd.ShowDialog();
            if (res == DialogResult.OK)
            {
                ccd.Dispose();
                return ccd.SelectedPropertyValue;
            }
            else
            {
                ccd.Dispose();
                return "";
            }
        }

        private void menuAddPhoneToContacts_Click(object sender, EventArgs e)
        {
            if (listBox.Items.Count == 0 || listBox.SelectedIndex == -1)
                return;

            MyContact myContact = listBox.Items[listBox.SelectedIndex];
            // Only numbers not yet in the address book can be added; the user picks an existing or
            // new contact, and the default number is added to it.
            if (myContact.contactItemId == null)
            {
                ChooseContactDialog ccd = new ChooseContactDialog();
                ccd.ChooseContactOnly = true;
                ccd.Owner = this;
                ccd.AllowNewContactSelection = true;
                DialogResult res = ccd.ShowDialog();
                if (res == DialogResult.OK)
                {
                    AddPhoneToContact dlg = new AddPhoneToContact(myContact.DefaultPhoneNumber, ccd.SelectedContact);
                    dlg.Owner = this;
                    dlg.ShowDialog();
                    dlg.Dispose();
                }
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemLM = new System.Windows.Forms.MenuItem();
            this.menuItemRM = new System.Windows.Forms.MenuItem();
            this.menuItemNew = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItemSortOrder = new System.Windows.Forms.MenuItem();
            this.menuItemSortOrderTime = new System.Windows.Forms.MenuItem();
            this.menuItemSortOrderCount = new System.Windows.Forms.MenuItem();
            this.menuItemSortOrderAbc = new System.Windows.Forms.MenuItem();
            this.menuItemClearEmpty = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItemOptions = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.menuAddPhoneToContacts = new System.Windows.Forms.MenuItem();
            this.menuEditContact = new System.Windows.Forms.MenuItem();
            this.menuTools = new System.Windows.Forms.MenuItem();
            this.menuItemDeleteConv = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemLM);
            this.mainMenu1.MenuItems.Add(this.menuItemRM);
            // 
            // menuItemLM
            // 
            this.menuItemLM.Enabled = true;
            this.menuItemLM.Text = Program.lang.callView; // "Call";
            this.menuItemLM.Click += new System.EventHandler(this.menuCall_Click);
            // 
            // menuItemRM
            // 
            this.menuItemRM.MenuItems.Add(this.menuItemNew);
            this.menuItemRM.MenuItems.Add(this.menuAddPhoneToContacts);
            this.menuItemRM.MenuItems.Add(this.menuEditContact);
			this.menuItemRM.MenuItems.Add(this.menuItem12);
            this.menuItemRM.MenuItems.Add(this.menuItemSortOrder);
            this.menuItemSortOrder.MenuItems.Add(this.menuItemSortOrderAbc);
            this.menuItemSortOrder.MenuItems.Add(this.menuItemSortOrderTime);
            this.menuItemSortOrder.MenuItems.Add(this.menuItemSortOrderCount);
			this.menuTools.MenuItems.Add(this.menuItemClearEmpty);
			this.menuTools.MenuItems.Add(this.menuItemDeleteConv);
			this.menuTools.MenuItems.Add(this.menuItem3);
			this.menuTools.MenuItems.Add(this.menuItemOptions);
			this.menuTools.MenuItems.Add(this.menuItemHelp);
			this.menuTools.MenuItems.Add(this.menuItemAbout);
			this.menuItemRM.MenuItems.Add(this.menuTools);
            this.menuItemRM.MenuItems.Add(this.menuItemExit);
            this.menuItemRM.Text = Program.lang.menu;
            this.menuItemRM.Popup += new System.EventHandler(this.menuItemRM_Popup);
            // 
            // menuItemNew
            // 
            this.menuItemNew.Text = Program.lang.toNewContact; // "New";
            this.menuItemNew.Click += new EventHandler(this.menuItemNew_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "-";
            // 
            // menuItemSortOrder
            // 
            this.menuItemSortOrder.Text = Program.lang.sortOrder;
            this.menuItemSortOrderCount.Text = Program.lang.sortMostCount;
            this.menuItemSortOrderCount.Click += new System.EventHandler(this.menuItemSortOrderCount_Click);
            this.menuItemSortOrderTime.Text = Program.lang.sortMostRecent;
            this.menuItemSortOrderTime.Click += new System.EventHandler(this.menuItemSortOrderTime_Click);
            this.menuItemSortOrderAbc.Text = Program.lang.sortAlpha;
            this.menuItemSortOrderAbc.Click += new System.EventHandler(this.menuItemSortOrderAbc_Click);
			this.menuTools.Text = Program.lang.tools;
            this.menuItemDeleteConv.Text = Program.lang.deleteConversation;
            this.menuItemDeleteConv.Click += new EventHandler(this.menuItemDeleteConv_Click);
            this.menuItemClearEmpty.Text = Program.lang.clearEmptyCont;
            this.menuItemClearEmpty.Click += new System.EventHandler(this.menuItemClearEmpty_Click);
            this.menuItem12.Text = "-";
            this.menuItemOptions.Text = Program.lang.options3d;
            this.menuItemOptions.Click += new EventHandler(this.menuItemOptions_Click);
            this.menuItemHelp.Text = Program.lang.help;
            this.menuItemHelp.Click += new System.EventHandler(this.menuItemHelp_Click);
            this.menuItemAbout.Text = Program.lang.about;
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
            this.menuItemExit.Text = Program.lang.exit;
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            this.menuAddPhoneToContacts.Text = Program.lang.addNumberToCont;
            this.menuAddPhoneToContacts.Click += new System.EventHandler(this.menuAddPhoneToContacts_Click);
            this.menuEditContact.Text = Program.lang.edit;
            this.menuEditContact.Click += new EventHandler(this.editContact_Click);
            // 
            // MainContactForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ForeColor = SystemColors.WindowText;
            this.                    ClientSize = new System.Drawing.Size(240, 266);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "MainContactForm";
            this.Text = "SMS at Hand";
            this.Closed += new System.EventHandler(this.OnClose);
            this.ResumeLayout(false);
		}
		#endregion

        /// <summary>
        /// Matches myContacts.AddCallDetails so OnActivated can post it with BeginInvoke.
        /// </summary>
        private delegate bool AddCallDetails();

        /// <summary>
        /// Pending reactions to address book changes, from none up to a full reload.
        /// </summary>
        private enum ContactChangedReqAction
        {
            none = 0,
            invalidate = 1,
            resetview = 2,
            resetAndSort = 3,
            reload = 4
        }
    }
}
