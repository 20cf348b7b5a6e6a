/*
 * Shows one contact's message and call history in a ConversationCtrl, with a NewSMSTxtBox editor
 * docked beneath it for writing a reply. Replies are sent or saved as drafts through Mapi.
 * Overlays sit on top of the list: a message description, a day calendar, a first-time help window
 * and a bottom info bar. While the description or calendar is open, every other control is
 * disabled, and HideGadgetWindows, OnClosing and the menu popup close these overlays again. The
 * flags newSmsEditorVisible and infoBarCtrlVisible, not the controls' Visible, drive ResizeCtrls.
 * To switch contacts, the form sets myContactSwitchTo, sets DialogResult.Retry and closes, so
 * whatever showed it can act on that result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using InTheHand.WindowsMobile.PocketOutlook;
using InTheHand.WindowsMobile.Forms;

using BetterSMS.ConversationScreen;
using BetterSMS.Options;

using Gfx;
using MapiHelper;

namespace BetterSMS
{
	/// <summary>
	/// Overrides several BaseForm2 hooks (OnBackKeyPress, OnCommand, OnCTLCOLOREDIT) to route the
	/// Back key and the edit box's native notifications to the inline editor.
	/// </summary>
	public class ConversationForm : BaseForm2
	{
		/// <summary>
		/// The contact whose conversation is shown; its DefaultPhoneNumber is the recipient of
		/// every new reply, and EstablishSendNumber fills it when empty.
		/// </summary>
		public MyContact myContact;
		/// <summary>
		/// Target of a Retry close: another contact after a new message or reply request, or
		/// myContact itself when changed options need the form rebuilt.
		/// </summary>
		public MyContact myContactSwitchTo;

		NewSMSTxtBox newSmsEditor;
		/// <summary>
		/// Layout and menus read this flag rather than newSmsEditor.Visible, so it must be set
		/// before ResizeCtrls runs.
		/// </summary>
		bool         newSmsEditorVisible;
		/// <summary>
		/// The draft being edited, or null for a fresh reply; when set, send and save reuse its
		/// recipients and delete it first.
		/// </summary>
		SmsMessage   editorSMS;

		/// <summary>
		/// When true the editor starts open and focused, and the first-time help window is not
		/// shown.
		/// </summary>
		bool	     openForReply;


		ConversationCtrl conversCtrl;
		InfoBarCtrl		 infoBarCtrl;
		/// <summary>
		/// Tells ResizeCtrls to reserve a strip at the bottom for the info bar.
		/// </summary>
		bool             infoBarCtrlVisible;
		SmsDescriptionCtrl smsDescriptionCtrl;
		MessageCalendarCtrl messageCalendarCtrl;
		InfoWindowCtrl firstTimeInfoCtrl;

		/// <summary>
		/// The timer is made to fire once: timer_tick_hide disables it before hiding the bar.
		/// </summary>
		System.Windows.Forms.Timer timerInfoWindow;					//Timer to hide info window after time

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemReply;
		private System.Windows.Forms.MenuItem menuItemRightMMenu;
		private System.Windows.Forms.MenuItem menuItemNew;
		private System.Windows.Forms.MenuItem menuItemForward;
		private System.Windows.Forms.MenuItem menuItemViewFilter;
		private System.Windows.Forms.MenuItem menuItemViewFilterAllMess;
		private System.Windows.Forms.MenuItem menuItemViewFilterFromMeMess;
		private System.Windows.Forms.MenuItem menuItemViewFilterToMeMess;
		private System.Windows.Forms.MenuItem menuItemViewFilterIncludeTalks;
		private System.Windows.Forms.MenuItem menuItemViewFilterSeparator;
		private System.Windows.Forms.MenuItem menuItemTools;
		private System.Windows.Forms.MenuItem menuItemExportToFile;
		private System.Windows.Forms.MenuItem menuItemDelete;
		private System.Windows.Forms.MenuItem menuItemChangeDefaultNo;
		private System.Windows.Forms.MenuItem menuItemSaveToDrafts;
		private System.Windows.Forms.MenuItem menuItemShowInOutlook;
		private System.Windows.Forms.MenuItem menuItemCancelMess;
		private System.Windows.Forms.MenuItem menuItemOptions;
		private System.Windows.Forms.MenuItem menuItemSend;
		private System.Windows.Forms.MenuItem menuItemMyText;
		private System.Windows.Forms.MenuItem menuItemEmotic;
		private System.Windows.Forms.MenuItem menuItemMyTextEdit;
		private System.Windows.Forms.MenuItem menuItemEmoticEdit;
		private System.Windows.Forms.MenuItem menuItemSeparator;
		private System.Windows.Forms.MenuItem menuItemSeparator2;
		private System.Windows.Forms.MenuItem menuItemSeparator1Emo;
		private System.Windows.Forms.MenuItem menuItemSeparator2Emo;
		private System.Windows.Forms.MenuItem menuItemInfo;
		private System.Windows.Forms.MenuItem menuItemSearch;
		private System.Windows.Forms.MenuItem menuItemCalendarJump;
		/// <summary>
		/// Replaces mainMenu1 while a message from another contact is announced; MenuReset leaves
		/// it untouched until Switch or Dismiss restores mainMenu1.
		/// </summary>
		private System.Windows.Forms.MainMenu mainMenuSwitchTo;
		private System.Windows.Forms.MenuItem menuItemSwitchTo;
		private System.Windows.Forms.MenuItem menuItemSwitchToDismiss;


		#region Conversation form notifications
		/// <summary>
		/// Builds the child controls first and subscribes to events afterwards; the final
		/// ClientSize assignment triggers the first ResizeCtrls, which needs every control created
		/// here.
		/// </summary>
		public ConversationForm(Form parent, MyContact myContact, bool openForReply)
		{
			this.SuspendLayout();

			this.MinimizeBox = false;
			this.Owner = parent;
			InitializeComponent();
			this.myContact = myContact;
			this.openForReply = openForReply;
			
			this.Text = myContact.Name;

			// Shown only once overall, because FirstTimeInfoWindowCtrl saves the option as false
			// as soon as the window is created.
			if (GlobalOptions.firstTimeConversation && !openForReply) FirstTimeInfoWindowCtrl();
			
			smsDescriptionCtrl = new SmsDescriptionCtrl();
			Controls.Add(smsDescriptionCtrl);

			messageCalendarCtrl = new MessageCalendarCtrl();
			Controls.Add(messageCalendarCtrl);

			conversCtrl = new ConversationCtrl(myContact);
			Controls.Add(conversCtrl);
			conversCtrl.NotificationON();

			CreateNewSmsEditor(openForReply);

			CreateInfoBarCtrl();

			// An empty string means no warning is needed; otherwise the bar is flagged visible and
			// hidden again 4 seconds later, and layout picks it up when ClientSize is set below.
			string s = CheckFilterInfo();
			if (s != "")
			{
				infoBarCtrl.Text = s;
				infoBarCtrlVisible = true;
				timerInfoWindow.Enabled = false;
				infoBarCtrl.Visible = true;
				HideInfoAfterTime(4000);
			}

			messageCalendarCtrl.DaySelected += new EventHandler(this.messageCalendarCtrl_DaySelected);

			NewSmsEditor2FormNotification(true);
			ConversCtrl2FormNotification(true);
			MyContactCollection.NewSMSRecieved += new MOCInsertedHandler(MyContactCollection_NewSMSRecieved);
			// The phone shows the form full screen; here it gets the phone's client area once the
			// controls exist, so OnResize lays them out.
			this.ClientSize = new Size(240, 266);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Focus is moved into the editor only for a form opened for reply; otherwise the list
		/// keeps the initial focus.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if (openForReply) newSmsEditor.Focus();

			base.OnLoad(e);
		}

		/// <summary>
		/// Shows the details of the message selected in view. Other overlays are closed first. Then
		/// every other control is disabled so input goes only to the description, which is placed
		/// at x 26 level with the selected item. Nothing happens when no message is selected in
		/// view.
		/// </summary>
		void conversCtrl_ShowDescription(object sender, EventArgs e)
		{
			HideGadgetWindows();

			MessageOrCall moc = conversCtrl.SelectedMessageInView;
			if (moc == null) return;

			foreach (Control ctrl in this.Controls)
				if (!ctrl.Equals(smsDescriptionCtrl))
					ctrl.Enabled = false;
			
			smsDescriptionCtrl.Init(moc, new Point(26, moc.View.LocationY));
			smsDescriptionCtrl.Show();
			smsDescriptionCtrl.Focus();
		}

		/// <summary>
		/// Undoes conversCtrl_ShowDescription; the form's own Invalidate repaints every child,
		/// which clears the area the description covered.
		/// </summary>
		public void HideSmsDescription()
		{
			foreach (Control ctrl in this.Controls)
				if (!ctrl.Equals(smsDescriptionCtrl))
					ctrl.Enabled = true;

			smsDescriptionCtrl.Hide();

			Invalidate();
			conversCtrl.Focus();
		}

		/// <summary>
		/// Creates the help window on demand; firstTimeInfoCtrl stays null when it was never shown,
		/// which the null checks elsewhere rely on.
		/// </summary>
		void FirstTimeInfoWindowCtrl()
		{
			firstTimeInfoCtrl = new InfoWindowCtrl(Program.lang.firstTimeHelp, Program.lang.firstTimeHelpSM);
			Controls.Add(firstTimeInfoCtrl);
			firstTimeInfoCtrl.Visible = true;
			firstTimeInfoCtrl.closeEventHandler += new EventHandler(InfoWindowCtrl_closeEventHandler);
			
			GlobalOptions.firstTimeConversation.SaveIfDiff(false);
		}

		/// <summary>
		/// Closes the help window: it unhooks this handler, re-enables the other controls, then
		/// disposes the window and sets the field to null so later checks see it as gone.
		/// </summary>
		void InfoWindowCtrl_closeEventHandler(object sender, EventArgs e)
		{
			firstTimeInfoCtrl.Hide();
			firstTimeInfoCtrl.closeEventHandler -= new EventHandler(InfoWindowCtrl_closeEventHandler);
			foreach (Control ctrl in this.Controls)
				if (!ctrl.Equals(firstTimeInfoCtrl))
					ctrl.Enabled = true;
			firstTimeInfoCtrl.Dispose();
			firstTimeInfoCtrl = null;
			conversCtrl.Focus();
			Invalidate();
		}
		#endregion


		/// <summary>
		/// Must run before anything calls ShowInfo or HideInfoAfterTime, since both use the timer
		/// created here.
		/// </summary>
		void CreateInfoBarCtrl()
		{
			infoBarCtrl = new InfoBarCtrl();
			Controls.Add(infoBarCtrl);
			infoBarCtrl.Font = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Regular);

			timerInfoWindow = new System.Windows.Forms.Timer();
			timerInfoWindow.Tick += new EventHandler(this.timer_tick_hide);
		}

		/// <summary>
		/// Stops any pending hide countdown so an earlier timer cannot remove the new text early;
		/// callers wanting auto-hide call HideInfoAfterTime afterwards.
		/// </summary>
		void ShowInfo(string str)
		{
			infoBarCtrl.Text = str;
			infoBarCtrlVisible = true;
			timerInfoWindow.Enabled = false;
			ResizeCtrls(true);
			infoBarCtrl.Show();
			Invalidate();
		}

		void HideInfo()
		{
			infoBarCtrlVisible = false;
			infoBarCtrl.Hide();
			ResizeCtrls(true);
			Invalidate();
		}

		/// <summary>
		/// Builds the filter warning for the info bar. For example, with calls excluded and the
		/// filter on FROM_ME_MSG, the result is " " + filter + ":  " + noCalls + " , SMS " +
		/// onlyFromMe. It returns "" when calls are included and the filter is ALL, or when
		/// warnOfFilterActive is off.
		/// </summary>
		string CheckFilterInfo()
		{
			if (!GlobalOptions.includeTalks || GlobalOptions.smsViewFilter != (int)SmsFilter.ALL)
				if (GlobalOptions.warnOfFilterActive)
				{
					string s = "";
					if (!GlobalOptions.includeTalks) s += Program.lang.noCalls + " ";
					switch ((int)GlobalOptions.smsViewFilter)
					{
						case (int)SmsFilter.FROM_ME_MSG: if (s != "") s += ", ";	s += "SMS " + Program.lang.onlyFromMe; break;
						case (int)SmsFilter.TO_ME_MSG: if (s != "") s += ", "; s += "SMS " + Program.lang.onlyToMe; break;
					}

					return " " + Program.lang.filter + ":  " + s;	
				}
			return "";
		}

		/// <summary>
		/// The interval is in milliseconds; enabling restarts the countdown, and the tick hides the
		/// bar once.
		/// </summary>
		public void HideInfoAfterTime(int milisecond)
		{
			timerInfoWindow.Interval = milisecond;
			timerInfoWindow.Enabled = true;
		}

		void timer_tick_hide(object o, EventArgs ea)
		{
			timerInfoWindow.Enabled = false;
			HideInfo();
		}

		#region DescriptionNMessageCalendar notifications
		/// <summary>
		/// Opens the day calendar starting from the selected item. It is also wired to the Go to
		/// day menu item. A negative index (nothing selected) does nothing.
		/// </summary>
		void conversCtrl_CalendarRqst(object sender, EventArgs e)
		{
			int i = conversCtrl.SelectedIndex;

			if (i < 0) return; // just precaution
			// REPLY_BAR marks the reply bar item. The item above it is used as the calendar's
			// start item, and the calendar is not opened if the reply bar is first.
			if (conversCtrl.Items[i].MOCType == MessageOrCall.MOCEnum.REPLY_BAR) // if selected item is the reply bar
			{
				if (i > 0) i--;					// point to item above
				else return;					// return for just a precaution
			}

			// Only the calendar stays enabled while it is open; HideMessageCalendar re-enables the
			// rest.
			foreach (Control ctrl in this.Controls) if (!ctrl.Equals(messageCalendarCtrl)) ctrl.Enabled = false;

			// A snapshot of the form, darkened with black at alpha 128 (about half), becomes the
			// calendar's backdrop; if the snapshot fails, Init gets null.
			Bitmap bmp = BmpOperation.CreateBmpFromWindow(this);
			if (bmp != null) BmpOperation.FillRectangleBlend(bmp, 0, 0, bmp.Width, bmp.Height, Color.Black, 128);
			messageCalendarCtrl.Init(conversCtrl.Items, i, bmp);

			messageCalendarCtrl.Show();
			messageCalendarCtrl.Focus();
		}

		/// <summary>
		/// Re-enables the other controls and returns focus to the list; messageCalendarCtrl.End
		/// does the calendar's own teardown.
		/// </summary>
		public void HideMessageCalendar()
		{
			foreach (Control ctrl in this.Controls)
				if (!ctrl.Equals(messageCalendarCtrl))
					ctrl.Enabled = true;

			messageCalendarCtrl.End();
			conversCtrl.Focus();
		}
		#endregion


		#region NewSMSTxtBox notifications
		/// <summary>
		/// The editor is created even when hidden so the rest of the form can always use it; its
		/// font size comes from conversEditorTxtSize.
		/// </summary>
		void CreateNewSmsEditor(bool open)
		{
			newSmsEditor = new NewSMSTxtBox(this);
			newSmsEditor.Font = new Font(FontFamily.GenericSansSerif, (int)GlobalOptions.conversEditorTxtSize, FontStyle.Regular);

			newSmsEditor.Text = "";
			newSmsEditorVisible = open;
			newSmsEditor.Visible = open;
		}

		/// <summary>
		/// Opens the editor with the given text; the flag is set first because ResizeCtrls reads it
		/// to carve out the editor's area.
		/// </summary>
		void OpenEditor(string txt)
		{
			newSmsEditorVisible = true;
			newSmsEditor.Text = txt;			
			newSmsEditor.Visible = true;
			ResizeCtrls(true);
			Invalidate();
			newSmsEditor.Focus();
		}
		
		/// <summary>
		/// Only hides the editor; its Text is kept, which send and save read after calling this.
		/// </summary>
		void CloseEditor()
		{
			newSmsEditorVisible = false;
			newSmsEditor.Visible = false;			
			ResizeCtrls(true);
			Invalidate();
			conversCtrl.Focus();
		}

		void newSmsEditor_AboutToLoseFocus(object sender, EventArgs e)
		{
			conversCtrl.Focus();
			conversCtrl.Invalidate();
		}

		void newSmsEditor_CloseRequest(object sender, EventArgs e)
		{
			CloseEditor();
		}
		
		/// <summary>
		/// Passing false keeps the editor's self-computed height and only shrinks or grows the list
		/// above it; changes while the editor is hidden are ignored.
		/// </summary>
		void newSmsEditor_LinesCountChange(object sender, EventArgs e)
		{
			if (!newSmsEditorVisible) return;
			ResizeCtrls(false);
			Invalidate();
			conversCtrl.Invalidate();
		}

		/// <summary>
		/// Switches the left soft key to Send while the editor has focus.
		/// </summary>
		void newSmsEditor_GotFocus(object sender, EventArgs e)
		{
			MenuReset();
		}

		/// <summary>
		/// Attaches the editor handlers when on is true and detaches them otherwise; the
		/// constructor calls it with true and OnClosed with false, so each handler is attached
		/// once.
		/// </summary>
		void NewSmsEditor2FormNotification(bool on)
		{
			if (on)
			{
				newSmsEditor.LinesCountChange += new EventHandler(this.newSmsEditor_LinesCountChange);
				newSmsEditor.AboutToLoseFocus += new EventHandler(this.newSmsEditor_AboutToLoseFocus);
			}
			else
			{
				newSmsEditor.LinesCountChange -= new EventHandler(this.newSmsEditor_LinesCountChange);
				newSmsEditor.AboutToLoseFocus -= new EventHandler(this.newSmsEditor_AboutToLoseFocus);
			}
			if (on) newSmsEditor.GotFocus += new EventHandler(this.newSmsEditor_GotFocus);
			else newSmsEditor.GotFocus -= new EventHandler(this.newSmsEditor_GotFocus);
		}
		#endregion


		#region Menu events
		/// <summary>
		/// The selected item's ID is read before the search form is disposed. An active SMS filter
		/// is switched off and saved so the found item can appear in the list. The list is then
		/// scanned for a matching MAPI UID; if none matches, the list is only refreshed to its
		/// start.
		/// </summary>
		void menuItemSearch_Click(object sender, EventArgs e)
		{
			ItemId itemID = null;
			SearchForm searchForm = new SearchForm(this, myContact);
			searchForm.Owner = this;
			searchForm.ShowDialog();
			if (searchForm.mocSelected != null) itemID = searchForm.mocSelected.ItemID;
			searchForm.Dispose();
			if (itemID != null)
			{
				if (GlobalOptions.smsViewFilter != (int)SmsFilter.ALL)	//if filter is on turn it off
				{
					GlobalOptions.smsViewFilter.Value = (int)SmsFilter.ALL;
					GlobalOptions.smsViewFilter.Save();
					ShowInfo(Program.lang.filterTurnedOff);
					HideInfoAfterTime(4000);

					MyContact.DeactivateFilter();
					myContact.SetFilteredListForThis();
				}
				int found = -1;
				for (int i = 0; i < conversCtrl.Items.Count; i++)
					if (Mapi.IsEqualMAPIUID(conversCtrl.Items[i].ItemID, itemID)) { found = i; break; }

				conversCtrl.RefreshToStartPosition();
				if (found != -1)
				{
					conversCtrl.SelectedIndex = found;
					conversCtrl.RefreshOnFirstVisibleAndScroll(found);
				}
			}
			else
			{
				conversCtrl.RefreshToStartPosition();
				conversCtrl.Focus();
			}
		}

		void menuItemExit_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Opens an empty editor for a new reply, clearing editorSMS so it is not treated as a
		/// draft; if the editor is already open, it only refocuses it.
		/// </summary>
		void menuItemReply_Click(object sender, EventArgs e)
		{
			HideGadgetWindows();

			if (!newSmsEditorVisible)	// if editor isn't open
			{
				editorSMS = null;
				OpenEditor("");
			}
			else
			{
				newSmsEditor.Focus();
				conversCtrl.Invalidate();
			}
		}

		/// <summary>
		/// A new reply needs a number. If the contact has none and the user cancels the chooser,
		/// nothing happens and the editor stays open. For a draft, recipients are flattened into
		/// address/name pairs: two recipients give [addr0, name0, addr1, name1] with count 2. The
		/// draft is deleted before the new message is sent.
		/// </summary>
		void menuItemSend_Click(object sender, EventArgs e)
		{
			if (editorSMS == null && myContact.DefaultPhoneNumber == "" && !EstablishSendNumber(Program.lang.send)) return;

			CloseEditor();

			if (editorSMS != null) //old message
			{
				int recipients = editorSMS.To.Count;
				string[] recipientsList = new string[recipients * 2];
				for (int i = 0; i < recipients; i++)
				{
					recipientsList[2 * i] = editorSMS.To[i].Address;
					recipientsList[2 * i + 1] = editorSMS.To[i].Name;
				}
				try { editorSMS.Delete(); }
				catch { /*occured by some emulator errors - this is the only way*/}
				SendSMS(recipientsList, recipients, newSmsEditor.Text);
			}
			else// new message
			{
				string[] recipientsList = { myContact.DefaultPhoneNumber, myContact.Name };
				SendSMS(recipientsList, 1, newSmsEditor.Text);
			}
		}

		void menuSimpleEdit_Click(object sender, EventArgs e)
		{
			MessageOrCall moc = conversCtrl.SelectedMessage;

			if (moc != null && moc.IsSMS && moc.SysObject != null)
			{
				SimpleEditForm form = new SimpleEditForm((moc.SysObject as SmsMessage).Body);
				form.Owner = this;
				form.ShowDialog();
				form.Dispose();
			}
		}

		/// <summary>
		/// Opens the system compose form with the selected SMS body and no recipient, leaving the
		/// choice of recipient to the user.
		/// </summary>
		void menuItemForward_Click(object sender, EventArgs e)
		{
			MessageOrCall moc = conversCtrl.SelectedMessage;

			if (moc != null && moc.IsSMS && moc.SysObject != null)
			{
				MessagingApplication.DisplayComposeForm(Program.outlook.SmsAccount.Name, "", "", (moc.SysObject as SmsMessage).Body);
			}
		}

		/// <summary>
		/// Opens the system compose form for this contact, carrying over any text in the inline
		/// editor and closing it. The compose form opens whether or not a number was chosen.
		/// </summary>
		void menuItemNew_Click(object sender, EventArgs e)
		{
			if (myContact.DefaultPhoneNumber == "") EstablishSendNumber(Program.lang.toManyRecip3d);
			if (newSmsEditorVisible)
			{
				MessagingApplication.DisplayComposeForm(Program.outlook.SmsAccount.Name, myContact.DefaultPhoneNumber, "", newSmsEditor.Text);
				CloseEditor();
			}
			else MessagingApplication.DisplayComposeForm(Program.outlook.SmsAccount.Name, myContact.DefaultPhoneNumber, "");
		}

		/// <summary>
		/// All four filter items and the Filter item itself share this handler; sender tells which
		/// was clicked, and Filter opens the filter dialog. Options are saved and the list
		/// refreshed only when the before and after values differ. Turning calls on also asks the
		/// owning MainContactForm to add call details, so Owner must be that form.
		/// </summary>
		void menuItemViewFilter_Click(object sender, EventArgs e)
		{
			bool incTks = GlobalOptions.includeTalks;
			int filter = GlobalOptions.smsViewFilter;

			if (sender.Equals(menuItemViewFilterAllMess)) { GlobalOptions.smsViewFilter.Value = (int)SmsFilter.ALL; }
			else if (sender.Equals(menuItemViewFilterFromMeMess)) { GlobalOptions.smsViewFilter.Value = (int)SmsFilter.FROM_ME_MSG; }
			else if (sender.Equals(menuItemViewFilterToMeMess)) { GlobalOptions.smsViewFilter.Value = (int)SmsFilter.TO_ME_MSG; }
			else if (sender.Equals(menuItemViewFilterIncludeTalks)) { GlobalOptions.includeTalks.Value = !GlobalOptions.includeTalks; }
			else if (sender.Equals(menuItemViewFilter))
			{
				ConversationFilter cf = new ConversationFilter();
				cf.Owner = this;
				cf.ShowDialog();
				cf.Dispose();
			}

			if (incTks != GlobalOptions.includeTalks || filter != GlobalOptions.smsViewFilter)
			{
				GlobalOptions.includeTalks.Save();
				GlobalOptions.smsViewFilter.Save();

				if (GlobalOptions.includeTalks)
					(Owner as BetterSMS.MainScreen.MainContactForm).myContacts.AddCallDetails();

				conversCtrl.RefreshAfterFilterChange();
			}
		}

		void menuItemDelete_Click(object sender, EventArgs e)
		{
			HideGadgetWindows();
			conversCtrl.DeleteSelected();
		}

		void menuItemSaveToDrafts_Click(object sender, EventArgs e)
		{
			SaveToDrafts();
		}

		/// <summary>
		/// Reached only from the popup, which adds this item only when a message in view is
		/// selected.
		/// </summary>
		void menuItemShowInOutlook_Click(object sender, EventArgs e)
		{
			MessageOrCall moc = conversCtrl.SelectedMessage;
			if (moc.IsMessage && moc.SysObject != null)
				MessagingApplication.DisplayMessage((InTheHand.WindowsMobile.PocketOutlook.Message)moc.SysObject);
		}
		
		void menuItemCancelMess_Click(object sender, EventArgs e)
		{
			HideGadgetWindows();
			CloseEditor();
		}

		/// <summary>
		/// Compares options before and after the dialog and picks the strongest refresh needed; a
		/// later check never lowers it. For example, a body font change (2) plus a scrollbar change
		/// (3) gives 3. Level 3 reopens the form for the same contact through a Retry close. An
		/// editor font change alone, with the editor open, gives 1.
		/// </summary>
		void menuItemOptions_Click(object sender, EventArgs e)
		{
			int oldConversBodyTxtSize = GlobalOptions.conversBodyTxtSize;
			int oldConversEditorTxtSize = GlobalOptions.conversEditorTxtSize;
			bool oldSysScrollbarValue = GlobalOptions.conversSysScrollbar;
			bool oldEditorScrollbarValue = GlobalOptions.editorScrollbar;
			bool oldShowGraphEmos = GlobalOptions.showGraphEmos;
			string oldColorScheme = GlobalOptions.colorScheme;

			AllOptionsFormSM afs = new AllOptionsFormSM();
			afs.Owner = this;
			afs.ShowDialog();
			afs.Dispose();

			int refreshLevel = 0;   //0-none, 1-refresh, 2-refresh to start (3-switch to and refresh)
			if (oldConversBodyTxtSize != GlobalOptions.conversBodyTxtSize)
			{
				ConversationItem.InitFonts();
				refreshLevel = refreshLevel < 2 ? 2 : refreshLevel;
			}
			if (oldColorScheme != GlobalOptions.colorScheme)
			{
				SahColorScheme.RefreshAndNotify();
				refreshLevel = refreshLevel < 2 ? 2 : refreshLevel;
			}
			if (oldEditorScrollbarValue != GlobalOptions.editorScrollbar || oldSysScrollbarValue != GlobalOptions.conversSysScrollbar)
				refreshLevel = refreshLevel < 3 ? 3 : refreshLevel;
			if (oldShowGraphEmos != GlobalOptions.showGraphEmos)
				refreshLevel = refreshLevel < 2 ? 2 : refreshLevel;
			if (oldConversEditorTxtSize != GlobalOptions.conversEditorTxtSize)
			{
				newSmsEditor.Font = new Font(FontFamily.GenericSansSerif, (int)GlobalOptions.conversEditorTxtSize, FontStyle.Regular);
				if (newSmsEditorVisible)
				{
					ResizeCtrls(true);
					refreshLevel = refreshLevel < 1 ? 1 : refreshLevel;
				}
			}

			switch (refreshLevel)
			{
				// Level 0 means no option that affects this form changed.
				default: return;
				case 1: Invalidate(); return;
				case 2: conversCtrl.RefreshToStartPosition(); return;
				case 3:
					this.myContactSwitchTo = this.myContact;
					this.DialogResult = DialogResult.Retry;
					Close();
					break;
			}
		}

		/// <summary>
		/// Shared by every my-text and emoticon entry; the clicked item's text is inserted only
		/// while the editor is shown.
		/// </summary>
		void menuItemMyText_Click(object sender, EventArgs e)
		{
			if (newSmsEditor.Visible) newSmsEditor.InserText((sender as MenuItem).Text);
		}

		void menuItemMyTextEdit_Click(object sender, EventArgs e)
		{
			MyTextEditForm mtef = new MyTextEditForm(Program.lang.myTexts);
			mtef.Owner = this;
			mtef.ShowDialog();
			mtef.Dispose();
			GlobalOptions.SaveMyText();	//save options
		}

		void menuItemEmoticEdit_Click(object sender, EventArgs e)
		{
			MyTextEditForm mtef = new MyTextEditForm(GlobalOptions.myEmotic);
			mtef.Owner = this;
			mtef.ShowDialog();
			mtef.Dispose();
			GlobalOptions.SaveEmotic();	//save options
		}

		/// <summary>
		/// Rebuilds both submenus from the current lists on every popup, skipping empty entries;
		/// the separator and Edit item are appended again at the end each time.
		/// </summary>
		void menuItemRightMMenu_SetEmosTexts()
		{
			//My text
			menuItemMyText.MenuItems.Clear();
			for (int i = 0; i < Program.lang.myTexts.Length; i++)
				if (Program.lang.myTexts[i].Length > 0)
				{
					MenuItem mi = new MenuItem();
					mi.Text = Program.lang.myTexts[i];
					mi.Click += new EventHandler(menuItemMyText_Click);
					menuItemMyText.MenuItems.Add(mi);
				}
			menuItemMyText.MenuItems.Add(menuItemSeparator1Emo);
			menuItemMyText.MenuItems.Add(menuItemMyTextEdit);
			//Emoticons
			menuItemEmotic.Enabled = true;
			menuItemEmotic.MenuItems.Clear();
			for (int i = 0; i < GlobalOptions.myEmotic.Length; i++)
				if (GlobalOptions.myEmotic[i].Length > 0)
				{
					MenuItem mi = new MenuItem();
					mi.Text = GlobalOptions.myEmotic[i];
					mi.Click += new EventHandler(menuItemMyText_Click);
					menuItemEmotic.MenuItems.Add(mi);
				}
			menuItemEmotic.MenuItems.Add(menuItemSeparator2Emo);
			menuItemEmotic.MenuItems.Add(menuItemEmoticEdit);
		}

		/// <summary>
		/// A dummy item is added and the loop removes count-1 items from the front, so only the
		/// dummy is left while the menu is rebuilt. For example, 4 items plus the dummy give 5, and
		/// 4 are removed. The new items are then added according to editor and list state, and the
		/// dummy is removed last.
		/// </summary>
		void menuItemRightMMenu_Popup(object sender, EventArgs e)
		{
			MenuItem miDummmy = new MenuItem();
			miDummmy.Text = "_dummy_";
			menuItemRightMMenu.MenuItems.Add(miDummmy);
			int count = menuItemRightMMenu.MenuItems.Count;
			for (int i = count - 1; i > 0; i--)
				menuItemRightMMenu.MenuItems.Remove(menuItemRightMMenu.MenuItems[0]);

			if (newSmsEditorVisible) menuItemRightMMenu.MenuItems.Add(menuItemCancelMess);

			// While the editor is open, Reply becomes Back to edit and appears only when the
			// editor lacks focus.
			if (newSmsEditorVisible)
			{
				if (!newSmsEditor.Focused)
				{
					menuItemReply.Text = Program.lang.backToEdit;
					menuItemRightMMenu.MenuItems.Add(menuItemReply);
				}
			}
			else
			{
				menuItemReply.Text = Program.lang.reply;
				menuItemRightMMenu.MenuItems.Add(menuItemReply);
			}
			menuItemRightMMenu.MenuItems.Add(menuItemNew);
			if (this.newSmsEditorVisible) menuItemRightMMenu.MenuItems.Add(menuItemSaveToDrafts);
			if (this.newSmsEditorVisible && newSmsEditor.Focused)
			{
				menuItemRightMMenu.MenuItems.Add(menuItemMyText);
				menuItemRightMMenu.MenuItems.Add(menuItemEmotic);
				menuItemRightMMenu_SetEmosTexts();
			}
			// Forward, Show in Outlook and Info need a selected message in view and focus on the
			// list.
			if (conversCtrl.IsSelectedMessageInView && conversCtrl.Focused)
			{
				MenuItem mi = new MenuItem();
				mi.Text = "-";
				menuItemRightMMenu.MenuItems.Add(mi);
				menuItemRightMMenu.MenuItems.Add(menuItemForward);
				menuItemRightMMenu.MenuItems.Add(menuItemShowInOutlook);
				menuItemRightMMenu.MenuItems.Add(menuItemInfo);
			}
			// Resetting the default number is offered only when there is one and the contact item
			// is known, so EstablishSendNumber can ask again.
			menuItemChangeDefaultNo.Enabled = myContact.DefaultPhoneNumber != "" &&
											  myContact.contactItemId != null;
			menuItemRightMMenu.MenuItems.Add(menuItemSeparator);
			menuItemRightMMenu.MenuItems.Add(menuItemViewFilter);
			menuItemRightMMenu.MenuItems.Add(menuItemTools);
			menuItemRightMMenu.MenuItems.Remove(miDummmy);

			menuItemViewFilterAllMess.Checked = GlobalOptions.smsViewFilter == (int)SmsFilter.ALL;
			menuItemViewFilterFromMeMess.Checked = GlobalOptions.smsViewFilter == (int)SmsFilter.FROM_ME_MSG;
			menuItemViewFilterToMeMess.Checked = GlobalOptions.smsViewFilter == (int)SmsFilter.TO_ME_MSG;
			menuItemViewFilterIncludeTalks.Checked = GlobalOptions.includeTalks;
			
			HideGadgetWindows();
		}

		/// <summary>
		/// Closes whichever overlays are open; used before actions that need the full form.
		/// </summary>
		void HideGadgetWindows()
		{
			if (firstTimeInfoCtrl != null && firstTimeInfoCtrl.Visible) InfoWindowCtrl_closeEventHandler(this, EventArgs.Empty);
			if (messageCalendarCtrl != null && messageCalendarCtrl.Visible) HideMessageCalendar();
			if (smsDescriptionCtrl.Visible) HideSmsDescription();
		}

		/// <summary>
		/// Clears the number, so the next send or save without a draft asks for one through
		/// EstablishSendNumber.
		/// </summary>
		void menuItemChangeDefaultNo_Click(object sender, EventArgs e)
		{
			myContact.DefaultPhoneNumber = "";
		}

		/// <summary>
		/// Any open editor text is kept as a draft before switching; without a target it acts like
		/// Dismiss.
		/// </summary>
		void menuItemSwitchTo_Click(object sender, EventArgs e)
		{
			if (myContactSwitchTo != null)
			{
				if (newSmsEditorVisible) SaveToDrafts();
				this.DialogResult = DialogResult.Retry;
				Close();
			}
			else menuItemCancel_Click(this, EventArgs.Empty);
		}

		/// <summary>
		/// Hides the announcement bar and restores mainMenu1; setting Menu first lets MenuReset
		/// rebuild the soft keys, which it skips while mainMenuSwitchTo is active.
		/// </summary>
		void menuItemCancel_Click(object sender, EventArgs e)
		{
			HideInfo();

			this.SuspendLayout();
			Menu = mainMenu1;
			MenuReset();
			this.ResumeLayout();
		}

		void menuItemExportToFile_Click(object sender, EventArgs e)
		{
			ArchiveForm af = new ArchiveForm((Owner as BetterSMS.MainScreen.MainContactForm).myContacts, myContact);
			af.Owner = this;
			af.ShowDialog();
			af.Dispose();
		}
		#endregion


		#region Utils, Functions
		/// <summary>
		/// The left soft key is Send when the editor has focus and Delete otherwise; the right key
		/// always opens the popup menu. Exceptions are swallowed.
		/// </summary>
		void MenuReset()
		{
			if (Menu.Equals(mainMenuSwitchTo)) return;

			try
			{
				mainMenu1.MenuItems.Clear();
				if (newSmsEditor.Focused) { mainMenu1.MenuItems.Add(menuItemSend); mainMenu1.MenuItems.Add(menuItemRightMMenu); }
				else { mainMenu1.MenuItems.Add(menuItemDelete); mainMenu1.MenuItems.Add(menuItemRightMMenu); }
			}
			catch { }
		}

		/// <summary>
		/// Lets the user pick one of the contact's phone or fax numbers and stores it as the
		/// default. It returns false when the contact cannot be loaded from contactItemId, or when
		/// the dialog is not confirmed. The dialog is disposed on every path.
		/// </summary>
		bool EstablishSendNumber(string title)
		{
			ChooseContactDialog chooseContact = new ChooseContactDialog();
			chooseContact.ChoosePropertyOnly = true;
			chooseContact.Owner = this;
			chooseContact.RequiredProperties = new ContactProperty[] { (ContactProperty)(PhoneNumberProperty.Home | 
																						 PhoneNumberProperty.Mobile | 
																						 PhoneNumberProperty.Work | 
																						 PhoneNumberProperty.OtherTelephone |
																						 PhoneNumberProperty.BusinessFax |
																						 PhoneNumberProperty.HomeFax
																				   	   ) };					
			try { chooseContact.SelectedContact = new Contact(myContact.contactItemId); }
			catch { chooseContact.Dispose(); return false; }
			if (chooseContact.SelectedContact == null) { chooseContact.Dispose(); return false; }

			chooseContact.Title = title;
			DialogResult result = chooseContact.ShowDialog();
			if (result == DialogResult.OK)
			{
				myContact.DefaultPhoneNumber = chooseContact.SelectedPropertyValue;
				chooseContact.Dispose();
				return true;
			}

			chooseContact.Dispose();
			return false;
		}

		/// <summary>
		/// The Unicode flag is passed only when Unicode SMS is enabled and the body has a Unicode
		/// character; a failed send is reported in a message box.
		/// </summary>
		static void SendSMS(string[] recipientList, int recipientCount, string body)
		{
			bool b = Mapi.SendSMSMR(recipientList, recipientCount, "", body, GlobalOptions.IsUnicodeSetForSMS() && Utils.hasUnicodeChar(body));

			if (!b) MessageBox.Show(Program.lang.unableToSend, Program.lang.send, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Empty text just closes the editor without saving. Otherwise the recipient handling
		/// matches menuItemSend_Click: it is replayed from the edited draft, or this contact's
		/// default number is used.
		/// </summary>
		void SaveToDrafts()
		{
			if (newSmsEditor.Text == "") { CloseEditor(); return; }
			if (editorSMS == null && myContact.DefaultPhoneNumber == "" && !EstablishSendNumber(Program.lang.saveToDrafts)) return;

			CloseEditor();

			if (editorSMS != null) //old message
			{
				int recipients = editorSMS.To.Count;
				string[] recipientsList = new string[recipients * 2];
				for (int i = 0; i < recipients; i++)
				{
					recipientsList[2 * i] = editorSMS.To[i].Address;
					recipientsList[2 * i + 1] = editorSMS.To[i].Name;
				}
				try { editorSMS.Delete(); }
				catch { /*occured by some emulator errors - this is the only way*/}
				SaveToDraftsInvokeWin32(recipientsList, recipients, newSmsEditor.Text);
			}
			else// new message
			{
				string[] recipientsList = { myContact.DefaultPhoneNumber, myContact.Name };
				SaveToDraftsInvokeWin32(recipientsList, 1, newSmsEditor.Text);
			}
		}

		static void SaveToDraftsInvokeWin32(string[] recipientList, int recipientCount, string body)
		{
			bool b = Mapi.SaveToDraftsMR(recipientList, recipientCount, "", body, GlobalOptions.IsUnicodeSetForSMS() && Utils.hasUnicodeChar(body));

			if (!b) MessageBox.Show(Program.lang.unableToSaveDrafts, Program.lang.saveToDrafts, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Lays the form out from the bottom up: info bar, then editor, then the list filling the
		/// rest. The info bar is 1.1 times the measured height of the form's Text; for example 14
		/// px gives 15. With a true argument the editor is first given all remaining space, its
		/// line count capped to leave the list its MinHeightView, and UpdateHeight sets its real
		/// height.
		/// </summary>
		void ResizeCtrls(bool editorUpdateHight)
		{
			Rectangle rect = this.ClientRectangle;

			// The first-time window is inset 15 px from each edge of the full client area.
			if (firstTimeInfoCtrl != null) firstTimeInfoCtrl.Bounds = new Rectangle(15, 15, rect.Width - 30, rect.Height - 30);

			int infoBarHeight = 0;
			if (infoBarCtrlVisible)
			{
				Graphics g = infoBarCtrl.CreateGraphics();
				infoBarHeight = (int)(g.MeasureString(this.Text, infoBarCtrl.Font).Height * 1.1);
				g.Dispose();

				infoBarCtrl.Bounds = new Rectangle(0, (rect.Height - infoBarHeight), rect.Width, infoBarHeight);
				rect.Height -= infoBarHeight;
			}

			if (newSmsEditorVisible)
			{
				if (editorUpdateHight)
				{
					newSmsEditor.Bounds = rect;
					int linesCount, resHeight;
					newSmsEditor.LinesForHeight(rect.Height - conversCtrl.MinHeightView, out linesCount, out resHeight);
					newSmsEditor.MaxLinesToShow = linesCount;
					newSmsEditor.UpdateHeight(true);
				}

				// Leaves a 1 px gap (2 on high DPI) above the editor, which OnPaint fills with a
				// black line.
				rect.Height = rect.Height - (newSmsEditor.Bounds.Height + (Program.isHiDpi ? 2 : 1));
			}
			conversCtrl.Bounds = new Rectangle(0, 0, rect.Width, rect.Height);
			// The calendar covers the whole client area, not the space left over by the list.
			messageCalendarCtrl.SizeSet(ClientSize);
		}

		/// <summary>
		/// Attaches the list handlers when on is true and detaches them otherwise; a reply
		/// requested from the list goes through the same path as the Reply menu item.
		/// </summary>
		void ConversCtrl2FormNotification(bool on)
		{
			if (on)
			{
				conversCtrl.ReplySelected += new EventHandler(menuItemReply_Click);
				conversCtrl.EndOfListArrowDown += new EventHandler(conversCtrl_EndOfListArrowDown);
				conversCtrl.SMSSelected += new EventHandler(conversCtrl_SMSSelected);
				conversCtrl.CalendarRqst += new EventHandler(conversCtrl_CalendarRqst);
				conversCtrl.ListInvalid += new EventHandler(conversCtrl_ListInvalid);
				conversCtrl.GotFocus += new EventHandler(conversCtrl_GotFocus);
				conversCtrl.ViewsValidEventHandler += new EventHandler(conversCtrl_ViewsValidEventHandler);
				conversCtrl.SelectedIndexChanged += new EventHandler(conversCtrl_SelectedIndexChanged);
			}
			else
			{
				conversCtrl.ReplySelected -= new EventHandler(menuItemReply_Click);
				conversCtrl.EndOfListArrowDown -= new EventHandler(conversCtrl_EndOfListArrowDown);
				conversCtrl.SMSSelected -= new EventHandler(conversCtrl_SMSSelected);
				conversCtrl.CalendarRqst -= new EventHandler(conversCtrl_CalendarRqst);
				conversCtrl.ListInvalid -= new EventHandler(conversCtrl_ListInvalid);
				conversCtrl.GotFocus -= new EventHandler(conversCtrl_GotFocus);
				conversCtrl.SelectedIndexChanged -= new EventHandler(conversCtrl_SelectedIndexChanged);
				conversCtrl.ViewsValidEventHandler -= new EventHandler(conversCtrl_ViewsValidEventHandler);
			}
		}

		void conversCtrl_SelectedIndexChanged(object sender, EventArgs ea)
		{
		}

		void conversCtrl_ViewsValidEventHandler(object sender, EventArgs ea)
		{
		}

		/// <summary>
		/// With the editor open, pressing down past the last item moves focus into the editor.
		/// </summary>
		void conversCtrl_EndOfListArrowDown(object sender, EventArgs e)
		{
			if (!newSmsEditorVisible) return;
			menuItemReply_Click(sender, e);
		}

		/// <summary>
		/// A draft opens in the editor for further editing, remembered in editorSMS so send or save
		/// replaces it; any other item, or a draft while the editor is open, shows its description.
		/// </summary>
		void conversCtrl_SMSSelected(object sender, EventArgs e)
		{
			MessageOrCall moc = conversCtrl.SelectedMessageInView;
			if (moc == null) return;
			if (moc.AppMessFolderType == AppMessType.DRAFTS && !newSmsEditorVisible)
			{
				editorSMS = (SmsMessage)moc.SysObject;
				OpenEditor(editorSMS.Body);
			}
			else conversCtrl_ShowDescription(this, EventArgs.Empty);
		}

		/// <summary>
		/// The calendar was built from the list items at opening time, so a list change closes it
		/// and tells the user why.
		/// </summary>
		void conversCtrl_ListInvalid(object sender, EventArgs e)
		{
			if (messageCalendarCtrl.Visible)
			{
				this.HideMessageCalendar();
				this.ShowInfo(Program.lang.listHasChanged);
				this.HideInfoAfterTime(4000);
			}
		}

		void conversCtrl_GotFocus(object sender, EventArgs e)
		{
			MenuReset();
		}
		#endregion


		#region Events
		/// <summary>
		/// The edit control reports through the form's WM_COMMAND. lparam is the sending window's
		/// handle and the high word of wparam is the notification code. On EN_CHANGE the editor
		/// refreshes its status text.
		/// </summary>
		protected override void OnCommand( IntPtr hWnd, uint wparam, int lparam )
		{
			// in case that control notifies form by parent window or it's a standard button
			if ((IntPtr)lparam == newSmsEditor.hwndEdit)
			{
				if (Utils.GetHiWord((int)wparam) == Win32.Win32Window.EN_CHANGE) newSmsEditor.UpdateStatusTxt();
			}

			base.OnCommand(hWnd, wparam, lparam);
		}

		/// <summary>
		/// Back is always consumed here. With the editor focused, the event is flagged with
		/// repressVK_BACK for BaseForm2 to act on.
		/// </summary>
		protected override void OnBackKeyPress(object sender, KeyPressEventArgsEx e)
		{
			if (newSmsEditor != null && newSmsEditor.Focused)
			{
				e.Handled = true;
				e.repressVK_BACK = true;
			}
			else
			{
				e.Handled = true;
			}

			base.OnBackKeyPress(sender, e);
		}

		/// <summary>
		/// Releasing Back outside the editor closes the form; OnClosing may cancel that to close an
		/// overlay, so each press removes one overlay.
		/// </summary>
		protected override void OnBackKeyPressUp(object sender, KeyPressEventArgsEx e)
		{
			if (newSmsEditor != null && newSmsEditor.Focused)
			{
				e.Handled = true;
				e.repressVK_BACK = true;
			}
			else
			{
				e.Handled = true;
				Close();
			}

			base.OnBackKeyPressUp(sender, e);
		}

		/// <summary>
		/// wparam carries the edit control's device context; the editor's text and background
		/// colours are set on it, and its brush handle is returned to paint the background.
		/// </summary>
		protected override int OnCTLCOLOREDIT(IntPtr hWnd, uint msg, uint wparam, int lparam)
		{
			Win32.Win32Window.SetBkColor((IntPtr)(long)wparam, NewSMSTxtBox.bkgBrushColor);
			Win32.Win32Window.SetTextColor((IntPtr)(long)wparam, NewSMSTxtBox.textColor);
			
			return NewSMSTxtBox.bkgBrush;
		}

		/// <summary>
		/// An open editor is saved to Drafts on close, then every handler attached in the
		/// constructor except DaySelected is detached and the timer is stopped.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			if (this.newSmsEditorVisible) SaveToDrafts();

			ConversCtrl2FormNotification(false);
			NewSmsEditor2FormNotification(false);
			MyContactCollection.NewSMSRecieved -= new MOCInsertedHandler(MyContactCollection_NewSMSRecieved);

			timerInfoWindow.Tick -= new EventHandler(this.timer_tick_hide);
			timerInfoWindow.Enabled = false;

			base.OnClosed(e);
		}

		/// <summary>
		/// Resize can fire before the list and editor exist during construction, so layout waits
		/// until both are created.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if (this.conversCtrl != null && this.newSmsEditor != null) ResizeCtrls(true);
			base.OnResize(e);
		}

		/// <summary>
		/// Draws the separator line in the gap ResizeCtrls leaves above the editor, heightMul
		/// pixels thick.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			int heightMul = Program.isHiDpi ? 2 : 1;

			if (newSmsEditorVisible)
				e.Graphics.FillRectangle(Brushes.Black, 0, newSmsEditor.Bounds.Y - heightMul, newSmsEditor.Bounds.Width, heightMul);

			base.OnPaint(e);
		}

		/// <summary>
		/// Any open overlay cancels the close and is closed instead. They are checked in order:
		/// description, calendar, first-time help.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (smsDescriptionCtrl.Visible)
			{
				this.HideSmsDescription();
				e.Cancel = true;
				base.OnClosing(e);
				return;
			}

			if (messageCalendarCtrl.Visible)
			{
				HideMessageCalendar();
				e.Cancel = true;
				base.OnClosing(e);
				return;
			}

			if (firstTimeInfoCtrl != null && firstTimeInfoCtrl.Visible)
			{
				this.InfoWindowCtrl_closeEventHandler(this, EventArgs.Empty);
				e.Cancel = true;
				base.OnClosing(e);
				return;
			}
			
			base.OnClosing(e);
		}
		#endregion


		#region Windows Form Designer
		/// <summary>
		/// The editor is disposed here explicitly because it is not in components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			if (newSmsEditor != null)
			{
				newSmsEditor.Dispose();
				newSmsEditor = null;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Hides the base Invalidate to repaint every child as well; calls made through a Control
		/// or Form reference still reach the base method only.
		/// </summary>
		public new void Invalidate()
		{
			foreach (Control ctrl in this.Controls)
				ctrl.Invalidate();

			base.Invalidate();
		}

		/// <summary>
		/// With auto rotation on, the G-sensor runs only while this form is active.
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
		{
			if (GlobalOptions.autoRotation) Sensors.GSensor.Off();
			base.OnDeactivate(e);
		}

		/// <summary>
		/// Also clears pending notifications; when calls are shown and the owner's AddCallDetails
		/// returns true, the list is refreshed to its start.
		/// </summary>
		private void ConversationForm_Activated(object sender, EventArgs e)
		{
			if (GlobalOptions.autoRotation) Sensors.GSensor.On();
			Notifications.NotifMain.Clear();

			if (GlobalOptions.includeTalks
				&& (Owner as BetterSMS.MainScreen.MainContactForm).myContacts.AddCallDetails())
					conversCtrl.RefreshToStartPosition();
		}

		/// <summary>
		/// Public entry that opens or refocuses the reply editor, the same as the Reply menu item.
		/// </summary>
		public void ReplyRqstProc()
		{
			menuItemReply_Click(this, EventArgs.Empty);
		}

		/// <summary>
		/// Expects an EventArgsO whose obj is a MyContact. It brings the window forward, then
		/// replies if that contact is the current one. For another contact it saves any open editor
		/// text as a draft and switches to that contact with a Retry close.
		/// </summary>
		void ReplyRqstProc(object sender, EventArgs ea)
		{
			Win32.Win32Window.SetForegroundWindow(this.Handle);
			EventArgsO e = (EventArgsO)ea;
			MyContact mc = (MyContact)e.obj;
			if (mc.Equals(myContact))	// current conversation, handle it
				menuItemReply_Click(this, EventArgs.Empty);
			else
			{
				if (newSmsEditorVisible) SaveToDrafts();
				this.myContactSwitchTo = mc;
				this.DialogResult = DialogResult.Retry;
				Close();
			}
		}

		/// <summary>
		/// The first contact in mcList decides: messages for this conversation are ignored.
		/// Otherwise the info bar stays up with no hide timer, and the switch-to menu replaces the
		/// normal one until Switch or Dismiss.
		/// </summary>
		void MyContactCollection_NewSMSRecieved(MessageOrCall moc, System.Collections.Generic.List<MyContact> mcList)
		{
			if (mcList[0].Equals(myContact)) { return; }
			this.myContactSwitchTo = mcList[0];
			string msg = Program.lang.newMessageFrom + " " + myContactSwitchTo.Name;
			ShowInfo(msg);
			this.SuspendLayout();
			Menu = mainMenuSwitchTo;
			this.ResumeLayout();
		}

		/// <summary>
		/// The calendar passes the chosen day as sender, not itself.
		/// </summary>
		private void messageCalendarCtrl_DaySelected(object sender, System.EventArgs e)
		{
			conversCtrl.RefreshToDate((System.DateTime)sender);
		}

		/// <summary>
		/// Creates both menus and every menu item with texts from Program.lang. The right menu's
		/// contents are rebuilt on each popup and mainMenu1's soft keys by MenuReset, so the
		/// structure here is only a starting point. AutoScaleMode None leaves all sizing to
		/// ResizeCtrls.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemDelete = new System.Windows.Forms.MenuItem();
			this.menuItemRightMMenu = new System.Windows.Forms.MenuItem();
			this.menuItemCancelMess = new System.Windows.Forms.MenuItem();
			this.menuItemReply = new System.Windows.Forms.MenuItem();
			this.menuItemNew = new System.Windows.Forms.MenuItem();
			this.menuItemForward = new System.Windows.Forms.MenuItem();
			this.menuItemSaveToDrafts = new System.Windows.Forms.MenuItem();
			this.menuItemShowInOutlook = new System.Windows.Forms.MenuItem();
			this.menuItemChangeDefaultNo = new System.Windows.Forms.MenuItem();
			this.menuItemViewFilter = new System.Windows.Forms.MenuItem();
			this.menuItemViewFilterAllMess = new System.Windows.Forms.MenuItem();
			this.menuItemViewFilterFromMeMess = new System.Windows.Forms.MenuItem();
			this.menuItemViewFilterToMeMess = new System.Windows.Forms.MenuItem();
			this.menuItemViewFilterIncludeTalks = new System.Windows.Forms.MenuItem();
			this.menuItemViewFilterSeparator = new System.Windows.Forms.MenuItem();
			this.menuItemTools = new System.Windows.Forms.MenuItem();
			this.menuItemExportToFile = new System.Windows.Forms.MenuItem();
			this.menuItemOptions = new System.Windows.Forms.MenuItem();
			this.menuItemSend = new System.Windows.Forms.MenuItem();
			this.menuItemMyText = new System.Windows.Forms.MenuItem();
			this.menuItemEmotic = new System.Windows.Forms.MenuItem();
			this.menuItemMyTextEdit = new System.Windows.Forms.MenuItem();
			this.menuItemEmoticEdit = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator2 = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator1Emo = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator2Emo = new System.Windows.Forms.MenuItem();
			this.menuItemInfo = new System.Windows.Forms.MenuItem();
			this.menuItemSearch = new System.Windows.Forms.MenuItem();
			this.menuItemCalendarJump = new System.Windows.Forms.MenuItem();
			this.mainMenuSwitchTo = new System.Windows.Forms.MainMenu();
			this.menuItemSwitchTo = new System.Windows.Forms.MenuItem();
			this.menuItemSwitchToDismiss = new System.Windows.Forms.MenuItem();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItemDelete);
			this.mainMenu1.MenuItems.Add(this.menuItemRightMMenu);
			this.menuItemRightMMenu.MenuItems.Add(this.menuItemCancelMess);
			this.menuItemTools.MenuItems.Add(this.menuItemChangeDefaultNo);
			this.menuItemTools.MenuItems.Add(this.menuItemCalendarJump);
			this.menuItemTools.MenuItems.Add(this.menuItemSeparator2);
			this.menuItemTools.MenuItems.Add(this.menuItemSearch);
			this.menuItemTools.MenuItems.Add(this.menuItemExportToFile);
			this.menuItemTools.MenuItems.Add(this.menuItemOptions);
			this.menuItemViewFilter.MenuItems.Add(this.menuItemViewFilterAllMess);
			this.menuItemViewFilter.MenuItems.Add(this.menuItemViewFilterFromMeMess);
			this.menuItemViewFilter.MenuItems.Add(this.menuItemViewFilterToMeMess);
			this.menuItemViewFilter.MenuItems.Add(this.menuItemViewFilterSeparator);
			this.menuItemViewFilter.MenuItems.Add(this.menuItemViewFilterIncludeTalks);
			// 
			// mainMenuSwitchTo
			// 
			this.mainMenuSwitchTo.MenuItems.Add(this.menuItemSwitchTo);
			this.mainMenuSwitchTo.MenuItems.Add(this.menuItemSwitchToDismiss);
			// 
			// menu items
			// 
			this.menuItemSearch.Text = Program.lang.search_3d;
			this.menuItemSearch.Click += new System.EventHandler(this.menuItemSearch_Click);
			this.menuItemInfo.Text = Program.lang.messageInfo;
			this.menuItemInfo.Click += new System.EventHandler(this.conversCtrl_ShowDescription);
			this.menuItemDelete.Text = Program.lang.delete;
			this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
			this.menuItemRightMMenu.Text = " " + Program.lang.menu + " ";
			this.menuItemRightMMenu.Popup += new System.EventHandler(this.menuItemRightMMenu_Popup);
			this.menuItemCancelMess.Text = Program.lang.cancelMess;
			this.menuItemCancelMess.Click += new System.EventHandler(this.menuItemCancelMess_Click);
			this.menuItemReply.Text = Program.lang.reply;
			this.menuItemReply.Click += new System.EventHandler(this.menuItemReply_Click);
			this.menuItemNew.Text = Program.lang.toManyRecip3d;
			this.menuItemNew.Click += new System.EventHandler(this.menuItemNew_Click);
			this.menuItemForward.Text = Program.lang.forward;
			this.menuItemForward.Click += new System.EventHandler(this.menuItemForward_Click);
			this.menuItemSaveToDrafts.Text = Program.lang.saveToDrafts;
			this.menuItemSaveToDrafts.Click += new System.EventHandler(this.menuItemSaveToDrafts_Click);
			this.menuItemShowInOutlook.Text = Program.lang.showInOutlook;
			this.menuItemShowInOutlook.Click += new System.EventHandler(this.menuItemShowInOutlook_Click);
			this.menuItemChangeDefaultNo.Text = Program.lang.resetDefNo;
			this.menuItemChangeDefaultNo.Click += new System.EventHandler(this.menuItemChangeDefaultNo_Click);
			this.menuItemViewFilter.Text = Program.lang.filter;
			this.menuItemViewFilter.Click += new System.EventHandler(this.menuItemViewFilter_Click);
			this.menuItemViewFilterAllMess.Text = Program.lang.allMessages;
			this.menuItemViewFilterAllMess.Click += new System.EventHandler(this.menuItemViewFilter_Click);
			this.menuItemViewFilterFromMeMess.Text = Program.lang.onlyFromMe;
			this.menuItemViewFilterFromMeMess.Click += new System.EventHandler(this.menuItemViewFilter_Click);
			this.menuItemViewFilterToMeMess.Text = Program.lang.onlyToMe;
			this.menuItemViewFilterToMeMess.Click += new System.EventHandler(this.menuItemViewFilter_Click);
			this.menuItemViewFilterIncludeTalks.Text = Program.lang.talks;
			this.menuItemViewFilterIncludeTalks.Click += new System.EventHandler(this.menuItemViewFilter_Click);
			this.menuItemViewFilterSeparator.Text = "-";
			this.menuItemTools.Text = Program.lang.tools;
			this.menuItemSwitchTo.Text = Program.lang.switchTo;
			this.menuItemSwitchTo.Click += new System.EventHandler(this.menuItemSwitchTo_Click);
			this.menuItemSwitchToDismiss.Text = Program.lang.dismiss;
			this.menuItemSwitchToDismiss.Click += new System.EventHandler(this.menuItemCancel_Click);
			this.menuItemExportToFile.Text = Program.lang.export3d;
			this.menuItemExportToFile.Click += new System.EventHandler(this.menuItemExportToFile_Click);
			this.menuItemOptions.Text = Program.lang.options3d;
			this.menuItemOptions.Click += new System.EventHandler(this.menuItemOptions_Click);
			this.menuItemSend.Text = Program.lang.send;
			this.menuItemSend.Click += new System.EventHandler(this.menuItemSend_Click);
			this.menuItemMyText.Text = Program.lang.myText;
			this.menuItemEmotic.Text = Program.lang.emoticon;
			this.menuItemMyTextEdit.Text = Program.lang.edit3d;
			this.menuItemMyTextEdit.Click += new System.EventHandler(this.menuItemMyTextEdit_Click);
			this.menuItemEmoticEdit.Text = Program.lang.edit3d;
			this.menuItemEmoticEdit.Click += new System.EventHandler(this.menuItemEmoticEdit_Click);
			this.menuItemCalendarJump.Text = Program.lang.goToDay;
			this.menuItemCalendarJump.Click += new System.EventHandler(this.conversCtrl_CalendarRqst);
			this.menuItemSeparator.Text = "-";
			this.menuItemSeparator2.Text = "-";
			this.menuItemSeparator1Emo.Text = "-";
			this.menuItemSeparator2Emo.Text = "-";
			// 
			// ConversationForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
			this.Menu = this.mainMenu1;
			this.Name = "ConversationForm";
			this.Text = "Conversation";
			this.Activated += new System.EventHandler(this.ConversationForm_Activated);
		}
		#endregion
	} 	// class ConversationForm
} 		// namespace BetterSMS
