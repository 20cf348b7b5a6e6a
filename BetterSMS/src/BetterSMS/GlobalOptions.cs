using System;
using System.Reflection;

namespace BetterSMS
{
    /// <summary>
    /// BetterSMS's settings. Each MyRegistryKey is one value under HKCU\Software\ + Program.APP_TITLE;
    /// the type of its default decides which cast reads it (bool, int or string).
    /// </summary>
    public static class GlobalOptions
    {
        /// <summary>
        /// Values of contactsSortOrder, in the order of SortContactsType.
        /// </summary>
        public enum ContactsSortOrder
        {
            ByMostCount = 0,
            ByAlpha = 1,
            ByIncomingTime = 2
        }

        // An empty language or colour scheme marks the first run.
        public static MyRegistryKey language = new MyRegistryKey("Language", "", false);
        public static MyRegistryKey colorScheme = new MyRegistryKey("ColorScheme", "", false);
        public static MyRegistryKey cFWarningSuppress = new MyRegistryKey("CFWarningSuppress", false, false);
        public static MyRegistryKey firstTimeMain = new MyRegistryKey("FirstTimeMain", true, false);
        public static MyRegistryKey firstTimeConversation = new MyRegistryKey("FirstTimeConversation", true, false);
        public static MyRegistryKey autoRotation = new MyRegistryKey("AutoRotation", false, false);
        public static MyRegistryKey autoRotationOEM = new MyRegistryKey("AutoRotationOEM", -1, false);
        public static MyRegistryKey homeScreenMenu = new MyRegistryKey("HomeScreenMenu", false, false);
        public static MyRegistryKey homeScreenSplash = new MyRegistryKey("HomeScreenSplash", true, false);
        public static MyRegistryKey showContactHistory = new MyRegistryKey("ShowContactHistory", true, false);
        public static MyRegistryKey conversBodyTxtSize = new MyRegistryKey("ConversBodyTxtSize", 9, false);
        public static MyRegistryKey conversEditorTxtSize = new MyRegistryKey("ConversEditorTxtSize", 10, false);
        public static MyRegistryKey conversAutoSIP = new MyRegistryKey("ConversAutoSIP", false, false);
        public static MyRegistryKey warnURLNavigation = new MyRegistryKey("WarnURLNavigation", true, false);
        public static MyRegistryKey showGraphEmos = new MyRegistryKey("ShowGraphEmos", true, false);
        public static MyRegistryKey conversSysScrollbar = new MyRegistryKey("ConversSysScrollbar", false, false);
        public static MyRegistryKey conversCalendarIcon = new MyRegistryKey("ConversCalendarIcon", true, false);
        public static MyRegistryKey conversFiltrIcon = new MyRegistryKey("ConversFiltrIcon", true, false);
        public static MyRegistryKey conversTalksIcon = new MyRegistryKey("ConversTalksIcon", true, false);
        public static MyRegistryKey conversNewSmsIcon = new MyRegistryKey("ConversNewSmsIcon", true, false);
        public static MyRegistryKey editorScrollbar = new MyRegistryKey("EditorScrollbar", false, false);
        public static MyRegistryKey autocorrection = new MyRegistryKey("Autocorrection", true, false);
        public static MyRegistryKey warnMessDeleting = new MyRegistryKey("WarnMessDeleting", true, false);
        public static MyRegistryKey warnOfFilterActive = new MyRegistryKey("WarnOfFilterActive", true, false);
        public static MyRegistryKey includeTalks = new MyRegistryKey("IncludeTalks", true, false);
        /// <summary>
        /// SmsFilter index: all, only from me, only to me.
        /// </summary>
        public static MyRegistryKey smsViewFilter = new MyRegistryKey("SmsViewFilter", (int)SmsFilter.ALL, false);
        /// <summary>
        /// 0 most items, 1 alphabetical, 2 most recent (SortContactsType).
        /// </summary>
        public static MyRegistryKey contactsSortOrder = new MyRegistryKey("ContactsSortOrder", (int)ContactsSortOrder.ByIncomingTime, false);
        /// <summary>
        /// Date of the first run, kept for Trial as yyyy-MM-dd.
        /// </summary>
        public static MyRegistryKey trialStart = new MyRegistryKey("TrialStart", "", false);

