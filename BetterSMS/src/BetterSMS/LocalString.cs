/*
 * Holds every user-interface string as a public field whose initializer is the English text, and
 * swaps in another language by reading the whole object back from an XML file with XmlSerializer.
 * Load builds the file name from the language code in GlobalOptions.language, deserializes it, and
 * falls back to a fresh English instance when no file is wanted, the file is missing or reading
 * fails; on that fallback it also resets the option to the first code in languages. Save writes an
 * instance out in the same XML shape, so a saved file can serve as a template for a translation.
 * During Load, three static handlers report unmapped XML content in message boxes without stopping
 * the read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using InTheHand.WindowsMobile.Forms;

namespace BetterSMS
{
    /// <summary>
    /// Store UI strigns for all languages
    /// </summary>
    public class LocalString
    {
        /// <summary>
        /// Available UI languages: display name and 2-letter language code (eg. "EN", "PL")
        /// </summary>
        [XmlIgnore]
        public static string[,] languages = { { "English" , "EN"},
                                              { "polski" , "PL"} };

        /// <summary>
        /// Serialized as an attribute of the root element, not as a child element. It holds a
        /// display name such as "English", while Load picks the file by the two-letter code held in
        /// GlobalOptions.language, so this value plays no part in choosing the file. The rows of
        /// languages pair a display name (column 0) with a code (column 1), and row 0 is the
        /// language served by the built-in defaults.
        /// </summary>
        [XmlAttribute]
        public string language = "English";

        /*
         * constant UI elements
         */

        public string menu = "Menu";
        /// <summary>
        /// XmlSerializer writes each public instance field as an element named after the field.
        /// Renaming a field therefore breaks existing language files: the old element becomes
        /// unknown and raises a message box in Load, and the renamed field keeps its English
        /// initializer.
        /// </summary>
        public string search_3d = "Search...";
        public string search = "Search";
        public string saveToDrafts = "Save to Drafts";
        public string goToDay = "Go to Day...";
        public string messageInfo = "Message Info";
        public string delete = "Delete";
        public string cancelMess = "Cancel Message";
        public string cancel = "Cancel";
        public string done = "Done";
        public string reply = "Reply";
        public string toManyRecip3d = "To Many Recipients...";
        public string forward = "Forward";
        public string resetDefNo = "Reset Default Number";
        public string filter = "Filter";
        public string filter3d = "Filter...";
        public string message = "Message";
        public string allMessages = "All Messages";
        public string onlyFromMe = "Only From Me";
        public string onlyToMe = "Only To Me";
        public string talks = "Talks";
        public string talk = "Talk";
        public string tools = "Tools";
        public string close = "Close";
        public string export3d = "Export...";
        public string options3d = "Options...";
        public string switchTo = "Switch to";
        public string send = "Send";
        public string myText = "My Text";
        public string emoticon = "Emoticon";
        public string edit3d = "Edit...";
        public string edit = "Edit";
        public string dismiss = "Dismiss";
        public string backToEdit = "Back to Edit";
        public string showInOutlook = "Show in Outlook";
        public string copyAndPaste3d = "Copy and Paste...";
        public string select = "Select";


        /*
         * Option menu
         */
        public string showOnConvers = "Show on conversation list";

        /// <summary>
        /// Any field that a language file leaves out keeps the English text given here.
        /// XmlSerializer creates the object through the parameterless constructor, so the
        /// initializers run first, and it then overwrites only the members it finds in the file.
        /// </summary>
        public string listHasChanged = "List has changed";
        public string deleteSelectedMessQM = "Delete the selected message?";
        public string options = "Options";

        //option tab page header
        public string mainOptions = "Main";
        /// <summary>
        /// Tab page headers of the options screen; each one is a separate element, so each can be
        /// translated on its own.
        /// </summary>
        public string contactsOptions = "Contacts";
        public string messagesOptions = "Messages";
        public string conversOptions = "Conversation";
        public string smsEditorOptions = "Editor";
        public string colorsOptions = "Colors";
        public string otherOptions = "Others";

        //option controls labels
        public string startAtBoot = "Start at boot";
        /// <summary>
        /// Labels and messages for the options controls. Several of them are whole sentences that
        /// are shown as they stand, so a translation may change their wording freely.
        /// </summary>
        public string homeScreenMenuNotif = "New SMS notification (menu)";
        public string homeScreenSplashNotif = "New SMS notification (splash)";
        public string homeScreenNotif = "New SMS notification (bubble)";
        public string autoRotation = "Auto rotation";
        public string choosePhoneType = "Choose your phone type:";
        public string pleaseSelect = "Please select";
        public string canNotSetAutoRot = "Can not set autorotation - no phone type set";
        public string canNotSetAutoRot2 = "Can not set autorotation for this phone";
        public string unableNotSetAutoRot = "Sorry, unable to set autostart";
        public string unableToResetBoot = "Sorry, unable to reset autostart. Try delete shortcut manually in your autostart folder.";
        public string languageChoice = "Language";
        public string restartToEffect = "You have to restart application in order changes take effect";
        public string showContactHistory = "Show contact history";
        public string rebootRequired = "To take effect of this option may require device rebooting.";
        public string showSentNotifiation = "Show sent notification";
        public string useUnicode = "Use Unicode when necessary";
        public string warnWhenDeleting = "Warn when deleting messages";
        public string messBodyTextSize = "Message body text size:";
        public string warnBeforeNavig = "Warn before navigating URL";
        public string showSystemScrollBar = "Show system scrollbar";
        public string graphEmoticons = "Graphic emoticons";
        public string showCalendIcon = "Show calendar icon";
        public string showFilterIcon = "Show filter icon";
        public string showTalkIcon = "Show talk icon";
        public string showNewSmsIcon = "Show new SMS icon";
        public string autoCorrectCapitals = "Autocorrect capital letters";
        public string editorTextSize = "Editor text size:";
        public string sipAutoshow = "SIP auto show";
        public string showScrollBar = "Show scroll bar";
        
        /// <summary>
        /// The trailing underscore is there because default is a C# keyword; the XML element is
        /// therefore named default_ as well, and a language file must use that name.
        /// </summary>
        public string default_ = "default";
        public string default_black = "default with black bkg";
        public string default_white = "default with white bkg";
        public string blackSelection = "Inverse color selection";
        public string customColTheme = "Custom color theme";
        public string conversIcons = "Conversation icons";
        public string contactIcons = "Contact icons";

        //recomendation window
        public string chooseStartColors = "Select initial background color style. It may be changed later.";
        /// <summary>
        /// Two choices offered in the first-run colour recommendation, paired with the prompt
        /// above.
        /// </summary>
        public string blackBackground = "Black background";
        public string whiteBackground = "White background";

        
        /*
         * export options
         */

        public string export = "Export";
        /// <summary>
        /// Has the same English text as export but is its own element, so the two can be translated
        /// differently.
        /// </summary>
        public string exportGo = "Export";
        public string historyExpToFile = "History exported to file: ";
        public string historyExpToDir = "History exported to folder: ";
        public string dirCreationFailed = "Directory creation failed. ";
        public string allContacts = "All Contacts";
        public string asHTML = "As HTML";


        /// <summary>
        /// Option label for a warning that a message filter is active.
        /// </summary>
        public string warnOfFilter = "Warn of filter being active";


        /// <summary>
        /// Caption for the help shown on first use; the text variants below differ by device type.
        /// </summary>
        public string firstTimeHelp = "First Time Help";

        //SM help text
        public string firstTimeHelpSM = "[RIGHT] change filter,\n[LEFT] via Calendar jump,\n";

        //PPC help text
        public string firstTimeHelpPPC = "Double tap to see message details or reply. Tap and hold for context menu.";

        //common help text
        public string firstTimeHelpMainSM = "[ENTER] conversation, [RIGHT] set order. Contact items are being added automatically when any SMS to or from Contact exists. First time if there is no contact on the list use \"To New Contact\" command.";

        /// <summary>
        /// The quotation marks inside are escaped with backslashes, so the value itself contains
        /// plain " characters around To New Contact.
        /// </summary>
        public string firstTimeHelpMainPPC = "Tap Contact to enter conversation. Contact items are being added automatically when any SMS to or from Contact exists. First time if there is no contact on the list use \"To New Contact\" command.";
        public string noCalls = "No calls";

        public string filterTurnedOff = "SMS filter has been turned off";

        public string unableToSend = "Unable to send SMS because of message service error.";

        public string unableToSaveDrafts = "Unable to save to drafts  because of message service error.";

        public string newMessageFrom = "New message from:";
        public string selectText = "Select text:";

        public string editText = "Edit text:";
        /// <summary>
        /// Preset texts offered to the user. XmlSerializer writes the array as one element with a
        /// child string element per entry. When a language file lists this element, the whole array
        /// comes from the file, so a translation may hold more or fewer than these ten entries.
        /// </summary>
        public string[] myTexts = {"What are you up to?",
                                            "Just checking in...",
                                            "Where are you?",
                                            "Check this out!",
                                            "I'll be right there.",
                                            "I'm running late.",
                                            "I'll get back to you",
                                            "Urgent! Please reply ASAP.",
                                            "Let's catch up soon",
                                            "Signature"};

        /// <summary>
        /// searchResult is a composite format string: {0} receives the count, so "Result: {0}
        /// found" with 3 becomes "Result: 3 found".
        /// </summary>
        public string noMessToSearch = "No messages to search";
        public string searchTxtEmpty = "Search text is empty";
        public string searchResult = "Result: {0} found";
        public string stopped = "Stopped";
        public string enterSearchPattern = "Enter search string:";
        public string stop = "Stop";
        public string messTextCopy = "Message Text Copy";
        
        //description of text

        public string from = "From";
        /// <summary>
        /// Short labels describing a message's direction, folder and state.
        /// </summary>
        public string fromMe = "From me";
        public string to = "To";
        public string unsent = "unsent";
        public string folder = "Folder";
        public string aMomentAgo = "a moment ago";
        /// <summary>
        /// timeAgo and timeAgoAt put nothing between {0} and "ago", so whatever fills {0} decides
        /// the spacing. In timeAgoAt, {1} receives a second value. A translation must keep each
        /// index, because the arguments are matched by position number and not by their order in
        /// the text.
        /// </summary>
        public string timeAgo = "{0}ago";
        public string timeAgoAt = "{0}ago at {1}";
        public string yesterdayAt = "yesterday at {0}";
        public string daysAgoOnWeekday = "{0} days ago, on {1}";
        public string daysAgoOnDate = "{0} days ago";

        /// <summary>
        /// Fragments used to describe a contact's call history; once, twice and times are single
        /// words, not whole sentences.
        /// </summary>
        public string lastTalk = "last talk";
        public string noRegisteredTalk = "no registered talk";
        public string once = "once";
        public string twice = "twice";
        public string times = "times";
        public string youCouldntConn = "you couldn't connect";

        /// <summary>
        /// The plural form takes the count at {0}; the singular form takes no argument.
        /// </summary>
        public string youMissedCall = "you've missed call";
        public string youMissedCalls = "you've missed {0} calls";
        public string noMessage = "no message";

        /// <summary>
        /// The placeholders do not follow the same order in every sentence: in histSentence1, {2}
        /// is the time of the last message, while in histSentence2 it is {1} and the received count
        /// moves to {2}. A translation may reorder the words, but each index must keep its meaning.
        /// </summary>
        public string histSentence1 = "you've sent {0} and got {1} txt. msg. (last {2})";
        public string histSentence2 = "you've sent {0} (last {1}) and got {2} txt. msg.";
        public string histSentence3 = "you've got {0} txt. msg.";
        public string histSentence4 = "you've sent {0} txt. msg.";
        public string last = "last";
        public string and = "and";
        public string then = "then";
        public string but = "but";
        public string also = "also";

        /// <summary>
        /// Words and labels for saving a number or an e-mail address to a contact.
        /// </summary>
        public string save = "Save";
        public string contact = "Contact";
        public string type = "Type";
        public string addEmailToCont = "Add e-mail to contact";
        public string number = "Number";
        public string name = "Name";

        public string addPhoneToCont = "Add phone to contact";
        public string saveOrEmail = "Save to contacts or send e-mail?";
        public string yes = "Yes";
        public string no = "No";
        public string continueURL = "Continue to the following website?";
        public string notShowInFuture = "In the future, don't show this warning";
        public string callExcl = "Call";
        public string sendTxtMess = "Send Text Message";
        public string saveToCont = "Save to Contacts";
        public string verNumberCorr = "Verify the number is correct";

        /// <summary>
        /// Message shown when an upgrade is required.
        /// </summary>
        public string upgradeNeed = "Upgrade is needed!";

        /// <summary>
        /// Captions for the About and Help entries.
        /// </summary>
        public string about = "About";
        public string help = "Help";

        /// <summary>
        /// In deleteConversationQ, {0} is the message count and {1} is the contact; in
        /// deleteConversationQ2, {0} alone is the contact.
        /// </summary>
        public string contactChanged = "Some of the Contacts has changed. Application will rescan message folders.";
        public string contactRemoved = "Following contacts were removed from view:";
        public string noContactRemoved = "No contacts were removed from view.";
        public string callView = "Call";
        public string toNewContact = "To New Contact";
        public string clearEmptyCont = "Clear Empty Contacts";
        public string deleteConversation = "Delete Whole Conversation";
        public string deleteConversationQ = "Do you want to delete permanently conversation, i.e. all text messages ({0}) for contact {1}?";
        public string deleteConversationQ2 = "No message to delete. do you want to remove contact {0} from view?";
        public string exit = "Exit";
        public string addNumberToCont = "Add Number to Contacts";

        /// <summary>
        /// Captions for the three ways the contact list can be sorted.
        /// </summary>
        public string sortOrder = "Sort Order";
        public string sortAlpha = "Alphabetically";
        public string sortMostRecent = "Most Recent";
        public string sortMostCount = "Most Items Count";

        /// <summary>
        /// Shown when the contact list has no entries.
        /// </summary>
        public string contactListEmpty = "Contact list is empty. It means that you have no SMS in your system folders. Contact items are being added automatically.";

        /// <summary>
        /// Shown when the current filter leaves no contact to list.
        /// </summary>
        public string noContactForFil = "No Contact for this filter";
        public string pressBackKey = "Press BACK key!";


        //notification
        public string notification1a = "{0} new text messages, last at {1:t}:";
        /// <summary>
        /// {1:t} applies the standard 't' format specifier, which prints only the short time when
        /// the argument is a DateTime; a translation must keep the ':t' part to keep that
        /// formatting.
        /// </summary>
        public string notification1b = "{0} new text messages, last at {1:t}:";

        /// <summary>
        /// Notification texts: notification2 takes a time at {0}, while the 3a and 3b variants take
        /// no arguments.
        /// </summary>
        public string notification2 = "New text messages received at {0:t}:";
        public string notification3a = "new text messages, last:";
        public string notification3b = "new text messages, last:";
        public string hide = "Hide";

        //error messages
        public string errNoMem = "Sorry, not enough memory to load all data. Application will quit.";
        /// <summary>
        /// Error texts for fatal loading failures; their wording says the application will quit.
        /// </summary>
        public string errNoMessLoad = "Sorry, but application is not able to load data from the system folders and will quit";

        /// <summary>
        /// Platform requirement messages, one for each device edition.
        /// </summary>
        public string thisVerReqProf = "This version requires Windows Mobile Professional (for Pocket PC)";
        public string thisVerReqStd = "This version requires Windows Mobile Standard (for Smartphone)";

        /// <summary>
        /// {0} receives the installed framework version. The rest of the sentence is fixed text.
        /// </summary>
        public string netCFMess1 = "Your .Net Compact Framework version is {0}. You should upgrade it to 2.0.7045 (SP2) or newer 2.*. It's available free from microsoft.com. Refer to SMS Pocket support page at northwind-mobile.example for more directions.";
        
        
        /// <summary>
        /// A continue-or-stop question and a follow-up asking whether to warn again; both are plain
        /// text with no placeholders.
        /// </summary>
        public string netCFMess2 = "Application may not work correctly due to old .NET CF (sending, drafts, etc). Continue executing?";
        public string netCFMess3 = "Show this warning next time?";

        /// <summary>
        /// Shown when an upgrade does not match the installed application.
        /// </summary>
        public string notValidUpgrade = "It is not the valid upgrade version for your application. Can not continue.";

        //menu
        public string undo = "Undo";
        /// <summary>
        /// Standard edit-menu captions.
        /// </summary>
        public string cut = "Cut";
        public string copy = "Copy";
        public string paste = "Paste";
        public string clear = "Clear";
        public string selAll = "Select All";

        //licence
        public string accept = "Accept";
        /// <summary>
        /// Captions for the buttons that accept or decline the licence.
        /// </summary>
        public string decline = "Decline";

        /// <summary>
        /// {0} receives a version and {1} a second value shown after "for".
        /// </summary>
        public string acceptLicence = "Accept License Agreement to use v{0} for {1}";
        public string licenceAgreem = "License agreement";

        /// <summary>
        /// One long string joined from literals at compile time; "\n" marks line breaks. Because it
        /// is a public field, it is serialized like any other string and a language file can
        /// replace it.
        /// </summary>
        public string licenceAgreemContent = "NORTHWIND MOBILE SOFTWARE LICENSE TERM\n" +
