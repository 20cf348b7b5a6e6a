using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BetterSMS.ConversationScreen;
using BetterSMS.MainScreen;
using InTheHand.WindowsMobile.PocketOutlook;
using Xunit;
using Message = System.Windows.Forms.Message;

namespace BetterSMS.Tests
{
    /// <summary>
    /// The conversation screen, opened over the main screen as the program opens it, on the
    /// phone's data, driven through its menu items and keys.
    /// </summary>
    [Collection("Phone")]
    public class ConversationTests : IDisposable
    {
        /// <summary>
        /// Both numbers belong to contacts in Data, but only Anna has messages there; John's arrive
        /// only through Phone.Incoming, which makes him the other contact in the new-message tests.
        /// </summary>
        const string Anna = "+48601234567", John = "+447700900123";

        /// <summary>
        /// Anna's conversation has three SMS: two received and one sent between them. The first two
        /// fall on the same day and the third on a later day, which the go-to-day test counts.
        /// </summary>
        const string Data = @"
  <contact id='1' fileAs='Nowak, Anna'><property name='MobileTelephoneNumber'>" + Anna + @"</property></contact>
  <contact id='2' fileAs='Smith, John'><property name='MobileTelephoneNumber'>" + John + @"</property></contact>
  <sms id='1' folder='Inbox' received='2026-12-01T08:15:00' lastModified='2026-12-01T08:15:00' read='true'>
    <from address='" + Anna + @"' name='Nowak, Anna' /><body>Are we still on for Saturday?</body></sms>
  <sms id='2' folder='Sent Items' received='2026-12-01T08:21:00' lastModified='2026-12-01T08:21:00' read='true' flags='32'>
    <to address='" + Anna + @"' name='Nowak, Anna' /><body>Yes, 7 pm at the station.</body></sms>
  <sms id='3' folder='Inbox' received='2026-12-05T12:40:00' lastModified='2026-12-05T12:40:00' read='true'>
    <from address='" + Anna + @"' name='Nowak, Anna' /><body>Thanks for Saturday</body></sms>";

        /// <summary>
        /// Used by Field, so that private and protected fields of a form or control can be read.
        /// </summary>
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// Calling the protected WndProc directly handles a message at once, without the message
        /// queue.
        /// </summary>
        static readonly MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Type msgType = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
        /// <summary>
        /// The internal XplatUI.PostMessage, picked out by its exact parameter types; Back uses it
        /// to queue keys instead of handling them at once.
        /// </summary>
        static readonly MethodInfo postMessage = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI")
            .GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);

        MainContactForm main;
        /// <summary>
        /// Both fields are assigned inside Open, so Dispose checks them for null in case Open
        /// failed partway.
        /// </summary>
        ConversationForm form;

        /// <summary>
        /// Starts the main screen on the data and opens the contact's conversation as it does.
        /// </summary>
        void Open(string data, string contact)
        {
            // Must come before Phone.Run, because the main screen reads this data when it is
            // built.
            Phone.Data(data);
            Phone.Run(delegate
            {
                Phone.InitGlobals();
                // Loaded first, so the values set below override whatever the registry held.
                GlobalOptions.LoadFromRegistry();
                GlobalOptions.firstTimeMain.Value = false;
                GlobalOptions.firstTimeConversation.Value = false;
                // With the delete warning off, no extra message box stops a test; the delete test
                // turns it back on after Open.
                GlobalOptions.warnMessDeleting.Value = false;
                GlobalOptions.smsViewFilter.Value = (int)SmsFilter.ALL;
                // All messages and calls are listed, so Shown sees all three SMS and the go-to-day
                // test can select the call.
                GlobalOptions.includeTalks.Value = true;
                main = new MainContactForm();
                // First throws if no contact has this name, so the name must match the fileAs in
                // the data.
                MyContact mc = main.myContacts.First(c => c.Name == contact);
                mc.SetFilteredListForThis();
                form = new ConversationForm(main, mc, false);
                // Show rather than ShowDialog, so Phone.Run returns and the test can go on driving
                // the form.
                form.Show();
            });
        }