        /// <summary>
        /// The phone's theme hue (HKCU\Software\Microsoft\Color "BaseHue"), re-read by LoadBaseHue.
        /// </summary>
        static MyRegistryKey systemBaseHue = new MyRegistryKey("BaseHue", 0, false, "Software\\Microsoft\\Color");
        public static int baseHue;

        // The phone's own messaging settings, kept where the phone keeps them.
        static MyRegistryKey smsUnicode = new MyRegistryKey("SMSUnicode", false, false, "Software\\Microsoft\\Inbox\\Settings");
        static MyRegistryKey smsNoSentMsg = new MyRegistryKey("SMSNoSentMsg", false, true, "System\\Inbox\\Settings");

        /// <summary>
        /// An outgoing call shorter than this counts as a short one, e.g. an answering machine.
        /// </summary>
        public static TimeSpan minTalkTS = new TimeSpan(0, 0, 10);

        public static string[] myEmotic = { ":-)", ";-)", ":-D", ":-7", ":-(", ":-{", ":-O", ":'-(",
                                              "X-(", ":-P", ":-*", ":-X", "|-O", "|-o", ":[", ":-/" };

        static GlobalOptions()
        {
            MyRegistryKey.appSoftwareKEY = "Software\\" + Program.APP_TITLE;
        }

        /// <summary>
        /// Loads every setting of this class; a value missing from the registry keeps its default.
        /// </summary>
        public static void LoadFromRegistry()
        {
            foreach (FieldInfo fi in typeof(GlobalOptions).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (fi.FieldType == typeof(MyRegistryKey))
                    ((MyRegistryKey)fi.GetValue(null)).Load();
            }
            LoadBaseHue();
        }

        /// <summary>
        /// Returns true when the phone's theme hue changed since the last load.
        /// </summary>
        public static bool LoadBaseHue()
        {
            systemBaseHue.Load();
            if (baseHue == (int)systemBaseHue)
                return false;
            baseHue = systemBaseHue;
            return true;
        }

        /// <summary>
        /// Fills Program.lang.myTexts with the texts the user saved; entries never saved keep the
        /// language's defaults.
        /// </summary>
        public static void LoadMyText()
        {
            LoadList("MyText", Program.lang.myTexts);
        }

        public static void SaveMyText()
        {
            SaveList("MyText", Program.lang.myTexts);
        }

        public static void LoadEmotic()
        {
            LoadList("Emotic", myEmotic);
        }

        public static void SaveEmotic()
        {
            SaveList("Emotic", myEmotic);
        }

        static void LoadList(string name, string[] list)
        {
            for (int i = 0; i < list.Length; i++)
            {
                MyRegistryKey key = new MyRegistryKey(name + i, list[i], false);
                key.Load();
                list[i] = key;
            }
        }

        static void SaveList(string name, string[] list)
        {
            for (int i = 0; i < list.Length; i++)
                new MyRegistryKey(name + i, list[i], false).Save();
        }

        public static bool IsUnicodeSetForSMS()
        {
            smsUnicode.Load();
            return smsUnicode;
        }

        public static void SetUnicodeForSMS()
        {
            smsUnicode.SaveIfDiff(true);
        }

        public static void ResetUnicodeForSMS()
        {
            smsUnicode.SaveIfDiff(false);
        }

        public static bool IsSetSentNotification()
        {
            smsNoSentMsg.Load();
            return !smsNoSentMsg;
        }

        public static void SwitchOnSentNotification()
        {
            smsNoSentMsg.SaveIfDiff(false);
        }

        public static void SwitchOffSentNotification()
        {
            smsNoSentMsg.SaveIfDiff(true);
        }
    }
}
