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
    public class StartupTests
    {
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
        /// A later run: language and background chosen, the running version's licence accepted
        /// (stamped as LicenseForm stamps it) and the evaluation not begun.
        /// </summary>
        static void LaterRun()
        {
            Phone.Data(Data);
            Save(GlobalOptions.language, "EN");
            Save(GlobalOptions.colorScheme, "default_black");
            Save(GlobalOptions.trialStart, "");
            Save(GlobalOptions.contactsSortOrder, 2);
            StampLicence(Utils.AppVersion(3));
        }

        static void Save(MyRegistryKey key, object value)
        {
            key.Value = value;
            key.Save();
        }

        static void StampLicence(string version)
        {
            new MyRegistryKey("Version", version, false).Save();
        }

        static Func<bool> Start()
        {
            MethodInfo main = Phone.Program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            return Phone.Post(delegate () { main.Invoke(null, null); });
        }

        static Form WaitForForm(string typeName)
        {
            return Phone.Window(typeName, 15000);
        }

        /// <summary>
        /// Presses a soft key of the form's menu, as the user does.
        /// </summary>
        static void SoftKey(Form form, int index)
        {
            Phone.Run(delegate () { form.Menu.MenuItems[index].PerformClick(); });
        }

        static void CloseMain()
        {
            Form main = WaitForForm("MainContactForm");
            Phone.Run(delegate () { main.Close(); });
        }

        [Fact]
        public void StartReachesTheMainScreenListingTheConversations()
        {
            LaterRun();
            Func<bool> finished = Start();

            SoftKey(WaitForForm("AboutForm"), 0);
            MainContactForm main = (MainContactForm)WaitForForm("MainContactForm");
            string[] names = Phone.Run(delegate ()
            {
                MainContactListBox list = (MainContactListBox)typeof(MainContactForm)
                    .GetField("listBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
                return list.Items.ConvertAll(delegate (MyContact mc) { return mc.Name; }).ToArray();
            });
            // Most recent first, after the contacts with a new message.
            Assert.Equal(new[] { "+48500100200", "Kowalski, Piotr", "Nowak, Anna" }, names);

            Phone.Run(delegate () { main.Close(); });
            Assert.True(Phone.WaitFor(finished));
        }

        [Fact]
        public void FirstRunAsksLanguageAndBackgroundAndDecliningTheLicenceEnds()
        {
            LaterRun();
            Save(GlobalOptions.language, "");
            StampLicence("");
            Func<bool> finished = Start();

            Form picker = WaitForForm("LangSelectSmForm");
            SoftKey(picker, 0); // 1 English
            SoftKey(picker, 0); // 1 Black background
            Assert.Equal("EN", new MyRegistryKey("Language", "", false).LoadAndGet());
            Assert.Equal("default_black", new MyRegistryKey("ColorScheme", "", false).LoadAndGet());

            SoftKey(WaitForForm("LicenseForm"), 1); // Decline
            Assert.True(Phone.WaitFor(finished));
            Assert.Null(Phone.Open("AboutForm"));
            Assert.Null(Phone.Open("MainContactForm"));
        }

        [Fact]
        public void LicenceIsShownUntilAcceptedAndAgainAfterAVersionChange()
        {
            LaterRun();
            StampLicence("1.1.1"); // accepted for another version
            Func<bool> finished = Start();
            SoftKey(WaitForForm("LicenseForm"), 0); // Accept
            SoftKey(WaitForForm("AboutForm"), 0);
            CloseMain();
            Assert.True(Phone.WaitFor(finished));
            Assert.Equal(Utils.AppVersion(3), new MyRegistryKey("Version", "", false).LoadAndGet());

            finished = Start();
            Form first = WaitForForm("AboutForm");
            Assert.Null(Phone.Open("LicenseForm"));
            SoftKey(first, 0);
            CloseMain();
            Assert.True(Phone.WaitFor(finished));
        }

        [Fact]
        public void ChosenLanguageLoadsItsFileAndAMissingFileFallsBackToEnglish()
        {
            Save(GlobalOptions.language, "PL");
            Assert.Equal("Anuluj", Phone.Run(delegate () { return LocalString.Load(); }).cancel);

            GlobalOptions.language.Value = "XX";
            LocalString lang = null;
            Func<bool> loaded = Phone.Post(delegate () { lang = LocalString.Load(); });
            Form message = WaitForForm("MessageBoxForm");
            Phone.Run(delegate () { message.DialogResult = DialogResult.OK; });
            Assert.True(Phone.WaitFor(loaded));
            Assert.Equal("Cancel", lang.cancel);
            Assert.Equal("EN", (string)GlobalOptions.language);
        }

        [Fact]
        public void TrialOverEndsTheProgramAfterAbout()
        {
            LaterRun();
            Save(GlobalOptions.trialStart, DateTime.Today.AddDays(-Trial.TRIAL_DAYS).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            Func<bool> finished = Start();

            Form about = WaitForForm("AboutForm");
            Assert.Contains(Phone.Lang.upgradeNeed, Phone.Run(delegate () { return about.Controls[2].Text; }));
            SoftKey(about, 0);
            Assert.True(Phone.WaitFor(finished));
            Assert.Null(Phone.Open("MainContactForm"));
        }
    }

    static class RegistryKeyTest
    {
        public static string LoadAndGet(this MyRegistryKey key)
        {
            key.Load();
            return key;
        }
    }
}
