/*
 * Exercises the options dialog on the phone UI thread. Options builds an AllOptionsFormSM, lets
 * the test set controls looked up by name, then presses Done or Cancel. Answering polls for
 * message boxes on a timer, records their texts and closes them, so modal boxes never block the
 * test. Settings gives each test empty device data, English and auto-rotation off. After each
 * dialog the tests reload GlobalOptions from the registry, so the assertions see what was stored.
 * The auto-rotation tests play sensor events through registry values and call the internal
 * Sensors.GSensor by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BetterSMS.Options;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;
using ScreenOrientation = Microsoft.WindowsCE.Forms.ScreenOrientation;
using Xunit;

namespace BetterSMS.Tests
{
    /// <summary>
    /// The options dialog the main and conversation screens open (Tools > Options), and what its
    /// settings do: start at boot, language, auto-rotation.
    /// </summary>
    [Collection("Phone")]
    public class OptionsTests
    {
        /// <summary>
        /// The tests write EventChanged DWORDs under this key to play the sensor's events, then
        /// watch the screen orientation.
        /// </summary>
        const string GSensorKey = @"HKEY_LOCAL_MACHINE\Software\HTC\HTCSensor\GSensor";


        /// <summary>
        /// Opens the dialog as the menus do (every page initialised), lets change set its controls,
        /// then confirms with Done or leaves with Cancel. Gives the texts of the message boxes
        /// shown meanwhile, each answered with OK.
        /// </summary>
        static List<string> Options(Action<Func<string, Control>> change, bool done = true)
        {
            return Answering(delegate
            {
                using (AllOptionsFormSM form = new AllOptionsFormSM())
                {
                    // Single fails the test when a name matches no control or several, so a
                    // renamed control shows up at once.
                    change(name => form.Controls.Find(name, true).Single());
                    // Soft key 0 is Done and 1 is Cancel; the using disposes the dialog whichever
                    // one was pressed.
                    form.Menu.MenuItems[done ? 0 : 1].PerformClick();
                }
            });
        }

        /// <summary>
        /// Runs a on the UI thread; the message boxes it shows are answered with OK, and their
        /// texts handed back.
        /// </summary>
        internal static List<string> Answering(Action a)
        {
            List<string> texts = new List<string>();
            Phone.Run(delegate
            {
                // A Windows Forms timer ticks through the message loop, and the modal boxes a
                // shows keep that loop pumping, so the timer can close them while a waits.
                using (Timer timer = new Timer())
                {
                    timer.Interval = 100;
                    timer.Tick += delegate
                    {
                        // ToList takes a snapshot, because closing a box changes
                        // Application.OpenForms during the loop.
                        foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                        {
                            // The box text sits in the non-public field msgbox_text; it is read
                            // before Close, and closing returns control to the code that showed
                            // the box.
                            texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                            box.Close();
                        }
                    };
                    // Enabled before a runs, so even a box shown at once is caught; leaving the
                    // using disposes the timer, so no tick follows a.
                    timer.Enabled = true;
                    a();
                }
            });
            return texts;
        }

        /// <summary>
        /// The settings as the program has them after a first run in English.
        /// </summary>
        static void Settings()
        {
            // Empty device data in a new folder: no contacts or messages.
            Phone.Data("");
            Phone.Run(delegate
            {
                GlobalOptions.LoadFromRegistry();
                GlobalOptions.language.SaveIfDiff("EN");
                GlobalOptions.autoRotation.SaveIfDiff(false);
                // Program.lang is replaced after English is saved, so the strings the tests
                // compare against are built anew.
                Phone.Lang = new LocalString();
            });
        }

        static object GSensor(string method)
        {
            // Resolves the internal type by name and invokes its public static parameterless
            // method with a null target.
            return Phone.Program.Assembly.GetType("Sensors.GSensor").GetMethod(method).Invoke(null, null);
        }

        [Fact]
        public void DoneSavesTheChangedOptionsAndCancelNothing()
        {
            Settings();
            GlobalOptions.warnURLNavigation.SaveIfDiff(true);
            // Both start values differ from what change sets, so Cancel and Done can be told
            // apart.
            GlobalOptions.conversBodyTxtSize.SaveIfDiff(9);
            Action<Func<string, Control>> change = control =>
            {
                ((CheckBox)control("checkBoxWarnURL")).Checked = false;
                ((ComboBox)control("comboBoxFontBody")).SelectedIndex = 0;
            };

            Options(change, false);
            GlobalOptions.LoadFromRegistry();
            Assert.True((bool)GlobalOptions.warnURLNavigation);
            // Cancel left both stored values as they were.
            Assert.Equal(9, (int)GlobalOptions.conversBodyTxtSize);

            Options(change);
            GlobalOptions.LoadFromRegistry();
            Assert.False((bool)GlobalOptions.warnURLNavigation);
            // Done stored the unchecked box, and font index 0 was saved as 11 in place of the
            // earlier 9.
            Assert.Equal(11, (int)GlobalOptions.conversBodyTxtSize);
        }

        [Fact]
        public void StartAtBootPutsAShortcutToTheProgramInThePhonesStartupFolder()
        {
            Settings();
            // Startup folder plus the program's APP_TITLE plus ".lnk".
            string link = Path.Combine(OptionsMain.GetFolderPath(Environment.SpecialFolder.Startup), Phone.Program.GetField("APP_TITLE").GetValue(null) + ".lnk");
            bool shown = false;

            Options(control => ((CheckBox)control("checkBoxAutostart")).Checked = true);
            // The shortcut's text must contain the program's assembly location.
            Assert.Contains(Phone.Program.Assembly.Location, File.ReadAllText(link));

            Options(control =>
            {
                CheckBox box = (CheckBox)control("checkBoxAutostart");
                // Recorded as the dialog opens, to prove the checkbox reflects the shortcut
                // already there.
                shown = box.Checked;
                box.Checked = false;
            });
            Assert.True(shown);
            Assert.False(File.Exists(link));
        }

        [Fact]
        public void AnotherLanguageIsSavedAndItsRestartNoticeShown()
        {
            Settings();
            try
            {
                // Index 1 saves "PL", and the only box shown is the restart notice in that
                // language.
                List<string> shown = Options(control => ((ComboBox)control("comboLang")).SelectedIndex = 1);

                GlobalOptions.LoadFromRegistry();
                Assert.Equal("PL", (string)GlobalOptions.language);
                Assert.Equal(new[] { "Uruchom aplikację ponownie, aby zmiany zostały wprowadzone" }, shown);

                // A language the list lacks (a translator's own file) is kept, and the other pages save.
                GlobalOptions.language.SaveIfDiff("DE");
                GlobalOptions.warnURLNavigation.SaveIfDiff(true);
                // No box this time, since the language combo was left alone while another page
                // changed.
                Assert.Empty(Options(control => ((CheckBox)control("checkBoxWarnURL")).Checked = false));
                GlobalOptions.LoadFromRegistry();
                Assert.Equal("DE", (string)GlobalOptions.language);
                Assert.False((bool)GlobalOptions.warnURLNavigation);
            }
            finally
            {
                // Resets to English in finally, so later tests see English strings even when an
                // assertion fails.
                Settings();
            }
        }

        [Fact]
        public void AutoRotationWithAPhoneTypeTurnsTheScreenAsTheSensorSays()
        {
            Settings();
            // A sensor value is already present before auto-rotation is enabled.
            Registry.SetValue(GSensorKey, "EventChanged", 2, RegistryValueKind.DWord);
            try
            {
                Options(control =>
                {
                    ((CheckBox)control("checkBoxAutorotation")).Checked = true;
                    ((ComboBox)control("comboBoxAutorotation")).SelectedIndex = 1;
                });
                GlobalOptions.LoadFromRegistry();
                // Auto-rotation was saved as on with phone type index 1.
                Assert.True((bool)GlobalOptions.autoRotation);

                // A form of the program coming to the front switches the sensor on; then the phone turns.
                Phone.Run(() => GSensor("On"));
                Registry.SetValue(GSensorKey, "EventChanged", 0, RegistryValueKind.DWord);
                // Gives the sensor handling up to five seconds to turn the screen to 90 degrees.
                Assert.True(Phone.WaitFor(() => SystemSettings.ScreenOrientation == ScreenOrientation.Angle90));

                Options(control => ((CheckBox)control("checkBoxAutorotation")).Checked = false);
                Registry.SetValue(GSensorKey, "EventChanged", 1, RegistryValueKind.DWord);
                // With auto-rotation off, a new event must leave the screen at 90 degrees for 1.5
                // seconds; WaitFor returning false is the pass.
                Assert.False(Phone.WaitFor(() => SystemSettings.ScreenOrientation != ScreenOrientation.Angle90, 1500));
            }
            finally
            {
                // Always puts the screen back to 0 degrees for the tests that follow.
                Phone.Run(() => SystemSettings.ScreenOrientation = ScreenOrientation.Angle0);
            }
        }

        [Fact]
        public void AutoRotationStaysOffWithoutAPhoneTypeOrWithOneThePhoneLacks()
        {
            Settings();
            // Drops any sensor an earlier test created, so this test starts without one.
            Phone.Run(() => GSensor("DisposeSensor"));
            // Passing false means an absent subtree raises no exception.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\HTC\HTCSensor\GSensor\ModuleName", false);
            // Both type indexes leave auto-rotation off, each with its own warning: index 0
            // expects canNotSetAutoRot and index 2 canNotSetAutoRot2.
            foreach (int type in new[] { 0, 2 })
            {
                List<string> shown = Options(control =>
                {
                    ((CheckBox)control("checkBoxAutorotation")).Checked = true;
                    ((ComboBox)control("comboBoxAutorotation")).SelectedIndex = type;
                });
                GlobalOptions.LoadFromRegistry();
                Assert.False((bool)GlobalOptions.autoRotation);
                Assert.Equal(new[] { type == 0 ? Phone.Lang.canNotSetAutoRot : Phone.Lang.canNotSetAutoRot2 }, shown);
            }
        }
    }
}
