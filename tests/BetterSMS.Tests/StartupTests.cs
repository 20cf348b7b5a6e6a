/*
 * Drives the program's start-up end to end: each test seeds contacts, messages and saved options,
 * starts the program through the Phone helper, then presses soft keys on the windows it waits for
 * and checks what was saved or shown. Saved options live in the registry and outlast a test, so
 * each test sets the keys it relies on first. Tests that change the trial start restore it through
 * WithFirstRun. The shared Phone collection keeps xUnit from running these tests in parallel with
 * others that touch the same phone state.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using BetterSMS;
using BetterSMS.MainScreen;
using Xunit;

namespace BetterSMS.Tests
{
    /// <summary>
    /// The program's start, run through its own Main on the phone's UI thread.
    /// </summary>
    [Collection("Phone")]
    public class StartupTests
    {
        /// <summary>
        /// Message 3 is unread, from a number with no contact and an empty name; the others are one
        /// received and one sent message, each with a contact.
        /// </summary>
        const string Data =
            "<contact id='1' fileAs='Nowak, Anna'><property name='MobileTelephoneNumber'>+48601000001</property></contact>" +
            "<contact id='2' fileAs='Kowalski, Piotr'><property name='MobileTelephoneNumber'>+48602000002</property></contact>" +
            "<sms id='1' folder='Inbox' received='2026-12-01T10:00:00' lastModified='2026-12-01T10:00:00' read='true'>" +
            "<from address='+48601000001' name='Nowak, Anna' /><body>Hi</body></sms>" +
            "<sms id='2' folder='Sent Items' received='2026-12-03T10:00:00' lastModified='2026-12-03T10:00:00' read='true' flags='32'>" +
            "<to address='+48602000002' name='Kowalski, Piotr' /><body>Hello</body></sms>" +
            "<sms id='3' folder='Inbox' received='2026-12-02T10:00:00' lastModified='2026-12-02T10:00:00' read='false'>" +
            "<from address='+48500100200' name='' /><body>Who is it?</body></sms>";

        /// <summary>
        /// A later run: language and background chosen, and the licence accepted at the run's
        /// first start (Phone).
        /// </summary>
        static void LaterRun()
        {
            Phone.Data(Data);
            // These keys being set is what keeps Start from showing the language and background
            // picker.
            Save(GlobalOptions.language, "EN");
            Save(GlobalOptions.colorScheme, "default_black");
            Save(GlobalOptions.contactsSortOrder, 2);
        }

        static void Save(MyRegistryKey key, object value)
        {
            // Setting Value alone changes only the in-memory copy; Save writes it to the store
            // that a new run reads.
            key.Value = value;
            key.Save();
        }

        static Form WaitForForm(string typeName)
        {
            return Phone.Window(typeName, 15000);
        }

        static void CloseMain()
        {
            Form main = WaitForForm("MainContactForm");
            Phone.Run(delegate () { main.Close(); });
        }

        /// <summary>
        /// The evaluation line of the About window the program shows at its start.
        /// </summary>
        static string TrialLine()
        {
            return Phone.Run(delegate ()
            {
                // The form is built and disposed on the UI thread, without starting the program,
                // so only the trial text is read.
                using (AboutForm about = new AboutForm())
                    return about.Controls[2].Text;
            });
        }

        [Fact]
        public void StartReachesTheMainScreenListingTheConversations()
        {
            LaterRun();
            Func<bool> finished = Phone.Start();

            // The evaluation began with the run's first start.
            Form about = WaitForForm("AboutForm");
            // A fresh trial shows the full TRIAL_DAYS.
            Assert.Equal(string.Format("Trial version: {0} day(s) left", Trial.TRIAL_DAYS), Phone.Run(() => about.Controls[2].Text));
            Phone.SoftKey(about, 0);
            MainContactForm main = (MainContactForm)WaitForForm("MainContactForm");
            // Message 3 is unread and dated the 2nd, so its sender leads even though Kowalski's
            // sent message of the 3rd is newer. Nowak's of the 1st comes last. The unknown
            // sender's name comes out as its number.
            string[] names = Phone.Run(delegate ()
            {
                // The list sits in the non-public field listBox. If that field is renamed,
                // GetField returns null and this line throws.
                MainContactListBox list = (MainContactListBox)typeof(MainContactForm)
                    .GetField("listBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
                return list.Items.ConvertAll(delegate (MyContact mc) { return mc.Name; }).ToArray();
            });
            // Most recent first, after the contacts with a new message.
            Assert.Equal(new[] { "+48500100200", "Kowalski, Piotr", "Nowak, Anna" }, names);

            // Closing the main screen ends Main, which is what finished reports.
            Phone.Run(delegate () { main.Close(); });
            Assert.True(Phone.WaitFor(finished));
        }

        [Fact]
        public void FirstRunAsksLanguageAndBackgroundAndTheLicenceStaysUntilAccepted()
        {
            LaterRun();
            Save(GlobalOptions.language, "");
            // A stored version that differs from the running one makes the licence show.
            Save(new MyRegistryKey("Version", "", false), "1.1.1"); // accepted for another version
            Func<bool> finished = Phone.Start();

            Form picker = WaitForForm("LangSelectSmForm");
            Phone.SoftKey(picker, 0); // 1 English
            Phone.SoftKey(picker, 0); // 1 Black background
            // A fresh key read by name proves the choice reached the store, not just
            // GlobalOptions.
            Assert.Equal("EN", new MyRegistryKey("Language", "", false).LoadAndGet());
            Assert.Equal("default_black", new MyRegistryKey("ColorScheme", "", false).LoadAndGet());

            // Declining ends the program before the About window or the main screen opens.
            Phone.SoftKey(WaitForForm("LicenseForm"), 1); // Decline
            Assert.True(Phone.WaitFor(finished));
            Assert.Null(Phone.Open("AboutForm"));
            Assert.Null(Phone.Open("MainContactForm"));

            // Declined, it is shown again; Accept stamps the running version.
            finished = Phone.Start();
            // The picker is not shown again because the language was saved. The licence is,
            // because Decline stamped no version.
            Phone.SoftKey(WaitForForm("LicenseForm"), 0);
            Assert.Equal(Utils.AppVersion(3), new MyRegistryKey("Version", "", false).LoadAndGet());
            Phone.SoftKey(WaitForForm("AboutForm"), 0);
            CloseMain();
            Assert.True(Phone.WaitFor(finished));
        }

        [Fact]
        public void ChosenLanguageLoadsItsFileAndAMissingFileFallsBackToEnglish()
        {
            Phone.Run(() => Save(GlobalOptions.language, "PL"));
            Assert.Equal("Anuluj", Phone.Run(delegate () { return LocalString.Load(); }).cancel);

            // Set only in memory, so the unknown language lives just for this load.
            GlobalOptions.language.Value = "XX";
            LocalString lang = null;
            // Post, not Run, because Load waits inside a message box until the next lines close
            // it.
            Func<bool> loaded = Phone.Post(delegate () { lang = LocalString.Load(); });
            Form message = WaitForForm("MessageBoxForm");
            // Setting DialogResult closes the modal box and lets Load continue.
            Phone.Run(delegate () { message.DialogResult = DialogResult.OK; });
            Assert.True(Phone.WaitFor(loaded));
            Assert.Equal("Cancel", lang.cancel);
            // The fallback also switches the language option back to EN.
            Assert.Equal("EN", (string)GlobalOptions.language);
        }

        [Fact]
        public void TrialOverEndsTheProgramAfterAbout()
        {
            LaterRun();
            WithFirstRun(delegate
            {
                // A start exactly TRIAL_DAYS days back leaves no days, so About shows upgradeNeed.
                Save(GlobalOptions.trialStart, FirstRun(-Trial.TRIAL_DAYS));
                Func<bool> finished = Phone.Start();

                Form about = WaitForForm("AboutForm");
                Assert.Equal(Phone.Lang.upgradeNeed, Phone.Run(() => about.Controls[2].Text));
                Phone.SoftKey(about, 0);
                Assert.True(Phone.WaitFor(finished));
                Assert.Null(Phone.Open("MainContactForm"));
            });
        }

        [Fact]
        public void TrialCountsItsLastDayAndLeavesNoneForAnUnreadableFirstRun()
        {
            WithFirstRun(delegate
            {
                // A start one day fewer than TRIAL_DAYS back still counts this day as left.
                Save(GlobalOptions.trialStart, FirstRun(1 - Trial.TRIAL_DAYS));
                Assert.Equal("Trial version: 1 day(s) left", TrialLine());
                // Day-first text, not the yyyy-MM-dd that FirstRun writes, so it cannot be read
                // and counts as no days left.
                Save(GlobalOptions.trialStart, "13/12/2026");
                Assert.Equal(Phone.Lang.upgradeNeed, TrialLine());
            });
        }

        /// <summary>
        /// Runs a test that stamps another first run, then puts back the one the run's first start
        /// stamped.
        /// </summary>
        static void WithFirstRun(Action test)
        {
            // Read fresh from the store, so the stamp of the run's first start is what gets put
            // back.
            string firstRun = Phone.Run(() => GlobalOptions.trialStart.LoadAndGet());
            try
            {
                test();
            }
            finally
            {
                // Runs even when an assertion fails, so later tests keep the real first run.
                Save(GlobalOptions.trialStart, firstRun);
            }
        }

        static string FirstRun(int days)
        {
            // With the invariant culture the stamp has the same yyyy-MM-dd shape on any machine.
            return DateTime.Today.AddDays(days).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }

    static class RegistryKeyTest
    {
        public static string LoadAndGet(this MyRegistryKey key)
        {
            // Load first, so the value comes from the store rather than what this process last
            // set.
            key.Load();
            return key;
        }
    }
}
