using System;
using System.Collections.Generic;
using System.Text;
using InTheHand.WindowsMobile.PocketOutlook;

namespace BetterSMS
{
    /// <summary>
    /// One entry of the contact list: a phone contact, or an unknown number (contactItemId null,
    /// named by its number), with all its messages and calls in time order.
    /// </summary>
    public class MyContact
    {
        /// <summary>
        /// The contact whose MocListFiltered is shown, and so kept up to date by Insert and Remove.
        /// </summary>
        static MyContact filteredContact;

        private string name;
        private string sortName;
        private int contactPropsHash;

        public ItemId contactItemId;
        public AppMessFolders folders = new AppMessFolders();
        /// <summary>
        /// Time of the newest message, for the newest-first order.
        /// </summary>
        public DateTime lastMessage;
        public MessOrCallList MocList = new MessOrCallList();
        public MessOrCallList MocListFiltered;
        /// <summary>
        /// Characters of Name matched by the key search, for highlighting.
        /// </summary>
        public bool[] matchVector;

        public MyContact(string name, string number, Contact contact)
        {
            SetProps(name, number, contact);
        }

        /// <summary>
        /// Setting the name also sets the key it is sorted by.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                sortName = value.ToUpper();
            }
        }

        /// <summary>
        /// Number messages are sent to; "" when none is chosen.
        /// </summary>
        public string DefaultPhoneNumber { get; set; } = "";

        public int ContactPropsHash
        {
            get { return contactPropsHash; }
        }

        /// <summary>
        /// Links the entry to a phone contact (or to none). An empty number keeps the default one.
        /// </summary>
        public void SetProps(string name, string number, Contact c)
        {
            Name = name;
            if (number != "")
                DefaultPhoneNumber = number;
            contactItemId = c == null ? null : c.ItemId;
            contactPropsHash = c == null ? 0 : GetPhonePropsHash(c);
        }

        /// <summary>
        /// Hash of the contact's phone numbers, to tell when they have changed.
        /// </summary>
        public static int GetPhonePropsHash(Contact c)
        {
            StringBuilder sb = new StringBuilder();
            foreach (ContactProperty cp in PhoneNumber.contactPropertyArr)
                sb.Append(c.Properties[cp]).Append('\n');
            return sb.ToString().GetHashCode();
        }

        public static bool HashEquals(int h1, int h2)
        {
            return h1 == h2;
        }

        /// <summary>
        /// The reply bar stays the last row, since no message is newer.
        /// </summary>
        public void AddReplyBar()
        {
            MocList.Insert(new MessageOrCall(MessageOrCall.MocType.REPLYBAR, DateTime.MaxValue), false);
        }

        public void Insert(MessageOrCall moc, bool checkForCopies)
        {
            MocList.Insert(moc, checkForCopies);
            if (filteredContact == this && PassesFilter(moc, GlobalOptions.includeTalks, GlobalOptions.smsViewFilter))
            {
                MocListFiltered.Insert(moc, checkForCopies);
                MocListFiltered.UpdateDaySeperators();
            }
        }

        public void Remove(MessageOrCall moc)
        {
            MocList.Remove(moc);
            if (filteredContact == this && MocListFiltered.Remove(moc))
                MocListFiltered.UpdateDaySeperators();
        }

        public void RecountAppMessFolders()
        {
            folders.SetZero();
            foreach (MessageOrCall moc in MocList)
                folders.Increament(moc.AppMessFolderType);
        }

        /// <summary>
        /// Builds MocListFiltered from the view options, with day separators, and keeps it up to
        /// date until DeactivateFilter.
        /// </summary>
        public void SetFilteredListForThis()
        {
            MocListFiltered = new MessOrCallList();
            foreach (MessageOrCall moc in MocList)
                if (PassesFilter(moc, GlobalOptions.includeTalks, GlobalOptions.smsViewFilter))
                    MocListFiltered.Add(moc);
            MocListFiltered.UpdateDaySeperators();
            filteredContact = this;
        }

        public static void DeactivateFilter()
        {
            filteredContact = null;
        }

        /// <summary>
        /// Calls pass when talks are included; messages by direction (SmsFilter); other rows
        /// always.
        /// </summary>
        public static bool PassesFilter(MessageOrCall moc, bool includeTalks, int smsFilter)
        {
            if (moc.MOCType == MessageOrCall.MOCEnum.CALL)
                return includeTalks;
            if (!moc.IsMessage || smsFilter == (int)SmsFilter.ALL)
                return true;
            return moc.IsOutgoing == (smsFilter == (int)SmsFilter.FROM_ME_MSG);
        }

        /// <summary>
        /// Contacts with new messages first.
        /// </summary>
        internal static int CompareNew(MyContact x, MyContact y)
        {
            return (y.folders.newCount > 0).CompareTo(x.folders.newCount > 0);
        }

        internal static int CompareName(MyContact x, MyContact y)
        {
            return String.Compare(x.sortName, y.sortName);
        }
    }

    /// <summary>
    /// New first, then most messages, then by name.
    /// </summary>
    public class CompareContactNewAndMostCount : IComparer<MyContact>
    {
        public int Compare(MyContact x, MyContact y)
        {
            int r = MyContact.CompareNew(x, y);
            if (r == 0)
                r = y.folders.AllCount.CompareTo(x.folders.AllCount);
            return r != 0 ? r : MyContact.CompareName(x, y);
        }
    }

    /// <summary>
    /// New first, then by name.
    /// </summary>
    public class CompareContactNewAndAlpha : IComparer<MyContact>
    {
        public int Compare(MyContact x, MyContact y)
        {
            int r = MyContact.CompareNew(x, y);
            return r != 0 ? r : MyContact.CompareName(x, y);
        }
    }

    /// <summary>
    /// New first, then the most recent message first.
    /// </summary>
    public class CompareContactNewest : IComparer<MyContact>
    {
        public int Compare(MyContact x, MyContact y)
        {
            int r = MyContact.CompareNew(x, y);
            return r != 0 ? r : y.lastMessage.CompareTo(x.lastMessage);
        }
    }
}
