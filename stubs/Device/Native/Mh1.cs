// Stands in for mh1.dll's work on the phone (reached through stubs/native/mh1.c): SMS sent or
// saved as drafts go into the stand-in's message store, the store's changes go back to mh1.c,
// which calls the program's advised callbacks, a new SMS puts the phone's notification in its
// tray (stubs/native/sys.c), and ContactEdit shows the stand-in's contact card.
using System;
using System.Runtime.InteropServices;
using InTheHand.WindowsMobile.PocketOutlook;
using Microsoft.Win32;

namespace Device.Native
{
    /// <summary>
    /// mh1.dll's functions, over Device.MessageStore and the contacts.
    /// </summary>
    public static class Mh1
    {
        delegate bool SendFn(IntPtr recipients, int count, string from, string body, bool unicode);
        delegate void ContactEditFn(int oid, IntPtr hWnd);

        /// <summary>
        /// In the order of the table in mh1.c; kept here so the function pointers stay valid.
        /// </summary>
        static readonly Delegate[] exports = { new SendFn(SendSMSMR), new SendFn(SaveToDraftsMR), new ContactEditFn(ContactEdit) };

        public static void Register(IntPtr table)
        {
            for (int i = 0; i < exports.Length; i++)
                Marshal.WriteIntPtr(table, i * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(exports[i]));
            MessageStore.Changed += StoreChanged;
        }

        [DllImport("libdevice.so", EntryPoint = "stand_in_store_changed")]
        static extern void Changed(uint kind, byte[] id, int idCount, byte[] folderId, int folderIdCount,
            byte[] oldFolderId, int oldFolderIdCount);

        [DllImport("libdevice.so", EntryPoint = "stand_in_show_notification")]
        static extern void ShowNotification(ref Guid clsid, int id);

        /// <summary>
        /// The phone's own notification of a new SMS, shown when its options (Options, bit 0x08)
        /// say so.
        /// </summary>
        static Guid smsNotification = new Guid("A877D65B-239C-47a7-9304-0D347F580408");
        const int SmsNotificationId = 22, ShowOnScreen = 0x08;
        const string SmsNotificationKey = @"HKEY_CURRENT_USER\ControlPanel\Notifications\{A877D65B-239C-47a7-9304-0D347F580408}";

        static void StoreChanged(StoreChangeKind kind, byte[] id, byte[] folderId, byte[] oldFolderId)
        {
            if (kind == StoreChangeKind.Created && new ItemId(folderId) == new ItemId(DeviceData.Key(DeviceData.Inbox, 'F'))
                && ((int)(Registry.GetValue(SmsNotificationKey, "Options", null) ?? 0) & ShowOnScreen) != 0)
                ShowNotification(ref smsNotification, SmsNotificationId);
            Changed((uint)kind, id, id.Length, folderId, folderId.Length, oldFolderId,
                oldFolderId == null ? 0 : oldFolderId.Length);
        }

        /// <summary>
        /// The recipients' address, name pairs, from the native array of count pairs.
        /// </summary>
        static string[] Recipients(IntPtr recipients, int count)
        {
            string[] pairs = new string[2 * count];
            for (int i = 0; i < pairs.Length; i++)
                pairs[i] = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(recipients, i * IntPtr.Size));
            return pairs;
        }

        static bool SendSMSMR(IntPtr recipients, int count, string from, string body, bool unicode)
        {
            return MessageStore.SendSms(Recipients(recipients, count), count, body, unicode);
        }

        static bool SaveToDraftsMR(IntPtr recipients, int count, string from, string body, bool unicode)
        {
            return MessageStore.SaveDraft(Recipients(recipients, count), count, body, unicode);
        }

        static void ContactEdit(int oid, IntPtr hWnd)
        {
            new Contact(new ItemId(oid)).ShowDialog();
        }
    }
}