"SMS POCKET\n" +
"\n" +
"These license terms are an agreement between Northwind Mobile Software and you.  Please read them.  They apply to the software named above. The terms apply to: full versions, trial versions, updates, for this software. By using the software, you accept these terms.  "+
"If you do not accept them, do not use the software.\n" +
"\n" +
"1.All copyrights to the software is and remains the property of NORTHWIND MOBILE SOFTWARE JOHN DOE. The underlying library is copyrighted property of  In The Hand Ltd.\n" +
"\n" +
"2.This software product is designed for use with mobile phone devices operating on Microsoft Windows Mobile 6 operating system.\n" +
"\n" +
"3.The software is licensed, not sold. This agreement only gives you some rights to use the software. "+
"You may not use, copy, emulate, clone, rent, lease, sell, modify, decompile, disassemble, otherwise reverse engineer, or transfer the software, or any subset of the software, except as provided for in this agreement.\n" +
"\n" +
"4.The software is provided for personal use only and not for use as a part of other system. It may be used on one personal device at the same time. To use on another device you should uninstall program from actually used device. You may make one backup copy. You may use it only to reinstall the software.\n" +
"\n" +
"5.The Trial Version is fully functional but grants you the right to the limited time of evaluation. The time is indicated in “About” window of the software. After the trial period expires you should not longer use software on the device it was evaluated. For further use you should purchase full version license. In particular Trial Version is provided to test and check compatibility with your phone device for your convenience before purchase.\n" +
"\n" +
"6.Users who purchased Full Version license will be entitled to get and use any updates produced to fix bugs or at the discretion of the author add new features.\n" +
"\n" +
"7.Support for user will be available through email and FAQ on www.northwind-mobile.example web page.\n" +
"\n" +
"8.The software is distributed „AS IS”. No warranty of any kind is expressed or implied. You use at your own risk. Neither the author nor the agents of the author will be liable for data loss, damages, loss of profits or any other kind of loss while using or misusing this software.\n" +
"\n" +
"9.Accepting question about license terms agreement at the first start of software user signifies acceptance of these terms and conditions of the license.\n" +
"\n" +
"© 2010 Northwind Mobile Software\n" +
"\n";


        /// <summary>
        /// A second licence text with fewer numbered terms and a closing trademark line. It is a
        /// separate element, so each variant is translated independently.
        /// </summary>
        public string licenceAgreemContentMP = "NORTHWIND MOBILE SOFTWARE LICENSE TERM\n" +
