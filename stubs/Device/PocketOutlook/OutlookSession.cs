// Stands in for Pocket Outlook's session: the SMS account with its folders, and the contacts.
using System;
using Device;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// Opened on the UI thread: from then on the store's changes are raised there.
    /// </summary>
    public class OutlookSession
    {
        private SmsAccount smsAccount = new SmsAccount();
        private ContactFolder contacts = new ContactFolder();

        public OutlookSession()
        {
            // The library's session logs on to Pocket Outlook's stores, whereas this stub seeds
            // the phone's registry values and attaches to its own device data.
            PhoneRegistry.Seed();
            DeviceData.Attach();
        }

        public SmsAccount SmsAccount
        {
            get { return smsAccount; }
        }

        public ContactFolder Contacts
        {
            get { return contacts; }
        }

        /// <summary>
        /// The contact owning a phone number that matches number, or null.
        /// </summary>
        public Contact FindMatchingContact(string number, FindMatchingContactFlags flags)
        {
            ContactData c = DeviceData.MatchContact(number, (flags & FindMatchingContactFlags.IgnoreCountryCode) != 0);
            return c == null ? null : new Contact(c);
        }
    }

    [Flags]
    public enum FindMatchingContactFlags
    {
        SearchPhone = 1,
        IgnoreCountryCode = 2
    }

    public class Account
    {
        private string name;

        internal Account(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }
    }

    public class SmsAccount : Account
    {
        private SmsMessageFolder[] folders = new SmsMessageFolder[DeviceData.FolderNames.Length];

        internal SmsAccount() : base("SMS")
        {
            for (int i = 0; i < folders.Length; i++)
                folders[i] = new SmsMessageFolder(i);
        }

        public SmsMessageFolder Inbox
        {
            get { return folders[DeviceData.Inbox]; }
        }

        public SmsMessageFolder SentItems
        {
            get { return folders[DeviceData.SentItems]; }
        }

        public SmsMessageFolder Outbox
        {
            get { return folders[DeviceData.Outbox]; }
        }

        public SmsMessageFolder Drafts
        {
            get { return folders[DeviceData.Drafts]; }
        }

        public SmsMessageFolder DeletedItems
        {
            get { return folders[DeviceData.DeletedItems]; }
        }
    }

    /// <summary>
    /// One SMS folder; its messages in store order.
    /// </summary>
    public class SmsMessageFolder
    {
        private int folder;

        internal SmsMessageFolder(int folder)
        {
            this.folder = folder;
        }

        public ItemId ItemId
        {
            get { return new ItemId(DeviceData.Key(folder, 'F')); }
        }

        public int Count
        {
            get
            {
                int n = 0;
                foreach (SmsData m in DeviceData.Messages)
                    if (m.Folder == folder)
                        n++;
                return n;
            }
        }

        public SmsMessage this[int index]
        {
            get
            {
                foreach (SmsData m in DeviceData.Messages)
                    if (m.Folder == folder && index-- == 0)
                        return new SmsMessage(m);
                throw new ArgumentOutOfRangeException("index");
            }
        }
    }
}
