/*
 * Starts the application by reading the display DPI, loading the matching image assembly and
 * shared text formats, and reading settings from the registry. It then runs a series of startup
 * checks and dialogs, any of which can end the program before the main form appears: the language
 * and colour setup, the platform check, the .NET Compact Framework check, the licence dialog, the
 * about dialog and the day count. After these checks it sets up notifications and, if enabled, the
 * rotation sensor. It then runs MainContactForm until that form closes and shuts down the sensor
 * and notifications afterwards. ReplyRqst passes reply requests to whatever is subscribed to the
 * static event.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using InTheHand.WindowsMobile.PocketOutlook;
using Microsoft.Win32;
using System.Drawing;
using Sensors;
using Notifications;
using System.Runtime.CompilerServices;
using BetterSMS.MainScreen;
using BetterSMS.Options;
using InTheHand.WindowsCE.Forms;

namespace BetterSMS
{
    internal static class Program
    {
        public static readonly string APP_TITLE = "SMS at Hand";
        public static readonly Color AAHColor = Color.FromArgb(0, 188, 242);
        public static readonly int MMOVE_MARGIN = 8;

        /// <summary>
        /// These references are readonly but start with default settings; InitGlobals sets their
        /// alignment and flags, so drawing code sees the final formats only after Main has called
        /// it.
        /// </summary>
        public static readonly StringFormat drawFormatLeft = new StringFormat();
        public static readonly StringFormat drawFormatLeftClip = new StringFormat();
        public static readonly StringFormat drawFormatRight = new StringFormat();
        public static readonly StringFormat drawFormatCenter = new StringFormat();
        public static readonly StringFormat drawFormatRightBottom = new StringFormat();
        public static readonly StringFormat drawFormatLeftTop = new StringFormat();
        /// <summary>
        /// Both stay null until InitGlobals loads them.
        /// </summary>
        public static Assembly imageHiLowAssembly = null;
        public static Assembly imageCommonAssembly = null;

        /// <summary>
        /// Starts as a default LocalString and is replaced only at the LocalString.Load call in
        /// Main.
        /// </summary>
        public static LocalString lang = new LocalString();

        public static OutlookSession outlook;

        public static event EventHandler ReplyRqstHandler;

        public static bool isHiDpi;
        public static Point Dpi;
        public static int maxScreen; // maximum of the X and Y screen resolution
	    /// <summary>
	    /// Each slow step below saves the current cursor, shows the wait cursor, and restores the
	    /// saved cursor afterwards.
	    /// </summary>
	    [MTAThread]
        private static void Main()
        {
            
            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            // Runs before any dialog, so DPI, screen size, image assemblies and string formats are
            // already set when the first form is shown.
            InitGlobals();
            GlobalOptions.LoadFromRegistry();
            Cursor.Current = oldCursor;
            // An empty language or an empty colour scheme sends the user to the selection dialog;
            // any result other than Yes ends the program.
            if ((string)GlobalOptions.language == ""
                || (string)GlobalOptions.colorScheme == "")
            {
                using (LangSelectSmForm lsf = new LangSelectSmForm(LocalString.languages))
                {
                    lsf.ShowDialog();
                    if (lsf.DialogResult != DialogResult.Yes)
                        return;
                }
            }
            else
            {
                // The saved language is compared with entry [0, 1] of the languages table; on a
                // match the default LocalString is kept and nothing is loaded.
                if ((string)GlobalOptions.language != LocalString.languages[0, 1])
                {
                    oldCursor = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;
                    lang = LocalString.Load();
                    Cursor.Current = oldCursor;
                }
            }

            // Only the Smartphone platform continues; any other platform gets a message in the
            // current language and the program quits.
            if (SystemSettingsHelper.Platform != WinCEPlatform.Smartphone)
            {
                MessageBox.Show(
                    lang.thisVerReqStd,
                    APP_TITLE,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand,
                    MessageBoxDefaultButton.Button1
                );
                return;
            }

            bool CFIsInstalled;
            string CFVer;

            // When the suppress flag is set, the runtime check is skipped entirely.
            if(!GlobalOptions.cFWarningSuppress)
            {
                Utils.ActualCF(out CFIsInstalled, out CFVer);
                if(!CFIsInstalled)
                {
                    MessageBox.Show(
                        string.Format(lang.netCFMess1, CFVer),
                        APP_TITLE,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button1
                    );
                    // Button2, which is No, is the default here, so accepting the default ends the
                    // program.
                    if (DialogResult.No == MessageBox.Show(
                        lang.netCFMess2,
                        APP_TITLE,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2
                    )) return;
                    // Answering No stores the suppress flag so the check is skipped on later
                    // starts; either answer continues startup.
                    if (DialogResult.No == MessageBox.Show(
                        lang.netCFMess3,
                        APP_TITLE,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1
                    ))
                    {
                        GlobalOptions.cFWarningSuppress.Value = true;
                        GlobalOptions.cFWarningSuppress.Save();
                    }
                }
            }

            oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            GlobalOptions.LoadMyText();
            GlobalOptions.LoadEmotic();
            Cursor.Current = oldCursor;

            // On a mismatch, auto start is removed if firstTimeMain is set, and the licence dialog
            // must return Yes or the program ends.
            if (!LicenceMngm.VersionsMatch())
            {
                if (GlobalOptions.firstTimeMain)
                    OptionsMain.RemoveAutoStart();

                using (LicenseForm lf = new LicenseForm())
                {
                    lf.ShowDialog();
                    if (lf.DialogResult != DialogResult.Yes)
                        return;
                }
            }

            // The day count is taken before the about dialog but tested after it, so the dialog is
            // still shown when days is zero or less, and then the program quits.
            int days = Trial.CheckDays();

            using (AboutForm af = new AboutForm())
            {
                af.ShowDialog();
            }

            if (days <= 0)
                return;

            oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            NotifMain.Setup();
            Cursor.Current = oldCursor;

            // The value from CreateSensor overwrites autoRotation for this run without saving it,
            // so a failed sensor turns rotation off and the cleanup check after Application.Run
            // then skips DisposeSensor.
            if (GlobalOptions.autoRotation && GlobalOptions.autoRotationOEM != -1)
            {
                oldCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                GlobalOptions.autoRotation.Value = GSensor.CreateSensor();
                if (GlobalOptions.autoRotation)
                {
                    GSensor.On();
                    GSensor.RotateIfNecessary();
                }
                Cursor.Current = oldCursor;
            }
            // Blocks until the main form closes.
            Application.Run(new MainContactForm());

            if (GlobalOptions.autoRotation && GlobalOptions.autoRotationOEM != -1)
            {
                GSensor.DisposeSensor();
            }
            // Undoes the NotifMain.Setup call made before the main form opened.
            NotifMain.SwitchOff();
        }

        public static void ReplyRqst(MyContact mc, ItemId itemId)
        {
            // The event is raised with a null sender and an EventArgsO that wraps the contact and
            // item id; with no subscriber nothing happens.
            if (ReplyRqstHandler != null)
                ReplyRqstHandler(null, new EventArgsO(mc, itemId));
        }


        private static void InitGlobals()
        {
            // A temporary control supplies a Graphics object for reading screen DPI; both are
            // disposed right after.
            using (Control c = new Control())
            {
                using (Graphics g = c.CreateGraphics())
                {
                    // Above 131 DPI counts as high, e.g. 192 DPI loads FenneVoHi.dll, while
                    // 96 or 128 DPI loads FenneVoLow.dll.
                    isHiDpi = (g.DpiX) > 131;
                    Dpi = new Point((int)g.DpiX, (int)g.DpiY);
                }
            }

            // The larger screen dimension, so a 240 by 320 screen gives 320 in either orientation.
            maxScreen = Math.Max(Metrics.GetSystemMetrics(Metrics.SystemMetrics.SM_CXSCREEN),
                                 Metrics.GetSystemMetrics(Metrics.SystemMetrics.SM_CYSCREEN));

            if (isHiDpi)
            {
                // The DLL is loaded from the folder returned by Utils.GetAppPath.
                imageHiLowAssembly = Assembly.LoadFrom(Utils.GetAppPath() + @"\FenneVoHi.dll");
            }
            else
            {
                imageHiLowAssembly = Assembly.LoadFrom(Utils.GetAppPath() + @"\FenneVoLow.dll");
            }
            imageCommonAssembly = FenneVo.Main.GetAssembly();

            // Every format except drawFormatLeftClip sets NoClip, so only drawFormatLeftClip keeps
            // the default clipping.
            drawFormatLeft.Alignment = StringAlignment.Near;
            drawFormatLeft.LineAlignment = StringAlignment.Center;
            drawFormatLeft.FormatFlags = StringFormatFlags.NoClip;
            drawFormatLeftClip.Alignment = StringAlignment.Near;
            drawFormatLeftClip.LineAlignment = StringAlignment.Center;
            drawFormatRight.Alignment = StringAlignment.Far;
            drawFormatRight.LineAlignment = StringAlignment.Center;
            drawFormatRight.FormatFlags = StringFormatFlags.NoClip;
            drawFormatCenter.Alignment = StringAlignment.Center;
            drawFormatCenter.LineAlignment = StringAlignment.Center;
            drawFormatCenter.FormatFlags = StringFormatFlags.NoClip;
            drawFormatRightBottom.Alignment = StringAlignment.Far;
            drawFormatRightBottom.LineAlignment = StringAlignment.Far;
            drawFormatRightBottom.FormatFlags = StringFormatFlags.NoClip;
            drawFormatLeftTop.Alignment = StringAlignment.Near;
            drawFormatLeftTop.LineAlignment = StringAlignment.Near;
            drawFormatLeftTop.FormatFlags = StringFormatFlags.NoClip;
        }
    }
}
