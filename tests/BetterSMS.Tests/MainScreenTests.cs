/*
 * Runs the main contact screen on XML phone data and drives it the way a user would. Every access
 * to the form goes through Phone.Run, which runs the code on the phone's thread. Start loads the
 * data, sets the options and builds the form. Open uses reflection to select an entry and click a
 * private menu item, then returns the window that opens. SoftKey, Fields and Notice work that
 * window and the message box after it. Assertions poll the entry names with Phone.WaitFor because
 * the list reloads some time after the windows close. xUnit calls Dispose after each test, which
 * closes the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BetterSMS.MainScreen;
using Xunit;

namespace BetterSMS.Tests
{
    /// <summary>
    /// The main screen on the phone's data, with the phone's windows its menu opens: the contact
    /// card of Edit and the dialer of Call.
    /// </summary>
    [Collection("Phone")]
    public class MainScreenTests : IDisposable
    {
        /// <summary>
        /// There are two contacts, each with a mobile number, and one read Inbox message from each
        /// number. So both start as contact entries, and in alphabetical order the one filed under
        /// N comes first.
        /// </summary>
        const string Data = @"
  <contact id='1' fileAs='Nowak, Anna'><property name='MobileTelephoneNumber'>+48601234567</property></contact>
  <contact id='2' fileAs='Smith, John'><property name='MobileTelephoneNumber'>+447700900123</property></contact>
  <sms id='1' folder='Inbox' received='2026-12-01T08:15:00' lastModified='2026-12-01T08:15:00' read='true'>
    <from address='+48601234567' name='Nowak, Anna' /><body>Saturday?</body></sms>
  <sms id='2' folder='Inbox' received='2026-12-02T08:15:00' lastModified='2026-12-02T08:15:00' read='true'>
    <from address='+447700900123' name='Smith, John' /><body>Free tonight?</body></sms>";

        /// <summary>
        /// Lets reflection reach private and public, instance and static members of the form and
        /// its list box.
        /// </summary>
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        MainContactForm main;

        /// <summary>
        /// Starts the main screen on the data, its list in alphabetical order.
        /// </summary>
        void Start(string data)
        {
            Phone.Data(data);
            Phone.Run(delegate
            {
                Phone.InitGlobals();
                GlobalOptions.LoadFromRegistry();
                // These two options are set after LoadFromRegistry so that values stored in the
                // registry cannot override them.
                GlobalOptions.firstTimeMain.Value = false;
                GlobalOptions.contactsSortOrder.Value = (int)SortContactsType.BY_ALPHA;
                // The form is built after the options are set, so its first load of the list
                // already uses alphabetical order.
                main = new MainContactForm();
            });
        }

        public void Dispose()
        {
            Phone.Run(delegate
            {
                main.Close();
                main.Dispose();
            });
        }

        List<string> Names()
        {
            // Builds the name list on the phone's thread and returns it as a separate List, which
            // can be compared outside Run.
            return Phone.Run(() => main.myContacts.Select(c => c.Name).ToList());
        }

        /// <summary>
        /// Selects the entry and clicks the menu item, which opens one of the phone's windows.
        /// </summary>
        Form Open(string entry, string menuItem)
        {
            // Only the field's reference is read here; selecting the entry and clicking the item
            // both happen on the phone's thread below.
            MainContactListBox list = (MainContactListBox)typeof(MainContactForm).GetField("listBox", Members).GetValue(main);
            Phone.Run(delegate
            {
                // If no entry has that name, FindIndex returns -1, and that index goes to
                // SelectItem unchanged.
                typeof(MainContactListBox).GetMethod("SelectItem", Members).Invoke(list, new object[] { list.Items.FindIndex(c => c.Name == entry) });
                ((MenuItem)typeof(MainContactForm).GetField(menuItem, Members).GetValue(main)).PerformClick();
            });
            // The window is found by its form type name once the click has returned.
            return Phone.Window("StandInForm");
        }

        static void SoftKey(Form window, string text)
        {
            Phone.Run(() => window.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == text).PerformClick());
        }

        /// <summary>
        /// The card's boxes: the name, then the phone fields.
        /// </summary>
        static List<TextBox> Fields(Form card)
        {
            // The text boxes are taken from the first child control in order, so index 0 is the
            // name and index 1 is the first phone field.
            return Phone.Run(() => card.Controls[0].Controls.OfType<TextBox>().ToList());
        }

        /// <summary>
        /// OK to the program's notice that the contacts changed, before it reloads the list.
        /// </summary>
        static void Notice()
        {
            Form notice = Phone.Window("MessageBoxForm");
            // Setting DialogResult on a form shown modally closes it, which is how the OK is
            // given.
            Phone.Run(() => notice.DialogResult = DialogResult.OK);
        }

        [Fact]
        public void EditingAContactRenamesReloadsOrRemovesItsEntry()
        {
            Start(Data);
            Form card = Open("Smith, John", "menuEditContact");
            Phone.Run(() => Fields(card)[0].Text = "Adams, John");
            SoftKey(card, "Done");
            // The renamed entry moves ahead of the other one in the sort. If the wait fails, the
            // message lists the names joined by "|".
            Assert.True(Phone.WaitFor(() => Names().SequenceEqual(new[] { "Adams, John", "Nowak, Anna" })), string.Join("|", Names()));

            // John's messages came from the number he no longer has.
            card = Open("Adams, John", "menuEditContact");
            // Changing the number, unlike the rename above, brings up the changed-contacts notice,
            // which must be answered before the list reloads.
            Phone.Run(() => Fields(card)[1].Text = "+447700900999");
            SoftKey(card, "Done");
            Notice();
            // Once the old number belongs to no contact, its entry is named by the bare number,
            // and '+' sorts ahead of letters.
            Assert.True(Phone.WaitFor(() => Names().SequenceEqual(new[] { "+447700900123", "Nowak, Anna" })), string.Join("|", Names()));

            // Deleting the other contact also raises the notice, and afterwards both entries are
            // bare numbers.
            SoftKey(Open("Nowak, Anna", "menuEditContact"), "Delete");
            Notice();
            Assert.True(Phone.WaitFor(() => Names().SequenceEqual(new[] { "+447700900123", "+48601234567" })), string.Join("|", Names()));
        }

        [Fact]
        public void CallShowsInTheHistoryOnceTheDialerCloses()
        {
            // A third message comes from a number with no contact and an empty name, so its entry
            // is named by the number itself.
            Start(Data + "<sms id='3' folder='Inbox' received='2026-12-03T08:15:00' lastModified='2026-12-03T08:15:00' read='true'>"
                + "<from address='+48500100200' name='' /><body>Parcel</body></sms>");
            MethodInfo sentence = typeof(MainContactListBox).GetMethod("HistorySentence", Members);
            // HistorySentence is static, so it is invoked with a null target. The delegate
            // recomputes the sentence on every call, which the wait below relies on.
            Func<string> history = () => Phone.Run(() => (string)sentence.Invoke(null, new object[] { main.myContacts.Single(c => c.Name == "+48500100200") }));
            // The localized text is read from the youCouldntConn field of the phone's LocalString,
            // so the check does not depend on the language.
            string failed = (string)typeof(LocalString).GetField("youCouldntConn").GetValue(Phone.Lang);
            Assert.DoesNotContain(failed, history());

            // The menuItemLM item opens the dialer, whose first control shows "Calling" followed
            // by the number.
            Form dialer = Open("+48500100200", "menuItemLM");
            Assert.Equal("Calling +48500100200", Phone.Run(() => dialer.Controls[0].Text));
            SoftKey(dialer, "End");
            // The history only gains the text after End closes the dialer, so it is polled instead
            // of read once.
            Assert.True(Phone.WaitFor(() => history().Contains(failed)), history());
        }
    }
}