        public void Dispose()
        {
            // Fetched by reflection before the forms close, so its Enabled flag can be polled
            // after Phone.Run returns.
            Timer unread = (Timer)typeof(UnreadProcessor).GetField("timer", Members).GetValue(null);
            Phone.Run(delegate
            {
                if (form != null)
                {
                    form.Close();
                    form.Dispose();
                }
                if (main != null)
                {
                    main.Close();
                    main.Dispose();
                }
            });
            // Messages left unread were queued to be marked read in this phone's data.
            Phone.WaitFor(() => !unread.Enabled);
        }

        static T Field<T>(object o, string name)
        {
            // GetField returns null for an unknown name, so a misspelt field fails here with a
            // NullReferenceException; private fields declared on a base class are not found,
            // because only the runtime type is searched.
            return (T)o.GetType().GetField(name, Members).GetValue(o);
        }

        static string Lang(string name)
        {
            // The text is read from the phone's current LocalString, so the assertions hold in
            // whichever language it uses.
            return (string)typeof(LocalString).GetField(name).GetValue(Phone.Lang);
        }

        void Click(string menuItem)
        {
            // PerformClick runs the handler before returning, so this suits only items that open
            // no modal window; those go through Modal or Phone.Post.
            Phone.Run(() => Field<MenuItem>(form, menuItem).PerformClick());
        }

        /// <summary>
        /// A key or a typed character on the control, as the phone delivers them.
        /// </summary>
        static void Key(Control c, Keys key, int msg = 0x0100)
        {
            Phone.Run(delegate
            {
                // The lParam of 1 is a repeat count of one, as a single key press carries.
                Message m = Message.Create(c.Handle, msg, (IntPtr)key, (IntPtr)1);
                // A key-down goes through PreProcessMessage first, so ProcessCmdKey can take it,
                // as when Enter runs a StandInForm's Accept or Escape closes it; it reaches
                // WndProc only when nothing took it. A typed character goes straight to WndProc.
                if (msg != 0x0100 || !c.PreProcessMessage(ref m))
                    wndProc.Invoke(c, new object[] { m });
            });
        }

        /// <summary>
        /// The phone's Back key pressed and released in the control, queued as the phone queues it.
        /// </summary>
        static void Back(Control c)
        {
            // Key-down and key-up of Escape are posted one after the other and handled later by
            // the message loop, so callers wait for the effect with Phone.WaitFor.
            foreach (int msg in new[] { 0x0100, 0x0101 })
                Phone.Run(() => postMessage.Invoke(null, new object[] { c.Handle, Enum.ToObject(msgType, msg), (IntPtr)Keys.Escape, (IntPtr)1 }));
        }

        static void Type(Control c, string text)
        {
            // Each character goes as WM_CHAR with its code as wParam, e.g. '!' as 33; no key-down
            // is sent, so ProcessCmdKey never sees these.
            foreach (char ch in text)
                Key(c, (Keys)ch, 0x0102);
        }

        /// <summary>
        /// Clicks a menu item that opens a modal window, and answers the window.
        /// </summary>
        static void Modal(object owner, string menuItem, string window, DialogResult answer)
        {
            // The click blocks in the modal window's ShowDialog, so it is posted, and done turns
            // true once the click handler has returned.
            Func<bool> done = Phone.Post(() => Field<MenuItem>(owner, menuItem).PerformClick());
            Form f = Phone.Window(window);
            // Setting DialogResult closes a modal window and lets ShowDialog return that answer to
            // the handler.
            Phone.Run(() => f.DialogResult = answer);
            Assert.True(Phone.WaitFor(done));
        }

        ConversationCtrl List
        {
            // Read afresh on each use, so it follows the form's current list control.
            get { return Field<ConversationCtrl>(form, "conversCtrl"); }
        }

