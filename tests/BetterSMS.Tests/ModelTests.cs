/*
 * Builds device data from small XML helpers for contacts, received and written SMS, and call log
 * entries, loads it with Phone.Session, and checks the MyContactCollection that comes back. The
 * tests cover how items group into one entry per contact or number, folder counts, last-message
 * times, call kinds, sort orders, store notifications, marking messages read, export and number
 * matching. Each test begins with Load because that replaces the phone's data. Tests that call
 * Advise turn notifications off again in finally. IdOf finds ItemIds by message body in
 * OutlookSession's SMS folders, so bodies are kept unique within a folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using BetterSMS;
using InTheHand.WindowsMobile.PocketOutlook;
using InTheHand.WindowsMobile.Telephony;
using MapiHelper;
using Xunit;

namespace BetterSMS.Tests
{
    /// <summary>
    /// The conversation list the program builds from the phone (MyContactCollection and the model
    /// under it), on device data each test writes.
    /// </summary>
    [Collection("Phone")]
    public class ModelTests
    {
        /// <summary>
        /// The number is stored with spaces, while messages use it without them, so matching must
        /// ignore formatting.
        /// </summary>
        const string Anna = "<contact id=\"1\" fileAs=\"Nowak, Anna\"><property name=\"MobileTelephoneNumber\">+48 601 234 567</property></contact>";
        /// <summary>
        /// This contact has a local number written with dashes and a second, international number.
        /// Messages to either one land in this contact's entry.
        /// </summary>
        const string Piotr = "<contact id=\"2\" fileAs=\"Kowalski, Piotr\"><property name=\"MobileTelephoneNumber\">602-345-678</property>"
            + "<property name=\"MobileTelephoneNumber2\">+48 798 111 222</property></contact>";

        static string T(int day, int hour)
        {
            // For example, T(3, 8) gives day 03 at 08:00:00 of one fixed month, which keeps times
            // easy to order by day and hour.
            return string.Format("2026-12-{0:00}T{1:00}:00:00", day, hour);
        }

        /// <summary>
        /// An SMS received (Inbox or Deleted Items) from one number.
        /// </summary>
        static string In(int id, string folder, string time, bool read, string from, string body)
        {
            // The received time doubles as lastModified. The name is left empty, so the entry is
            // named by a contact or by the number.
            return "<sms id=\"" + id + "\" folder=\"" + folder + "\" received=\"" + time + "\" lastModified=\"" + time
                + "\" read=\"" + (read ? "true" : "false") + "\"><from address=\"" + from + "\" name=\"\" /><body>" + body + "</body></sms>";
        }

        /// <summary>
        /// An SMS written on the phone: sent (Sent Items) or not yet (Outbox, Drafts, flagged unsent).
        /// </summary>
        static string Out(int id, string folder, string time, string modified, string body, params string[] to)
        {
            // The received and lastModified times can differ, and drafts are dated by
            // lastModified. The flags value depends only on whether the folder is Sent Items.
            string s = "<sms id=\"" + id + "\" folder=\"" + folder + "\" received=\"" + time + "\" lastModified=\"" + modified
                + "\" read=\"true\" flags=\"" + (folder == "Sent Items" ? 32 : 40) + "\">";
            // One to element is written per recipient, so a single message can belong to several
            // entries.
            foreach (string number in to)
                s += "<to address=\"" + number + "\" name=\"\" />";
            return s + "<body>" + body + "</body></sms>";
        }

        static string Call(string type, string name, string number, string start, int seconds)
        {
            DateTime t = DateTime.Parse(start);
            // When number is null, callerId becomes Unavailable and the number attribute is left
            // out; a null name is left out too. The end time is start plus the seconds, so T(2,
            // 10) with 200 seconds ends at 10:03:20.
            return "<call type=\"" + type + "\" callerId=\"" + (number == null ? "Unavailable" : "Available") + "\""
                + (name == null ? "" : " name=\"" + name + "\"") + (number == null ? "" : " number=\"" + number + "\"")
                + " start=\"" + start + "\" end=\"" + t.AddSeconds(seconds).ToString("yyyy-MM-ddTHH:mm:ss") + "\" />";
        }

        /// <summary>
        /// Starts the program's session on the data and loads the list as the main screen does.
        /// </summary>
        static MyContactCollection Load(params string[] elements)
        {
            Phone.Data(string.Join("\n", elements));
            // The session is built on the phone's thread and returns the list as loaded.
            return Phone.Run(() => Phone.Session());
        }

        /// <summary>
        /// Registers the list for the store's changes, as the main screen does.
        /// </summary>
        static void Advise(MyContactCollection list)
        {
            Phone.Run(() => list.NotifiactionON());
        }

        static MyContact Entry(MyContactCollection list, string name)
        {
            // Find returns null when no entry has that name, and the assertion then fails the
            // test.
            MyContact mc = list.Find(delegate (MyContact c) { return c.Name == name; });
            Assert.NotNull(mc);
            return mc;
        }

        static ItemId IdOf(SmsMessageFolder folder, string body)
        {
            // This is a linear scan that returns the first message with that body. It throws
            // ArgumentException carrying the body when there is none.
            for (int i = 0; i < folder.Count; i++)
                if (folder[i].Body == body)
                    return folder[i].ItemId;
            throw new ArgumentException(body);
        }

        static List<MessageOrCall> Items(MyContact mc, byte type)
        {
            return mc.MocList.FindAll(delegate (MessageOrCall moc) { return moc.MOCType == type; });
        }

        [Fact]
        public void MessageIsFoundByItsIdInItsFolder()
        {
            // There is one message in each folder, all for this contact's local number.
            MyContactCollection list = Load(Piotr,
                In(1, "Inbox", T(1, 8), true, "602345678", "in"),
                Out(2, "Sent Items", T(2, 8), T(2, 8), "sent", "602345678"),
                Out(3, "Outbox", T(3, 8), T(3, 8), "unsent", "602345678"),
                Out(4, "Drafts", T(4, 8), T(4, 8), "draft", "602345678"),
                In(5, "Deleted Items", T(5, 8), true, "602345678", "deleted"));
            // A new session reads the same store the list was loaded from.
            SmsAccount acc = new OutlookSession().SmsAccount;
            MessageOrCall moc;
            List<MyContact> mcList;

            list.Find(IdOf(acc.Inbox, "in"), out moc, out mcList);
            Assert.Equal(SysMessFolderType.INBOX, moc.SysFolderType);
            list.Find(IdOf(acc.SentItems, "sent"), out moc, out mcList);
            Assert.Equal(SysMessFolderType.SENT, moc.SysFolderType);
            list.Find(IdOf(acc.Outbox, "unsent"), out moc, out mcList);
            Assert.Equal(SysMessFolderType.OUTBOX, moc.SysFolderType);
            list.Find(IdOf(acc.Drafts, "draft"), out moc, out mcList);
            Assert.Equal(SysMessFolderType.DRAFTS, moc.SysFolderType);
            // FolderType is given a folder's own ItemId, and FolderTypeStr turns the result into a
            // label.
            Assert.Equal(new[] { "Inbox", "Sent items", "Outbox", "Drafts", "Deleted items" }, Array.ConvertAll(
                new[] { acc.Inbox, acc.SentItems, acc.Outbox, acc.Drafts, acc.DeletedItems },
                delegate (SmsMessageFolder f) { return SysMessFolders.FolderTypeStr(SysMessFolders.FolderType(f.ItemId)); }));

            // Deleted Items are not part of any conversation.
            list.Find(IdOf(acc.DeletedItems, "deleted"), out moc, out mcList);
            // The Deleted Items message has no MessageOrCall, so Find leaves moc null.
            Assert.Null(moc);
            // FolderType given a message's ItemId rather than a folder's returns UNDEFINED.
            Assert.Equal(SysMessFolderType.UNDEFINED, SysMessFolders.FolderType(IdOf(acc.Inbox, "in")));
        }

        [Fact]
        public void LoadMakesOneEntryPerContactOrNumber()
        {
            MyContactCollection list = Load(Anna, Piotr,
                In(1, "Inbox", T(1, 8), true, "+48601234567", "a1"),
                In(2, "Inbox", T(3, 8), false, "+48601234567", "a2"),
                In(3, "Inbox", T(2, 8), true, "+48500100200", "u1"),
                Out(4, "Sent Items", T(2, 9), T(2, 9), "a3", "+48601234567"),
                Out(5, "Sent Items", T(4, 8), T(4, 8), "both", "602345678", "+48500100200", "+48798111222"),
                Out(6, "Outbox", T(7, 8), T(7, 8), "u2", "+48500100200"),
                Out(7, "Drafts", T(5, 8), T(6, 8), "p1", "602345678"),
                In(8, "Deleted Items", T(9, 8), true, "+48601234567", "gone"));

            // There are three entries: the two contacts and the unknown number. The Deleted Items
            // message adds nothing.
            Assert.Equal(3, list.Count);
            MyContact anna = Entry(list, "Nowak, Anna"), piotr = Entry(list, "Kowalski, Piotr"), unknown = Entry(list, "+48500100200");
            Assert.NotNull(anna.contactItemId);
            Assert.Null(unknown.contactItemId);
            // The read a1 counts as received and the unread a2 as new, so the two counts are kept
            // apart. a3 counts as sent.
            Assert.Equal(new[] { 1, 1, 1, 0, 0 }, Counts(anna));
            // The "both" message counts as sent and p1 as a draft. Both are addressed to the local
            // number or the second one.
            Assert.Equal(new[] { 0, 0, 1, 0, 1 }, Counts(piotr));
            // u1 counts as received, "both" as sent and u2 as unsent from the Outbox.
            Assert.Equal(new[] { 0, 1, 1, 1, 0 }, Counts(unknown));
            // lastMessage is the newest item: a2 on day 3, ahead of a3 on day 2.
            Assert.Equal(DateTime.Parse(T(3, 8)), anna.lastMessage);
            // A draft is dated when it was last changed.
            Assert.Equal(DateTime.Parse(T(6, 8)), piotr.lastMessage);
            // The unknown number's newest item is the Outbox message on day 7.
            Assert.Equal(DateTime.Parse(T(7, 8)), unknown.lastMessage);

            // The message to three numbers, two of them Piotr's, is one item under each entry.
            MessageOrCall moc;
            List<MyContact> mcList;
            list.Find(IdOf(new OutlookSession().SmsAccount.SentItems, "both"), out moc, out mcList);
            // There are three recipients but two entries, because both of the contact's numbers
            // map to the same entry.
            Assert.Equal(2, mcList.Count);
            Assert.Contains(piotr, mcList);
            Assert.Contains(unknown, mcList);
            // The same object is shared across entries. Under the unknown number it sits at index
            // 1, between u1 on day 2 and u2 on day 7.
            Assert.Same(moc, Items(unknown, MessageOrCall.MOCEnum.SMS)[1]);
        }

        /// <summary>
        /// new, received, sent, unsent, drafts
        /// </summary>
        static int[] Counts(MyContact mc)
        {
            AppMessFolders f = mc.folders;
            return new[] { f.newCount, f.receivedCount, f.sentItemsCount, f.unsentCount, f.draftsCount };
        }

        static string CallData()
        {
            // The calls under the saved number cover every kind. There is also a missed call from
            // the unknown number, an incoming call with a withheld number, and an outgoing call to
            // a number that has no messages.
            return string.Join("\n", Anna,
                In(1, "Inbox", T(1, 8), true, "+48601234567", "a1"),
                In(2, "Inbox", T(1, 9), true, "+48500100200", "u1"),
                Call("Incoming", "Nowak, Anna", "+48601234567", T(2, 10), 200),
                Call("Missed", "Nowak, Anna", "+48601234567", T(3, 10), 0),
                Call("Outgoing", "Nowak, Anna", "+48601234567", T(4, 10), 0),
                Call("Outgoing", "Nowak, Anna", "+48601234567", T(5, 10), 9),
                Call("Outgoing", "Nowak, Anna", "+48601234567", T(6, 10), 10),
                Call("Missed", null, "+48500100200", T(7, 10), 0),
                Call("Incoming", null, null, T(8, 10), 60),
                Call("Outgoing", null, "+48555777888", T(9, 10), 60));
        }

        [Fact]
        public void CallsAttachToTheirEntry()
        {
            MyContactCollection list = Load(CallData());
            // Only numbers with messages get entries, so the withheld call and the call-only
            // number add none.
            Assert.Equal(2, list.Count);
            Assert.Equal(5, Items(Entry(list, "Nowak, Anna"), MessageOrCall.MOCEnum.CALL).Count);
            // A number's entry takes the calls logged without a name.
            MessageOrCall call = Items(Entry(list, "+48500100200"), MessageOrCall.MOCEnum.CALL).Single();
            Assert.Equal(DateTime.Parse(T(7, 10)), call.DateAndTime);

            // On activation the main screen adds the calls made since.
            Phone.Run(delegate
            {
                new InTheHand.WindowsMobile.Telephony.Phone().Talk("601234567");
                // The first call finds the newly logged call and returns true. The second finds
                // nothing new and returns false.
                Assert.True(list.AddCallDetails());
                Assert.False(list.AddCallDetails());
            });
            // Talk leaves a dialer window open, and it is closed here.
            Form dialer = Phone.Window("StandInForm");
            Phone.Run(() => dialer.Close());
            Assert.Equal(6, Items(Entry(list, "Nowak, Anna"), MessageOrCall.MOCEnum.CALL).Count);
        }

        [Fact]
        public void CallSortsIntoItsKind()
        {
            MyContactCollection list = Load(CallData());
            List<MessageOrCall> calls = Items(Entry(list, "Nowak, Anna"), MessageOrCall.MOCEnum.CALL);
            // These are the saved number's calls in order. Incoming with 200 s is a talk, missed
            // is missed, outgoing with 0 s is a try, 9 s is short and 10 s is a talk.
            Assert.Equal(new[] { AppCallType.TALK_INCOMING, AppCallType.MISSED, AppCallType.TRY_OUTGOING,
                AppCallType.SHORT_OUTGOING, AppCallType.TALK_OUTGOING },
                calls.ConvertAll(delegate (MessageOrCall moc) { return CallHistorySummary.GetCallType((CallDetails)moc.SysObject); }).ToArray());
        }

        [Fact]
        public void EachSortOrderOrdersAsItsComparer()
        {
            // Adams: 1 message, newer than Brown's 3; Davis: 2, the newest; Clark: an unread one.
            Phone.Run(() => GlobalOptions.contactsSortOrder.Value = (int)SortContactsType.BY_ALPHA);
            MyContactCollection list = Load(
                "<contact id=\"1\" fileAs=\"Adams\"><property name=\"MobileTelephoneNumber\">111111111</property></contact>",
                "<contact id=\"2\" fileAs=\"Brown\"><property name=\"MobileTelephoneNumber\">222222222</property></contact>",
                "<contact id=\"3\" fileAs=\"Clark\"><property name=\"MobileTelephoneNumber\">333333333</property></contact>",
                "<contact id=\"4\" fileAs=\"Davis\"><property name=\"MobileTelephoneNumber\">444444444</property></contact>",
                In(1, "Inbox", T(4, 8), true, "111111111", "a"),
                In(2, "Inbox", T(1, 8), true, "222222222", "b"),
                In(3, "Inbox", T(1, 9), true, "222222222", "b"),
                Out(4, "Sent Items", T(1, 10), T(1, 10), "b", "222222222"),
                In(5, "Inbox", T(2, 8), false, "333333333", "c"),
                In(6, "Inbox", T(5, 8), true, "444444444", "d"),
                Out(7, "Sent Items", T(5, 9), T(5, 9), "d", "444444444"));
            // The entry with an unread message leads in every order. The rest here are in
            // alphabetical order.
            Assert.Equal("Clark Adams Brown Davis", Names(list));
            GlobalOptions.contactsSortOrder.Value = (int)SortContactsType.BY_MOST_COUNT;
            list.SortMyContacts();
            // By count: three items, then two, then one.
            Assert.Equal("Clark Brown Davis Adams", Names(list));
            GlobalOptions.contactsSortOrder.Value = (int)SortContactsType.BY_NEWEST;
            list.SortMyContacts();
            // By newest item: day 5, then day 4, then day 1.
            Assert.Equal("Clark Davis Adams Brown", Names(list));
        }

        static string Names(List<MyContact> list)
        {
            return string.Join(" ", list.ConvertAll(delegate (MyContact mc) { return mc.Name; }));
        }

        [Fact]
        public void StoreChangesInsertMoveAndRemove()
        {
            MyContactCollection list = Load(Piotr, In(1, "Inbox", T(1, 8), true, "602345678", "old"),
                Call("Missed", null, "+48500100200", T(2, 8), 0));
            MyContact piotr = Entry(list, "Kowalski, Piotr");
            List<MessageOrCall> inserted = new List<MessageOrCall>(), received = new List<MessageOrCall>();
            // This counts the removal events that concern this entry.
            int removed = 0;
            // Only this list's changes count: other tests' lists may still be advised.
            MOCInsertedHandler onInserted = delegate (MessageOrCall moc, List<MyContact> mcList) { if (mcList.Contains(piotr)) inserted.Add(moc); };
            MOCInsertedHandler onReceived = delegate (MessageOrCall moc, List<MyContact> mcList) { if (mcList.Contains(piotr)) received.Add(moc); };
            MOCRemovedHandler onRemoved = delegate (List<MyContact> mcList) { if (mcList.Contains(piotr)) removed++; };
            // Advise comes first and the handlers are added after it. The events are static, so
            // they are unsubscribed in finally.
            Advise(list);
            Phone.Run(delegate
            {
                MyContactCollection.MOCInserted += onInserted;
                MyContactCollection.NewSMSRecieved += onReceived;
                MyContactCollection.MOCRemoved += onRemoved;
            });
            try
            {
                // Phone.Incoming delivers a message from the number as a received SMS.
                Phone.Incoming("602345678", "new");
                Assert.True(Phone.WaitFor(() => received.Count == 1));
                // The new message is unread and the old one is read, giving new 1 and received 1.
                Assert.Equal(new[] { 1, 1, 0, 0, 0 }, Counts(piotr));
                Assert.Contains(received[0], piotr.MocList);

                Phone.Run(() => Mapi.SaveToDraftsMR(new[] { "602345678", "Kowalski, Piotr" }, 1, "", "draft", false));
                // The incoming message raised MOCInserted as well as NewSMSRecieved, so the draft
                // brings the inserted count to 2 while received stays at one.
                Assert.True(Phone.WaitFor(() => inserted.Count == 2));
                Assert.Single(received);
                Assert.Equal(1, piotr.folders.draftsCount);

                // Sending puts it in the Outbox, and a second later moves it to Sent Items.
                Phone.Run(() => Mapi.SendSMSMR(new[] { "602345678", "Kowalski, Piotr" }, 1, "", "sent", false));
                Assert.True(Phone.WaitFor(() => piotr.folders.sentItemsCount == 1));
                // Counts are new 1, received 1, sent 1, unsent 0 and drafts 1 once the send has
                // settled.
                Assert.Equal(new[] { 1, 1, 1, 0, 1 }, Counts(piotr));
                // The four SMS are the old one, the new one, the draft and the sent one.
                Assert.Equal(4, Items(piotr, MessageOrCall.MOCEnum.SMS).Count);

                Phone.Run(() => new SmsMessage(received[0].ItemID).Delete());
                // This waits until the removal count for this entry reaches two, this delete
                // included.
                Assert.True(Phone.WaitFor(() => removed == 2));
                Assert.DoesNotContain(received[0], piotr.MocList);
                // The deleted message was the unread one, so the new count drops to 0 while
                // received keeps the old message.
                Assert.Equal(new[] { 0, 1, 1, 0, 1 }, Counts(piotr));

                // A new number gets its entry, with the calls logged before it.
                Phone.Incoming("+48500100200", "hello");
                Assert.True(Phone.WaitFor(() => list.Count == 2));
                MyContact unknown = Entry(list, "+48500100200");
                Assert.Equal(1, unknown.folders.newCount);
                // The missed call loaded before the entry existed is attached to it when the entry
                // is created.
                Assert.Single(Items(unknown, MessageOrCall.MOCEnum.CALL));
            }
            finally
            {
                Phone.Run(delegate
                {
                    // Notifications are switched off and the static handlers removed on the
                    // phone's thread, so later tests' lists and counters are not affected.
                    list.NotifiactionOFF();
                    MyContactCollection.MOCInserted -= onInserted;
                    MyContactCollection.NewSMSRecieved -= onReceived;
                    MyContactCollection.MOCRemoved -= onRemoved;
                });
            }
        }

        [Fact]
        public void ShownMessageIsMarkedReadInTheStore()
        {
            MyContactCollection list = Load(Piotr, In(1, "Inbox", T(1, 8), false, "602345678", "unread"),
                In(2, "Inbox", T(1, 9), false, "602345678", "deleted"));
            MyContact piotr = Entry(list, "Kowalski, Piotr");
            // Index 0 is the 08:00 message and index 1 is the 09:00 one.
            ItemId id = Items(piotr, MessageOrCall.MOCEnum.SMS)[0].ItemID, gone = Items(piotr, MessageOrCall.MOCEnum.SMS)[1].ItemID;
            Advise(list);
            // A message deleted before its turn is skipped.
            Phone.Run(delegate
            {
                new SmsMessage(gone).Delete();
                // The deleted message is queued first, so the processor meets it before the
                // message it has to mark.
                UnreadProcessor.Add(gone);
                UnreadProcessor.Add(id);
            });
            try
            {
                Assert.True(Phone.WaitFor(() => new SmsMessage(id).Read));
                // The store's change reaches the list.
                Assert.True(Phone.WaitFor(() => piotr.folders.newCount == 0));
                // The marked message moves from new to received, and the deleted one counts in
                // neither.
                Assert.Equal(1, piotr.folders.receivedCount);
            }
            finally
            {
                Phone.Run(() => list.NotifiactionOFF());
            }
        }

        static void Export(MyContact mc, bool isHtml, bool includeTalks, SmsFilter filter, string file)
        {
            // ExportToFile is found by type name in the program's assembly and invoked statically,
            // with the filter passed as an int. The test requires it to return true.
            MethodInfo export = typeof(MyContact).Assembly.GetType("BetterSMS.Archives").GetMethod("ExportToFile");
            Assert.True(Phone.Run(() => (bool)export.Invoke(null, new object[] { mc, isHtml, includeTalks, (int)filter, file })));
        }

        [Fact]
        public void ExportHoldsTheConversation()
        {
            MyContactCollection list = Load(Anna,
                In(1, "Inbox", T(1, 8), true, "+48601234567", "Are we on for &lt;Saturday&gt;?"),
                Out(2, "Sent Items", T(1, 9), T(1, 9), "Yes, see you", "+48601234567"),
                Call("Incoming", "Nowak, Anna", "+48601234567", T(2, 10), 65));
            MyContact anna = Entry(list, "Nowak, Anna");
            // A unique temporary directory is used, and it is removed recursively in finally even
            // when an assertion fails.
            string dir = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Export(anna, false, true, SmsFilter.ALL, Path.Combine(dir, "a.txt"));
                // The text export is read as UTF-16, and the HTML export below as UTF-8.
                string text = File.ReadAllText(Path.Combine(dir, "a.txt"), Encoding.Unicode);
                Assert.Contains("From: <+48601234567>", text);
                int received = text.IndexOf("Are we on for <Saturday>?"), sent = text.IndexOf("Yes, see you");
                // The received message comes before the sent one, and the incoming call after
                // both.
                Assert.True(received >= 0 && sent > received && text.IndexOf("(incoming)") > sent, text);

                // HTML without calls and with the TO_ME_MSG filter keeps only the received
                // message, with its brackets escaped again.
                Export(anna, true, false, SmsFilter.TO_ME_MSG, Path.Combine(dir, "a.htm"));
                string html = File.ReadAllText(Path.Combine(dir, "a.htm"), Encoding.UTF8);
                Assert.Contains("Are we on for &lt;Saturday&gt;?", html);
                Assert.DoesNotContain("Yes, see you", html);
                Assert.DoesNotContain("(incoming)", html);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void NumbersMatchAsPhoneNumberSays()
        {
            // A local number is the international one it ends, at most 4 digits shorter; two
            // international numbers never match.
            MyContactCollection list = Load(
                In(1, "Inbox", T(1, 8), true, "+48512345678", "a"),
                In(2, "Inbox", T(2, 8), true, "0512345678", "b"),
                Out(3, "Sent Items", T(3, 8), T(3, 8), "c", "0048512345678"),
                Out(4, "Sent Items", T(4, 8), T(4, 8), "d", "512 345 678"),
                Out(5, "Sent Items", T(5, 8), T(5, 8), "e", "12345678"),
                Out(6, "Sent Items", T(6, 8), T(6, 8), "f", "2345678"),
                Out(7, "Sent Items", T(7, 8), T(7, 8), "g", "+49512345678"));
            // The first five messages share one entry. The 2345678 number and the +49 number each
            // stand alone.
            Assert.Equal(3, list.Count);
            Assert.Equal(5, Entry(list, "+48512345678").folders.AllCount);
            Assert.Equal(1, Entry(list, "2345678").folders.AllCount);
            Assert.Equal(1, Entry(list, "+49512345678").folders.AllCount);
        }
    }
}
