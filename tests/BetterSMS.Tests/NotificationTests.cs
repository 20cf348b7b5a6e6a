/*
 * Drives the program's new-SMS notifications end to end on the shared phone UI thread. Each test
 * calls Start, which writes fresh device data with one contact, saves the splash and
 * home-screen-menu options, loads a conversation list with store notifications on and runs
 * NotifMain.Setup. Sms drops an incoming message and blocks until the MOCInserted handler has
 * counted it, so later checks run only after the list has the message. The splash form is then
 * found by its type name and probed by reflection, and the home screen entry is read back from the
 * shell registry key. Dispose unhooks the handler and switches notifications off, so a later Start
 * begins without the previous run's state.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using BetterSMS.Options;
using InTheHand.WindowsMobile.PocketOutlook;
using Microsoft.Win32;
using Notifications;
using Xunit;

namespace BetterSMS.Tests
{
    /// <summary>
    /// Notifications of a new SMS (NotifMain): the splash form and the home screen's "Most Recent
    /// Event" entry, with the program's conversation list watching the phone's store.
    /// </summary>
    [Collection("Phone")]
    public class NotificationTests : IDisposable
    {
        /// <summary>
        /// Start writes this number as the single contact's mobile number and Sms sends from it, so
        /// every incoming SMS matches that contact, whose file-as name the splash test expects.
        /// </summary>
        const string Anna = "+48 601 234 567";
        const string ShellKey = @"HKEY_CURRENT_USER\System\State\Shell";

        /// <summary>
        /// Null until the first Start; Start uses that to tell whether a previous run has to be
        /// torn down first.
        /// </summary>
        MyContactCollection list;
        /// <summary>
        /// Never reset, so only its growth matters: Sms compares it with the value before the
        /// message, and so waits for a new insertion rather than an earlier one.
        /// </summary>
        int delivered;

        /// <summary>
        /// The program's start with the notification options given: the phone, the settings, the
        /// conversation list with the store's notifications, then NotifMain.Setup.
        /// </summary>
        void Start(bool splash, bool menu)
        {
            // A second Start in one test removes the previous list and handler first; otherwise
            // two lists would watch the store and Inserted, subscribed twice, would count each SMS
            // twice.
            if (list != null)
                Dispose();
            // A new folder per Start, so the new store holds none of the messages an earlier Start
            // or test received.
            Phone.Data("<contact id='1' fileAs='Nowak, Anna'><property name='MobileTelephoneNumber'>" + Anna + "</property></contact>");
            Phone.Run(delegate
            {
                Phone.InitGlobals();
                GlobalOptions.LoadFromRegistry();
                // SaveIfDiff stores a value only when it differs from the one just loaded, so both
                // options are in place before Setup reads them.
                GlobalOptions.homeScreenSplash.SaveIfDiff(splash);
                GlobalOptions.homeScreenMenu.SaveIfDiff(menu);
                list = Phone.Session();
                list.NotifiactionON();
                // A static event, so the handler must come off again in Dispose or it would
                // outlive this test instance.
                MyContactCollection.MOCInserted += Inserted;
                // Resets whatever notification state an earlier Start or test left, so Setup works
                // from the options just saved.
                NotifMain.SwitchOff();
                NotifMain.Setup();
            });
        }

        void Inserted(MessageOrCall moc, System.Collections.Generic.List<MyContact> mcList)
        {
            delivered++;
        }

        public void Dispose()
        {
            Phone.Run(delegate
            {
                // Undoes Start in reverse: handler first, then the store notifications, then
                // NotifMain.
                MyContactCollection.MOCInserted -= Inserted;
                list.NotifiactionOFF();
                NotifMain.SwitchOff();
            });
        }

        /// <summary>
        /// A new SMS from Anna, once the conversation list has it.
        /// </summary>
        void Sms(string body)
        {
            int before = delivered;
            Phone.Incoming(Anna, body);
            // WaitFor lets the UI thread process the store change for up to five seconds; the
            // assertion fails if the list never reports the message.
            Assert.True(Phone.WaitFor(() => delivered > before));
        }

        static Form Splash()
        {
            return Phone.Open("NotifSmForm");
        }

        static string MostRecentEvent()
        {
            // The value is UTF-16 text stored as binary, so it is decoded as Unicode and compared
            // with strings that keep their embedded NUL separators.
            return Encoding.Unicode.GetString((byte[])Registry.GetValue(ShellKey, "Most Recent Event", null));
        }

        /// <summary>
        /// A form of the program in front, with the focus in it.
        /// </summary>
        static Form Front()
        {
            // A focused text box in a shown form makes the program the foreground process; the
            // assertion guards the tests that expect notifications to be held back while the
            // program is in front.
            return Phone.Run(delegate ()
            {
                Form form = new Form();
                TextBox box = new TextBox();
                form.Controls.Add(box);
                form.Show();
                box.Focus();
                Assert.True(Utils.IsThisProsessForeground());
                return form;
            });
        }

        [Fact]
        public void SplashShowsANewSmsWhileTheProgramIsInTheBackgroundAndRepliesToItsSender()
        {
            Start(true, false);
            Sms("Are you coming?");
            Form splash = Splash();
            Assert.NotNull(splash);
            // Reflection copies by-ref results back into this array, and the assertions read the
            // sender's name at index 1 and the body at index 2.
            object[] texts = new object[3];
            Phone.Run(() => splash.GetType().GetMethod("GetTexts", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(splash, texts));
            Assert.Equal("Nowak, Anna", texts[1]);
            Assert.Equal("Are you coming?", texts[2]);

            // Reply asks the main screen (Program.ReplyRqst) for the sender's conversation.
            FieldInfo handlers = Phone.Program.GetField("ReplyRqstHandler", BindingFlags.Static | BindingFlags.NonPublic);
            object mainScreens = handlers.GetValue(null);
            object replyTo = null;
            // Replacing the static delegate records the event's obj and keeps the click away from
            // the main screens; the finally puts the saved delegate back even if the click throws.
            handlers.SetValue(null, new EventHandler((sender, e) => replyTo = ((EventArgsO)e).obj));
            try
            {
                Phone.Run(() => splash.Menu.MenuItems[0].PerformClick());
            }
            finally
            {
                handlers.SetValue(null, mainScreens);
            }
            Assert.Equal("Nowak, Anna", ((MyContact)replyTo).Name);
            // Reply both hands over the contact and closes the splash.
            Assert.Null(Splash());

            Sms("Hello?");
            // A second SMS opens the splash again; the second soft key dismisses it without a
            // reply.
            Phone.Run(() => Splash().Menu.MenuItems[1].PerformClick());
            Assert.Null(Splash());
        }

        [Fact]
        public void SplashWaitsForItsOptionAndForTheProgramToBeInTheBackground()
        {
            Start(true, false);
            Form front = Front();
            try
            {
                Sms("Seen in the conversation list");
                Assert.Null(Splash());
            }
            finally
            {
                // Disposed in finally so the form no longer keeps the program in front for the
                // next steps.
                Phone.Run(() => front.Dispose());
            }

            // Now in the background but with the option off, so still no splash: both conditions
            // are needed.
            Start(false, false);
            Sms("Splash switched off");
            Assert.Null(Splash());
        }

        [Fact]
        public void HomeScreenShowsANewSmsAndGetsContactsBackAfterwards()
        {
            Start(false, true);
            Sms("Home screen");
            // The expected entry names the program's module path, so the home screen entry leads
            // back to the program.
            Assert.Equal("\0\0\0\0SMS\0" + Phone.Program.Assembly.ManifestModule.FullyQualifiedName + "\0\0", MostRecentEvent());

            // As the main screen does when it comes to the front.
            Phone.Run(() => NotifMain.Clear());
            Assert.Equal("\0\0\0\0contacts\0:MSCONTACTS\0\0", MostRecentEvent());
        }

        [Fact]
        public void HomeScreenEntryIsOnlyWrittenInTheBackgroundAndOnlyOursIsRestored()
        {
            Start(false, true);
            string other = "\0\0\0\0Calendar\0:MSCALENDAR\0\0";
            // A foreign entry written in the same UTF-16 binary form, to show whether the program
            // touches it.
            Registry.SetValue(ShellKey, "Most Recent Event", Encoding.Unicode.GetBytes(other), RegistryValueKind.Binary);
            Form front = Front();
            try
            {
                Sms("Seen in the conversation list");
                Phone.Run(() => NotifMain.Clear());
                // The SMS arrived while the program was in front, so no entry of its own was
                // written and Clear leaves the foreign one as it was.
                Assert.Equal(other, MostRecentEvent());
            }
            finally
            {
                Phone.Run(() => front.Dispose());
            }

            // A phone without the Contacts shortcut: the option warns and turns itself off, and
            // a new SMS leaves the entry alone.
            File.Delete(Path.Combine(OptionsMain.GetFolderPath(Environment.SpecialFolder.StartMenu), "contacts.lnk"));
            // Exactly one warning box is expected; SwitchOff then Setup runs the shortcut check
            // again without the file.
            Assert.Equal(new[] { "Can not set Home Screen menu notification" }, OptionsTests.Answering(delegate
            {
                NotifMain.SwitchOff();
                NotifMain.Setup();
            }));
            // Reloading shows that the option was saved as off in the registry, not just turned
            // off in memory.
            GlobalOptions.LoadFromRegistry();
            Assert.False((bool)GlobalOptions.homeScreenMenu);
            Sms("Option off");
            Assert.Equal(other, MostRecentEvent());
        }
    }
}