        TextBox Editor
        {
            // Single throws unless the form holds exactly one TextBox among its own controls; it
            // is found while hidden too, which is why tests check Visible separately.
            get { return Phone.Run(() => form.Controls.OfType<TextBox>().Single()); }
        }

        /// <summary>
        /// The conversation's messages as the list holds them: folder kind and text.
        /// </summary>
        List<string> Shown()
        {
            // Calls are left out; each message is its folder kind and its body read again from the
            // store, e.g. "SENT Yes, 7 pm at the station.", in the list's order.
            return Phone.Run(() => List.Items.Where(m => m.IsSMS)
                .Select(m => m.AppMessFolderType + " " + new SmsMessage(m.ItemID).Body).ToList());
        }

        string Selected()
        {
            // Throws when nothing is selected or when the selected item is a call, since a call's
            // object is no SmsMessage.
            return Phone.Run(() => ((SmsMessage)List.Items[List.SelectedIndex].SysObject).Body);
        }

        void Select(string body)
        {
            // FindIndex gives -1 when no message has this body, which leaves nothing selected.
            Phone.Run(() => List.SelectedIndex = List.Items.FindIndex(m => m.IsSMS && ((SmsMessage)m.SysObject).Body == body));
        }

        [Fact]
        public void DraftIsSavedReopenedInTheEditorAndSentInItsPlace()
        {
            Open(Data, "Nowak, Anna");
            // Opens the editor under the list; Editor finds it.
            Click("menuItemReply");
            Phone.Run(() => Editor.Text = "Running late");
            // Saving hides the editor and puts the text in the list as a draft, which comes in
            // only after a while, hence the wait.
            Click("menuItemSaveToDrafts");
            Assert.True(Phone.WaitFor(() => Shown().Contains("DRAFTS Running late")));
            Assert.False(Phone.Run(() => Editor.Visible));

            // The draft is the newest message, just above the reply bar.
            Key(List, Keys.Up);
            // Enter on a draft opens it in the editor with its text.
            Key(List, Keys.Return);
            Assert.Equal("Running late", Phone.Run(() => Editor.Visible ? Editor.Text : null));

            Phone.Run(() => Editor.Text = "Running late, sorry");
            // The sent message takes the draft's place: it appears as sent and the draft is gone.
            Click("menuItemSend");
            Assert.True(Phone.WaitFor(() => Shown().Contains("SENT Running late, sorry")));
            Assert.DoesNotContain("DRAFTS Running late", Shown());
        }

        [Fact]
        public void DeletingRemovesTheMessageAfterTheWarningIsAnswered()
        {
            Open(Data, "Nowak, Anna");
            // Set after Open, which turned the warning off, so Delete now asks first.
            GlobalOptions.warnMessDeleting.Value = true;
            Select("Yes, 7 pm at the station.");
            Modal(form, "menuItemDelete", "MessageBoxForm", DialogResult.No);
            Assert.Contains("SENT Yes, 7 pm at the station.", Shown());

            Modal(form, "menuItemDelete", "MessageBoxForm", DialogResult.Yes);
            Assert.True(Phone.WaitFor(() => !Shown().Contains("SENT Yes, 7 pm at the station.")));
            // Only the two received messages are left.
            Assert.Equal(2, Shown().Count);
        }

        [Fact]
        public void FilterShowsOnlySentOrOnlyReceivedMessages()
        {
            Open(Data, "Nowak, Anna");
            // Only the one sent message remains.
            Click("menuItemViewFilterFromMeMess");
            Assert.Equal(new[] { "SENT Yes, 7 pm at the station." }, Shown());

            // The right key steps on to the next filter and keeps it.
            Key(List, Keys.Right);
            Assert.Equal(new[] { "RECEIVED Are we still on for Saturday?", "RECEIVED Thanks for Saturday" }, Shown());
            // The filter chosen with the key is stored in the global option too.
            Assert.Equal((int)SmsFilter.TO_ME_MSG, (int)GlobalOptions.smsViewFilter);

            Key(List, Keys.Right);
            // A second step brings back all three messages.
            Assert.Equal(3, Shown().Count);
        }