"SMS POCKET\n" +
"\n" +
"These license terms are an agreement between Northwind Mobile Software and you.  Please read them.  They apply to the software named above. The terms apply to: full versions, trial versions, updates, for this software. By using the software, you accept these terms."+
" If you do not accept them, do not use the software.\n" +
"\n" +
"1.All copyrights to the software is and remains the property of NORTHWIND MOBILE SOFTWARE JOHN DOE. The underlying library is copyrighted property of  In The Hand Ltd.\n" +
"\n" +
"2.This software product is designed for use with mobile phone devices operating on Microsoft Windows Mobile 6 operating system.\n" +
"\n" +
"3.The software is licensed, not sold. This agreement only gives you some rights to use the software. You may not use, copy, emulate, clone, rent, lease, sell, modify, decompile, disassemble, otherwise reverse engineer, or transfer the software, "+
"or any subset of the software, except as provided for in this agreement.\n" +
"\n" +
"4.The software is provided for personal use only and not for use as a part of other system. It may be used on one personal device at the same time. To use on another device you should uninstall program from actually used device. You may make one backup copy. "+
"You may use it only to reinstall the software.\n" +
"\n" +
"5.Users who purchased Full Version license will be entitled to get and use any updates produced to fix bugs or at the discretion of the author add new features.\n" +
"\n" +
"6.Support for user will be available through email and FAQ on www.northwind-mobile.example web page.\n" +
"\n" +
"7.The software is distributed „AS IS”. No warranty of any kind is expressed or implied. You use at your own risk. "+
"Neither the author nor the agents of the author will be liable for data loss, damages, loss of profits or any other kind of loss while using or misusing this software.\n" +
"\n" +
"8.Accepting question about license terms agreement at the first start of software user signifies acceptance of these terms and conditions of the license.\n" +
"\n" +
"© 2010 Northwind Mobile Software\n" +
"\n" +
"Microsoft, Windows Mobile is either registered trademarks or trademarks of Microsoft Corporation";

        /// <summary>
        /// Writes ls to filename as XML. The file is created, or overwritten if it exists. A
        /// failure is only reported in a message box and then swallowed, so the caller gets no sign
        /// of whether the write succeeded.
        /// </summary>
        public static void Save(LocalString ls, string filename)
        {
            // The serializer covers every public instance field. The static languages table is not
            // included, since XmlSerializer skips static members and the field is also marked
            // XmlIgnore.
            XmlSerializer serializer = new XmlSerializer(typeof(LocalString));
            TextWriter textWriter = null;
            try
            {
                // Created inside the try block, so an invalid path or a denied access ends up in
                // the catch block below.
                textWriter = new StreamWriter(filename);
                serializer.Serialize(textWriter, ls);
            }
            catch (Exception e)
            {
                // The exception text is added to the message; nothing is rethrown.
                MessageBox.Show("Unable to save local string. " + e.Message,
                        "SAH", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
            finally
            {
                // textWriter is still null when the StreamWriter constructor failed, so this check
                // avoids calling Close on nothing.
                if (textWriter != null)
                    textWriter.Close();
            }
        }

        /// <summary>
        /// Returns the strings for the current language option and never returns null. When the
        /// option is empty or equals languages[0, 1], no file is read and the English defaults are
        /// used. For any other code, such as "PL", the file &lt;application folder&gt;\lang_PL.xml
        /// is deserialized. Every failure path shows a message box and falls through to the English
        /// fallback at the end.
        /// </summary>
        public static LocalString Load()
        {
            // Stays null unless deserialization succeeds, and that null is the signal for the
            // fallback below.
            LocalString localString = null;

            // Both tests compare string values. An empty option and the code of row 0 both mean
            // that the built-in English fields are used without touching the disk.
            if ((string)GlobalOptions.language != "" &&
                (string)GlobalOptions.language != languages[0, 1])
            {
                // The code is used in the file name as it stands. For example, "PL" gives
                // "lang_PL.xml" in the folder returned by Utils.GetAppPath.
                string fileName = Utils.GetAppPath() + "\\" + "lang_" + (string)GlobalOptions.language + ".xml";
                if (File.Exists(fileName))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(LocalString));
                    // Unmapped XML content does not abort deserialization. Each of these events
                    // shows a message box and reading continues, so a file with a misspelled
                    // element still loads all the strings it names correctly.
                    serializer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);
                    serializer.UnknownAttribute += new XmlAttributeEventHandler(serializer_UnknownAttribute);
                    serializer.UnknownElement += new XmlElementEventHandler(serializer_UnknownElement);
                    FileStream fs = null;
                    try
                    {
                        // Opened for reading only. The stream is closed in the finally block
                        // whether or not deserialization succeeds.
                        fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                        XmlReaderSettings settings = new XmlReaderSettings();
                        // A document containing a DOCTYPE makes the reader throw. The catch block
                        // below then reports the error, and the English fallback follows.
                        settings.DtdProcessing = DtdProcessing.Prohibit;
                        // With no resolver, the reader does not fetch external resources that the
                        // document refers to.
                        settings.XmlResolver = null;
                        // The root element must match LocalString, or the cast never runs because
                        // Deserialize throws, and the catch block handles it.
                        localString = (LocalString)serializer.Deserialize(XmlReader.Create(fs, settings));
                    }
                    catch (Exception e)
                    {
                        // Reports a malformed file or a read error. localString stays null, so the
                        // fallback below applies.
                        MessageBox.Show("Unable to read language file. " + e.Message,
                                "SAH", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                    finally
                    {
                        // fs is null only when the FileStream constructor itself failed.
                        if (fs != null)
                            fs.Close();
                    }
                }
                else
                {
                    // The file named in the option does not exist. No exception is involved, so
                    // only a fixed message is shown.
                    MessageBox.Show("Unable to read language file. ",
                        "SAH", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
            }
            
            // Reached with null after any failure, and also when the code of row 0 was chosen in
            // the first place.
            if (localString == null)
            {
                localString = new LocalString();
                // Resetting the option to the code of row 0 means that later calls go straight to
                // the defaults, so a missing or bad file is not read and reported again on every
                // call.
                GlobalOptions.language.Value = languages[0, 1];
            }

            // The result is either a fully deserialized instance with English defaults for any
            // fields the file omitted, or a fresh English instance.
            return localString;
        }

        /// <summary>
        /// Raised during Load for an element that matches no field. It shows one message box per
        /// element, so a file with many stray elements produces many boxes in a row.
        /// </summary>
        static void serializer_UnknownElement(object sender, XmlElementEventArgs e)
        {

            // e.LineNumber is the element's line in the XML file, which helps to find the stray
            // element in a translation.
            string message = "Unable to read xml: unknown element: " + e.Element.Name + " at line " + e.LineNumber;
            MessageBox.Show(message,
                "SAH", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

        }

        /// <summary>
        /// Raised for unmapped nodes of any kind during Load.
        /// </summary>
        static void serializer_UnknownNode(object sender, XmlNodeEventArgs e)
        {

            // XML comments are skipped, so translators can annotate a language file without
            // causing a message box each time it loads.
            if (e.NodeType != System.Xml.XmlNodeType.Comment)
            {
                // A tab separates the node name from its text in the message.
                string message = "Unable to read xml: unknown node: " + e.Name + "\t" + e.Text;
                MessageBox.Show(message,
                    "SAH", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Raised for an attribute that maps to no member; the language attribute on the root
        /// element is mapped and so does not trigger it.
        /// </summary>
        static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
            System.Xml.XmlAttribute attr = e.Attr;
            // Shows both the name and the value of the attribute, with the value in single quotes.
            string message = "Unable to read xml: unknown attribute: " + attr.Name + "='" + attr.Value + "'";
            MessageBox.Show(message,
                "SAH", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
        }


    }
}
