// Stands in for the phone's SMS message store (MAPI) and its SMS transport. The native stand-in
// of mh1.dll forwards SendSMSMR and SaveToDraftsMR here and hands each Changed event to the
// callback the program registered with MessStoreAdvise.
using System;
using InTheHand.WindowsMobile.PocketOutlook;

namespace Device
{
    /// <summary>
    /// What happened to a message; the values are the MAPI event mask bits (fnevObject...).
    /// </summary>
    public enum StoreChangeKind
    {
        Created = 0x04,
        Deleted = 0x08,
        Modified = 0x10,
        Moved = 0x20
    }

    /// <summary>
    /// A change to an SMS folder: the message's entry id, its folder's entry id and, for a move,
    /// the folder it left (null otherwise).
    /// </summary>
    public delegate void StoreChangedHandler(StoreChangeKind kind, byte[] id, byte[] folderId, byte[] oldFolderId);

    /// <summary>
    /// The SMS store's public side: its change event and the transport's send and save calls.
    /// </summary>
    public static class MessageStore
    {
        const int FlagsUnsent = 0x29; // read, unsent, from me
        const int FlagsSent = 0x21;   // read, from me

        /// <summary>
        /// Raised on the UI thread, once for each change to an SMS folder, in the order made.
        /// </summary>
        public static event StoreChangedHandler Changed;

        /// <summary>
        /// Sends an SMS to count recipients given as address, name pairs: it is created in the
        /// Outbox and a second later moved to Sent Items. False when there is no recipient.
        /// unicode only tells the transport's encoding; the store keeps the text.
        /// </summary>
        public static bool SendSms(string[] recipients, int count, string body, bool unicode)
        {
            SmsData m = Add(DeviceData.Outbox, recipients, count, body);
            if (m == null)
                return false;
            DeviceData.Later(delegate
            {
                if (!DeviceData.Messages.Contains(m))
                    return; // deleted before it went
                int old = m.Folder;
                m.Folder = DeviceData.SentItems;
                m.Flags = FlagsSent;
                Commit(StoreChangeKind.Moved, m, old);
            });
            return true;
        }

        /// <summary>
        /// Saves an SMS to count recipients (address, name pairs) in Drafts. False when there is
        /// no recipient.
        /// </summary>
        public static bool SaveDraft(string[] recipients, int count, string body, bool unicode)
        {
            return Add(DeviceData.Drafts, recipients, count, body) != null;
        }

        static SmsData Add(int folder, string[] recipients, int count, string body)
        {
            if (count < 1)
                return null;
            SmsData m = new SmsData();
            m.Id = DeviceData.NextMessageId();
            m.Folder = folder;
            for (int i = 0; i < count; i++)
                m.To.Add(new Recipient(recipients[2 * i], recipients[2 * i + 1]));
            m.Body = body;
            m.Received = m.LastModified = DateTime.Now;
            m.Flags = FlagsUnsent;
            DeviceData.Messages.Add(m);
            Commit(StoreChangeKind.Created, m, -1);
            return m;
        }

        /// <summary>
        /// A new SMS from the network: unread in the Inbox, named after the matching contact.
        /// </summary>
        internal static void Receive(string number, string body)
        {
            ContactData c = DeviceData.MatchContact(number, true);
            SmsData m = new SmsData();
            m.Id = DeviceData.NextMessageId();
            m.Folder = DeviceData.Inbox;
            m.From = new Recipient(number, c == null ? number : c.FileAs);
            m.Body = body;
            m.Received = m.LastModified = DateTime.Now;
            DeviceData.Messages.Add(m);
            Commit(StoreChangeKind.Created, m, -1);
        }

        internal static void SetFlags(SmsData m, int flags)
        {
            m.Flags = flags;
            m.LastModified = DateTime.Now;
            Commit(StoreChangeKind.Modified, m, -1);
        }

        internal static void Delete(SmsData m)
        {
            if (!DeviceData.Messages.Remove(m))
                throw new InvalidOperationException("The message is no longer in the store.");
            Commit(StoreChangeKind.Deleted, m, -1);
        }

        /// <summary>
        /// Writes the change back and raises it on the UI thread.
        /// </summary>
        static void Commit(StoreChangeKind kind, SmsData m, int oldFolder)
        {
            DeviceData.Save();
            byte[] id = m.Key;
            byte[] folderId = DeviceData.Key(m.Folder, 'F');
            byte[] oldFolderId = oldFolder < 0 ? null : DeviceData.Key(oldFolder, 'F');
            DeviceData.Post(delegate
            {
                if (Changed != null)
                    Changed(kind, id, folderId, oldFolderId);
            });
        }
    }
}