        [Fact]
        public void ExportWritesTheConversation()
        {
            Open(Data, "Nowak, Anna");
            // Export opens its own modal window, so the click is posted and that window is driven
            // below.
            Func<bool> done = Phone.Post(() => Field<MenuItem>(form, "menuItemExportToFile").PerformClick());
            // The export item shows a message box on top, answered with OK.
            Modal(Phone.Window("ArchiveForm"), "menuItemExport", "MessageBoxForm", DialogResult.OK);
            Assert.True(Phone.WaitFor(done));
            string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Single also checks that exactly one file of Anna's conversation was written to the
            // home folder.
            string file = Directory.GetFiles(home, "Nowak, Anna *.txt").Single();
            string text = File.ReadAllText(file);
            // Deleted before the asserts, so the file does not stay behind when they fail.
            File.Delete(file);
            Assert.Contains("Are we still on for Saturday?", text);
            Assert.Contains("Yes, 7 pm at the station.", text);
        }

        [Fact]
        public void MessageFromAnotherContactRaisesTheNewMessageBar()
        {
            Open(Data, "Nowak, Anna");
            InfoBarCtrl bar = Field<InfoBarCtrl>(form, "infoBarCtrl");
            // A message from the open conversation's contact joins the list and raises no bar.
            Phone.Incoming(Anna, "On my way");
            Assert.True(Phone.WaitFor(() => Shown().Contains("NEW_RECEIVED On my way")));
            Assert.False(Phone.Run(() => bar.Visible));

            Phone.Incoming(John, "Free tonight?");
            Assert.True(Phone.WaitFor(() => bar.Visible));
            Assert.Equal(Lang("newMessageFrom") + " Smith, John", Phone.Run(() => bar.Text));
            // While the bar shows, the soft keys offer switching to that contact.
            Assert.Same(Field<MainMenu>(form, "mainMenuSwitchTo"), Phone.Run(() => form.Menu));

            // Dismissing hides the bar and brings back the usual menu.
            Click("menuItemSwitchToDismiss");
            Assert.False(Phone.Run(() => bar.Visible));
            Assert.Same(Field<MainMenu>(form, "mainMenu1"), Phone.Run(() => form.Menu));

            // Switching keeps the unsent text as a draft.
            Phone.Incoming(John, "Hello?");
            Assert.True(Phone.WaitFor(() => bar.Visible));
            Click("menuItemReply");
            Phone.Run(() => Editor.Text = "Call you later");
            Click("menuItemSwitchTo");
            // Switching closes the conversation with Retry and leaves the contact to switch to for
            // the caller; both are read outside Phone.Run.
            Assert.Equal(DialogResult.Retry, form.DialogResult);
            Assert.Equal("Smith, John", form.myContactSwitchTo.Name);
            // The text left in the editor is saved as a draft before switching.
            Assert.True(Phone.WaitFor(() => Shown().Contains("DRAFTS Call you later")));
        }

        /// <summary>
        /// A message from Anna, newer than those of Data.
        /// </summary>
        static string FromAnna(string body)
        {
            // Id 4 is unused in Data and its time is later than every message there, so it is the
            // newest and the first Up from the reply bar selects it; the body goes into the XML as
            // it is, so it must hold no markup characters.
            return "<sms id='4' folder='Inbox' received='2026-12-06T10:00:00' lastModified='2026-12-06T10:00:00' read='true'>"
                + "<from address='" + Anna + "' name='Nowak, Anna' /><body>" + body + "</body></sms>";
        }

