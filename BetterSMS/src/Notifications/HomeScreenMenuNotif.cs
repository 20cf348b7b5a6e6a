/*
 * Points the shell's "Most Recent Event" binary value, under HKEY_CURRENT_USER System\State\Shell,
 * at either a BetterSMS entry or a contacts entry. Setup must run first. It builds both entries
 * into the shared static arrays and turns the homeScreenMenu option off if the contacts shortcut
 * cannot be resolved. Set writes the SMS entry. Clear restores the contacts entry only when the
 * registry holds exactly the SMS entry. ClearUncond also restores it when the stored text mentions
 * both MSINBOX and SMS.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Win32;
using System.Reflection;
using Microsoft.Win32;

namespace Notifications
{
    class HomeScreenMenuNotif 
    {
        //calculation for registry data
        static byte[] dateToStoreSoftKeySMS;
        /// <summary>
        /// Binary value that selects the contacts shortcut; it stays null until
        /// PrepareRegistryValues succeeds.
        /// </summary>
        static byte[] dateToStoreSoftKeyContacts;

        //--------------------

        public static void Setup()
        {
            if (!PrepareRegistryValues())
            {
                BetterSMS.GlobalOptions.homeScreenMenu.SaveIfDiff(false);
            }
         }

        public static void SwitchOff()
        {
            //all in Clear()
        }

        public static void Set()
        {
            WriteMostRecentEvent(dateToStoreSoftKeySMS);
        }

        public static bool Clear()
        {
            //Registry wskazuje napowiedni plik z powiadomieniem we wskazanym czasie wiêc aby nie robiæ 
            //backup'u i wykrywania czy napowiedniu skrótu w Home Screen Menu
            //pozwalam na czyszczenie tylko to taich sytuacjach gdy oba Menu s¹ wskazane z BetterSMS.dll
            byte[] data = ReadMostRecentEvent();
            // Lengths must match before the byte-by-byte walk, which stops at the first
            // difference; only a full match counts as the SMS entry being current.
            if (dateToStoreSoftKeySMS != null && data != null && data.Length == dateToStoreSoftKeySMS.Length)
            {
                int dataIt = 0;
                while (dataIt < data.Length && data[dataIt] == dateToStoreSoftKeySMS[dataIt])
                {
                    dataIt++;
                }
                if (dataIt == data.Length)
                {
                    WriteMostRecentEvent(dateToStoreSoftKeyContacts);
                
                    return true;
                }
            }
            return false;
        }

        public static void ClearUncond()
        {
            // When the option is on, an exact match is tried first; if the option is off or the
            // match fails, a looser text search decides.
            if (BetterSMS.GlobalOptions.homeScreenMenu == true)
            {
                //teraz poprostu weryfikowana jest jeszcze raz wybrana w Home Screen Menu pozycja powiadomienia
                if(Clear()) return;
            }
            byte[] data = ReadMostRecentEvent();
            if (dateToStoreSoftKeyContacts != null && data != null)
            {
                // The raw bytes are read as UTF-16 text, so any entry naming both MSINBOX and SMS
                // is replaced, not just the one built here.
                String s = Encoding.Unicode.GetString(data, 0, data.Length);
                if (s.IndexOf("MSINBOX")!=-1 && s.IndexOf("SMS")!=-1)
                {
                    WriteMostRecentEvent(dateToStoreSoftKeyContacts);
                }
            }
        }


        private static bool PrepareRegistryValues()
        {
            // The SMS entry names this assembly's module path, so it is built even when the
            // contacts part below fails.
            dateToStoreSoftKeySMS = PrepareMostRecentEvent("SMS",
                                        System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName);

            Win32Common.SHFILEINFO shfileinfo = new Win32Common.SHFILEINFO();
            string start = BetterSMS.Options.OptionsMain.GetFolderPath(Environment.SpecialFolder.StartMenu) + "\\contacts.lnk";
            int hr =
                Win32Common.SHGetFileInfo(start,
                                0,
                                ref shfileinfo,
                                (uint) Marshal.SizeOf(shfileinfo),
                                Win32Common.SHGFI_DISPLAYNAME);
            // SHGetFileInfo returns 0 when it cannot get the shortcut's display name; Setup then
            // switches the option off.
            if (hr == 0)
            {
                System.Windows.Forms.MessageBox.Show("Can not set Home Screen menu notification", BetterSMS.Program.APP_TITLE,
                                        System.Windows.Forms.MessageBoxButtons.OK,
                                        System.Windows.Forms.MessageBoxIcon.Warning,
                                        System.Windows.Forms.MessageBoxDefaultButton.Button1);
                return false;
            }
            dateToStoreSoftKeyContacts = PrepareMostRecentEvent(shfileinfo.szDisplayName, ":MSCONTACTS");
            return true;
        }

        //prepare data
        private static byte[] PrepareMostRecentEvent(string label, string filepath)
        {
            // Layout in chars: four zero chars, the label, a zero separator, the path, then two
            // zero chars. For example, label "SMS" with a 10-char path gives 4+3+1+10+2=20 chars,
            // which is 40 bytes in UTF-16.
            char[] buff = new char[label.Length + 1 + filepath.Length + 1 + 5];
            char[] temp = label.ToCharArray();
            temp.CopyTo(buff, 4);
            temp = filepath.ToCharArray();
            temp.CopyTo(buff, 4+label.Length+1);
            
           return Encoding.Unicode.GetBytes(buff);
        }

        //read from registry 
        static byte[] ReadMostRecentEvent()
        {
            byte[] data = null;
            RegistryKey reg = null;
            try
            {
                reg = Registry.CurrentUser.OpenSubKey("System\\State\\Shell", false);
                if (reg == null)
                {
                    // A missing key yields null, which both Clear and ClearUncond treat as nothing
                    // to restore.
                    return null;
                }
                data = (byte[])reg.GetValue("Most Recent Event");
            }
            finally
            {
                if (reg != null)
                {
                    reg.Close();
                }
            }
            return data;
        }

        //write to registry
        static void WriteMostRecentEvent(byte[] data)
        {
            RegistryKey reg = null;
            try
            {
                reg = Registry.CurrentUser.OpenSubKey("System\\State\\Shell", true);
                if (reg == null)
                {
                    // If the key cannot be opened for writing, nothing is written and no error is
                    // raised.
                    return;
                }
                reg.SetValue("Most Recent Event", data, RegistryValueKind.Binary);
            }
            finally
            {
                if (reg != null)
                {
                    reg.Close();
                }
            }
        }
    }
}
