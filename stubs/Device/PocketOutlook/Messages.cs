// Stands in for Pocket Outlook's messages (SMS, MMS, e-mail) and their recipients, read from the
// stand-in's message store.
using System;
using System.Collections;
using System.Collections.Generic;
using Device;
using InTheHand.WindowsMobile.PocketOutlook.MessageInterception;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// A message of the store; its fields are read from the store on each access.
    /// </summary>
    public class Message
    {
        internal SmsData data;
        private MessagePropertyCollection properties;

        /// <summary>
        /// Throws when the store holds no message with this id.
        /// </summary>
        internal Message(ItemId itemId) : this(DeviceData.FindSms(itemId))
        {
        }

        internal Message(SmsData data)
        {
            if (data == null)
                throw new ArgumentException("The message is not in the store.");
            this.data = data;
            properties = new MessagePropertyCollection(data);
        }

        public ItemId ItemId
        {
            get { return new ItemId(data.Key); }
        }

        public string Body
        {
            get { return data.Body; }
        }

        /// <summary>
        /// The sender, or null for a message written on the phone.
        /// </summary>
        public Recipient From
        {
            get { return data.From; }
        }

        public RecipientCollection To
        {
            get { return new RecipientCollection(data.To); }
        }

        public DateTime Received
        {
            get { return data.Received; }
        }

        public DateTime LastModified
        {
            get { return data.LastModified; }
        }

        public bool Read
        {
            get { return (data.Flags & 1) != 0; }
        }

        public MessagePropertyCollection Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// Removes the message from the store.
        /// </summary>
        public void Delete()
        {
            MessageStore.Delete(data);
        }
    }

    public class SmsMessage : Message
    {
        public SmsMessage(ItemId itemId) : base(itemId)
        {
        }

        internal SmsMessage(SmsData data) : base(data)
        {
        }
    }

    public class MmsMessage : Message
    {
        public MmsMessage(ItemId itemId) : base(itemId)
        {
        }
    }

    public class EmailMessage : Message
    {
        public EmailMessage(ItemId itemId) : base(itemId)
        {
        }
    }

    /// <summary>
    /// The MAPI properties of a message; MessageFlags is an int, and setting it changes the
    /// message in the store.
    /// </summary>
    public class MessagePropertyCollection
    {
        private SmsData data;

        internal MessagePropertyCollection(SmsData data)
        {
            this.data = data;
        }

        public object this[MessageProperty property]
        {
            get { return data.Flags; }
            set { MessageStore.SetFlags(data, Convert.ToInt32(value)); }
        }
    }

    /// <summary>
    /// A sender or recipient; Name is empty when unknown.
    /// </summary>
    public class Recipient
    {
        private string name;
        private string address;

        internal Recipient(string address, string name)
        {
            this.address = address;
            this.name = name == null ? "" : name;
        }

        public string Name
        {
            get { return name; }
        }

        public string Address
        {
            get { return address; }
        }
    }

    public class RecipientCollection : IEnumerable
    {
        private List<Recipient> list;

        internal RecipientCollection(List<Recipient> list)
        {
            this.list = list;
        }

        public int Count
        {
            get { return list.Count; }
        }

        public Recipient this[int index]
        {
            get { return list[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }
}