        [Fact]
        public void LinksAreFoundInTheTextAndSteppedThroughByTheArrowKeys()
        {
            // The text holds three links: an address for mail, a phone number and a web address.
            Open(Data + FromAnna("Mail anna@example.com or call 601 234 567, photos at www.example.com/album"), "Nowak, Anna");
            // From the reply bar to the newest message, whose links are then stepped from the last.
            Key(List, Keys.Up);
            ConversationItem view = Phone.Run(() => List.Items[List.SelectedIndex].View);
            // Links are listed in the order they stand in the text.
            Assert.Equal(new[] { "email anna@example.com", "phone 601 234 567", "url www.example.com/album" },
                Enumerable.Range(0, view.LinksCount).Select(i => view.GetLinkInfo(i).command + " " + view.GetLinkInfo(i).text));
            // "7 pm" has too few digits to be a number.
            Assert.Equal(0, Phone.Run(() => List.Items.Single(m => m.IsSMS && ((SmsMessage)m.SysObject).Body.Contains("7 pm")).LinksCount));

            int[] steps = new int[4];
            for (int i = 0; i < 4; i++)
            {
                Key(List, Keys.Up);
                steps[i] = Field<int>(List, "linkSelected");
            }
            // Each Up steps back one link, from the last to the first; the fourth leaves the
            // message for the one above with no link selected.
            Assert.Equal(new[] { 2, 1, 0, -1 }, steps);
            Assert.Equal("Thanks for Saturday", Selected());
            Key(List, Keys.Down);
            Key(List, Keys.Down);
            // Down comes back to the newest message and then to its first link.
            Assert.Equal(0, Field<int>(List, "linkSelected"));

            // Enter on a link opens it: an address asks first while the option says so.
            GlobalOptions.warnURLNavigation.Value = true;
            Key(List, Keys.Down);
            // Two more Downs step on to the web address, the third link.
            Key(List, Keys.Down);
            // Enter on a web address opens a modal confirmation while the option is on, so the key
            // is posted.
            Func<bool> done = Phone.Post(() => Key(List, Keys.Return));
            Form confirm = Phone.Window("UrlConfirm");
            Assert.Equal("www.example.com/album", Phone.Run(() => Field<Label>(confirm, "labelURL").Text));
            Phone.Run(() => Field<MenuItem>(confirm, "menuItemNo").PerformClick());
            Assert.True(Phone.WaitFor(done));
        }

        [Fact]
        public void EnterRollsALongMessageUpToTwoLinesAndBack()
        {
            // Five copies of the sentence make a message longer than two lines.
            string text = string.Join(" ", Enumerable.Repeat("We can meet at the old station after work.", 5));
            Open(Data + FromAnna(text), "Nowak, Anna");
            Key(List, Keys.Up);
            Func<ConversationItem> view = () => Phone.Run(() => List.Items[List.SelectedIndex].View);
            int lines = view().LineCount;
            Assert.True(lines > 2);

            // Enter rolls the selected long message up to two lines; a second Enter rolls it back
            // out to its full line count.
            Key(List, Keys.Return);
            Assert.True(view().RolledUp);
            Assert.Equal(2, view().LineCount);
            Key(List, Keys.Return);
            Assert.False(view().RolledUp);
            Assert.Equal(lines, view().LineCount);

            // A message of two lines or less stays as it is.
            Key(List, Keys.Up);
            Key(List, Keys.Return);
            Assert.False(Phone.Run(() => List.Items[List.SelectedIndex].RolledUpRqst));
        }

        [Fact]
        public void EditorCountsCharactersAndMessages()
        {
            Open(Data, "Nowak, Anna");
            // Starts with Unicode sending off, so the counts below are in the 160-character mode.
            GlobalOptions.ResetUnicodeForSMS();
            Click("menuItemReply");
            // In the editor the left soft key sends, and the edit window takes the editor's colours.
            Assert.Same(Field<MenuItem>(form, "menuItemSend"), Phone.Run(() => form.Menu.MenuItems[0]));
            // Repainted before the colours are read.
            Phone.Run(() => Editor.Refresh());
            Assert.Equal(SahColorScheme.editorBkg.ToArgb(), Phone.Run(() => Editor.BackColor.ToArgb()));
            Assert.Equal(SahColorScheme.editorText.ToArgb(), Phone.Run(() => Editor.ForeColor.ToArgb()));
            // It grows with its lines.
            int oneLine = Phone.Run(() => Editor.Height);
            // Typed one character at a time, so the editor handles each as typing.
            Type(Editor, "We can meet at the old station after work, or later at the cafe.");
            Assert.True(Phone.Run(() => Editor.Height) > oneLine);

            // The character count is the only Label among the form's controls.
            Label status = Phone.Run(() => form.Controls.OfType<Label>().Single());
            Phone.Run(() => Editor.Text = new string('a', 160));
            // 160 characters fill exactly one message of 160.
            Assert.Equal(" 160/160", Phone.Run(() => status.Text));
            Phone.Run(() => Editor.Text += "ą");
            // One more character, here beyond ASCII, makes 161 and two messages of 153 each: 2 ×
            // 153 = 306.
            Assert.Equal(" 161/306 (2 messages)", Phone.Run(() => status.Text));

            // Sent as Unicode, a message with a character beyond ASCII holds 70, then 67 a part.
            Click("menuItemCancelMess");
            GlobalOptions.SetUnicodeForSMS();
            Click("menuItemReply");
            Phone.Run(() => Editor.Text = "Zażółć gęślą jaźń");
            // 17 characters of one message of 70.
            Assert.Equal(" 17/70", Phone.Run(() => status.Text));
            Phone.Run(() => Editor.Text = new string('ź', 71));
            // 71 characters need two parts of 67, 134 in all.
            Assert.Equal(" 71/134 (2 messages)", Phone.Run(() => status.Text));
            // The setting is global, so it is put back for the tests that follow.
            GlobalOptions.ResetUnicodeForSMS();
        }

        [Fact]
        public void BackDeletesInTheEditorAndClosesTheConversationFromTheList()
        {
            Open(Data, "Nowak, Anna");
            Click("menuItemReply");
            Type(Editor, "See you!");
            Back(Editor);
            // Back in the editor deletes the last character instead of closing, and the key is
            // queued, hence the wait.
            Assert.True(Phone.WaitFor(() => Editor.Text == "See you"));
            Assert.True(Phone.Run(() => form.Visible));

            Click("menuItemCancelMess");
            // With the editor closed, Back closes the conversation.
            Back(List);
            Assert.True(Phone.WaitFor(() => !form.Visible));
        }

        [Fact]
        public void AutocorrectionCapitalisesSentencesAsTheyAreTyped()
        {
            Open(Data, "Nowak, Anna");
            GlobalOptions.autocorrection.Value = true;
            Click("menuItemReply");
            // The first letter and the one after each ". " or "? " become capitals, while the one
            // after ", " does not.
            Type(Editor, "hi. how are you? fine, thanks. ");
            Assert.Equal("Hi. How are you? Fine, thanks. ", Phone.Run(() => Editor.Text));

            GlobalOptions.autocorrection.Value = false;
            Phone.Run(() => Editor.Text = "");
            Type(Editor, "ok. bye ");
            // With the option off the text stays as typed.
            Assert.Equal("ok. bye ", Phone.Run(() => Editor.Text));
        }

        [Fact]
        public void SearchFindsMessagesHiddenByTheFilterAndJumpsToThePickedOne()
        {
            Open(Data, "Nowak, Anna");
            // The filter hides both received messages that the search will find.
            Click("menuItemViewFilterFromMeMess");
            Func<bool> done = Phone.Post(() => Field<MenuItem>(form, "menuItemSearch").PerformClick());
            Form search = Phone.Window("SearchForm");
            TextBox pattern = Phone.Run(() => search.Controls.OfType<TextBox>().Single());
            // The upper-case pattern still finds both messages holding "Saturday", so the search
            // ignores case.
            Phone.Run(() => pattern.Text = "SATURDAY");
            Key(pattern, Keys.Return);
            SearchCtrl found = Field<SearchCtrl>(search, "searchCtrl");
            Assert.Equal(2, Phone.Run(() => found.Items.Count(m => m.IsSMS)));
            Key(found, Keys.Up);
            Key(found, Keys.Return);
            // Picking a message closes the search window and returns from the posted click.
            Assert.True(Phone.WaitFor(done));

            // The picked message was hidden by the filter, so the filter is turned off and the
            // info bar says so.
            Assert.Equal((int)SmsFilter.ALL, (int)GlobalOptions.smsViewFilter);
            Assert.Equal(Lang("filterTurnedOff"), Phone.Run(() => Field<InfoBarCtrl>(form, "infoBarCtrl").Text));
            Assert.Equal("Are we still on for Saturday?", Selected());
        }

        [Fact]
        public void MessageToSeveralContactsStaysInsideTheListWithItsLinksUnderTheHeader()
        {
            // The id is also the day digit of the received time, so only single-digit ids work;
            // each message goes to Anna, John and a number with no name.
            Func<int, string, string> toSeveral = (id, body) => "<sms id='" + id + "' folder='Sent Items' received='2026-12-0" + id
                + "T10:00:00' lastModified='2026-12-06T10:00:00' read='true' flags='32'>"
                + "<to address='" + Anna + "' name='Nowak, Anna' /><to address='" + John + "' name='Smith, John' />"
                + "<to address='+48500100200' name='' /><body>" + body + "</body></sms>";
            // Message 7 comes later, so it is the newest and the first Up selects it.
            Open(Data + toSeveral(6, "Photos at www.example.com") + toSeveral(7, "OK"), "Nowak, Anna");
            // The newest message, under its header of the other recipients, is wider than its text.
            Key(List, Keys.Up);
            Rectangle bubble = Phone.Run(() => Field<Rectangle>(List.Items[List.SelectedIndex].View, "blockRect"));
            // Its bubble has a width and ends within the list's client area.
            Assert.InRange(bubble.Right, bubble.Left + 1, Phone.Run(() => List.ClientWidth));

            // The list tells whether a link is in view by its rectangle, which lies in the text
            // under the header.
            Key(List, Keys.Up);
            ConversationItem view = Phone.Run(() => List.Items[List.SelectedIndex].View);
            Rectangle text = Field<Rectangle>(view, "txtRect");
            Rectangle link = Phone.Run(delegate ()
            {
                using (Graphics g = List.CreateGraphics())
                    return view.GetLinksRectangles(g, 0).Single();
            });
            object header = Field<object>(view, "mmlt");
            // The link lies below the header of recipients and within the text's rectangle.
            Assert.InRange(link.Top, text.Top + (int)header.GetType().GetProperty("Height", Members).GetValue(header), text.Bottom - 1);
            Assert.InRange(link.Left, text.Left + 1, text.Right - 1);
        }

        [Fact]
        public void GoToDayShowsTheDaysWithMessagesAndJumpsToTheChosenOne()
        {
            // One call on the same day as the newest message; calls are listed because Open
            // includes them.
            Open(Data + "<call type='Incoming' callerId='Available' name='Nowak, Anna' number='" + Anna
                + "' start='2026-12-05T10:00:00' end='2026-12-05T10:04:30' />", "Nowak, Anna");
            MessageCalendarCtrl calendar = Field<MessageCalendarCtrl>(form, "messageCalendarCtrl");
            // From the call, on a day with one message.
            Phone.Run(() => List.SelectedIndex = List.Items.FindIndex(m => m.MOCType == MessageOrCall.MOCEnum.CALL));
            // Left on the call opens the calendar of days with messages.
            Key(List, Keys.Left);
            Assert.True(Phone.Run(() => calendar.Visible));
            // Over the conversation, dimmed to half.
            Bitmap background = Field<Bitmap>(calendar, "backgroungBmp");
            // The background is a picture of the whole client area.
            Assert.Equal(Phone.Run(() => form.ClientSize), background.Size);
            int brightest = 0;
            for (int x = 0; x < background.Width; x++)
                for (int y = 0; y < background.Height; y++)
                    brightest = Math.Max(brightest, background.GetPixel(x, y).G);
            // The white of the text is grey.
            Assert.InRange(brightest, 120, 130);
            // The counts are indexed by day of the month: two messages on the 1st and one on the
            // 5th; the call is not counted.
            Assert.Equal(new[] { 2, 1 }, Phone.Run(() => new[] { 1, 5 }.Select(d => Field<int[]>(calendar, "smsCount")[d])));

            // Saturday the 5th to Tuesday the 1st, the day before in the same week with messages.
            Key(calendar, Keys.Left);
            // Enter jumps to the first message of the chosen day and closes the calendar.
            Key(calendar, Keys.Return);
            Assert.False(Phone.Run(() => calendar.Visible));
            Assert.Equal("Are we still on for Saturday?", Selected());
        }

        [Fact]
        public void SendingWithoutADefaultNumberAsksForOneFirst()
        {
            // Replace hits every contact, so each gets the same home number beside its mobile one.
            Open(Data.Replace("</property></contact>", "</property><property name='HomeTelephoneNumber'>22 654 32 10</property></contact>"), "Nowak, Anna");
            Click("menuItemChangeDefaultNo");
            Click("menuItemReply");
            Phone.Run(() => Editor.Text = "Hi");
            // Without a number chosen nothing is sent and the text stays.
            Modal(form, "menuItemSend", "StandInForm", DialogResult.Cancel);
            Assert.Equal("Hi", Phone.Run(() => Editor.Visible ? Editor.Text : null));

            Func<bool> done = Phone.Post(() => Field<MenuItem>(form, "menuItemSend").PerformClick());
            Form picker = Phone.Window("StandInForm");
            ListBox numbers = Phone.Run(() => picker.Controls.OfType<ListBox>().Single());
            // FindString selects the first entry starting with the property name, so the entries
            // begin with it.
            Phone.Run(() => numbers.SelectedIndex = numbers.FindString("HomeTelephoneNumber"));
            // As a key-down this reaches the picker's ProcessCmdKey, where Enter runs its Accept.
            Key(numbers, Keys.Return);
            Assert.True(Phone.WaitFor(done));
            // The chosen number becomes the contact's default and the message is then sent.
            Assert.Equal("22 654 32 10", form.myContact.DefaultPhoneNumber);
            Assert.True(Phone.WaitFor(() => Shown().Contains("SENT Hi")));
        }

        [Fact]
        public void TextMessageToANumberLinkIsWrittenInFrontWithTheKeyboard()
        {
            Open(Data + FromAnna("Call me at 505 111 999"), "Nowak, Anna");
            // The newest message, then its link.
            Key(List, Keys.Up);
            // The second Up selects the message's one link, the number.
            Key(List, Keys.Up);
            Func<bool> done = Phone.Post(() => Key(List, Keys.Return));
            Form verify = Phone.Window("VerifyNumber");
            Phone.Run(() => Field<MenuItem>(verify, "menuItemSendSMS").PerformClick());
            Assert.True(Phone.WaitFor(done));

            // The compose window is a StandInForm shown without ShowDialog, so the posted click
            // has returned by now.
            Form compose = Phone.Window("StandInForm");
            // StandInForm comes in front only through a BeginInvoke in OnShown, so the focus is
            // waited for.
            Assert.True(Phone.WaitFor(() => compose.ContainsFocus && !form.ContainsFocus));
            Assert.Equal("505 111 999", Phone.Run(() => compose.Controls.OfType<TextBox>().Single(t => !t.Multiline).Text));

            // Back closes it, and the conversation it covered is active again.
            bool activated = false;
            // Attached before Back, so the activation that follows the close is caught.
            form.Activated += delegate { activated = true; };
            // Escape is taken by the StandInForm's ProcessCmdKey and closes it; its OnClosed then
            // activates the conversation it covered.
            Key(Phone.Run(() => compose.ActiveControl), Keys.Escape);
            Assert.True(Phone.WaitFor(() => activated && form.ContainsFocus));
        }
    }
}
