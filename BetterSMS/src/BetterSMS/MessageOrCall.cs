/*
 * Wraps one entry of a conversation timeline, which is an SMS, a call, or a non-system row such as
 * a reply bar or day separator. Each entry keeps a type byte, Pocket Outlook message flags, a
 * system folder type and a time. The flag bits are decoded into read, outgoing and
 * application-folder states. The Pocket Outlook message object and the ConversationItem view are
 * built lazily by PrepareItemToView and dropped again by ItemViewDispose, and the link and
 * emoticon counts are cached from the view. CompareMessageOrCall orders entries by time.
 */
using System;
using System.Collections.Generic;
using InTheHand.WindowsMobile.PocketOutlook;
using InTheHand.WindowsMobile.PocketOutlook.MessageInterception;
using InTheHand.WindowsMobile.Telephony;
using System.Drawing;

namespace BetterSMS
{
    public class MessageOrCall
    {
        /// <summary>
        /// These bits are stored in mocExtFlags, and only ROLLED_UP is read or written here.
        /// </summary>
        [Flags]
        private enum MocExtFlags : byte
        {
            ROLLED_UP = 0x01,
            RESERVED = 0x02
        }
        /// <summary>
        /// These values are stored in the messageType byte, and MOCEnum and SMSReplyBar repeat 1,
        /// 2, 5 and 6 for comparison with MOCType.
        /// </summary>
        public enum MocType : byte
        {
            SMS = 1,
            CALL = 2,
            MMS = 3,
            EMAIL = 4,
            REPLYBAR = 5,
            DAYSEPAR = 6
        }
        /// <summary>
        /// The MocType values under the names other code compares MOCType with.
        /// </summary>
        public static class MOCEnum
        {
            public const byte SMS = 1, CALL = 2, REPLY_BAR = 5, INTERDAY = 6;
        }
        public const byte SMSReplyBar = MOCEnum.REPLY_BAR;
        /// <summary>
        /// These are bits of msgFlags: for example, 0x28 is an outgoing, submitted message, and
        /// 0x01 is a read incoming one.
        /// </summary>
        private const int FLAG_READ = 0x01;
        private const int FLAG_SUBMITTED = 0x08;
        private const int FLAG_OUTGOING = 0x20;

        /// <summary>
        /// A value of -1 means not yet known, and the getters fill it from the view on the first
        /// read after a view exists.
        /// </summary>
        private short linksCount = -1;
        private short emosCount = -1;

        /// <summary>
        /// This holds an SmsMessage, MmsMessage or EmailMessage built by PrepareSystemItem, or the
        /// CallDetails passed to the call constructor.
        /// </summary>
        private object sysObject;

        private DateTime dateTime;
        private ConversationItem mView;
        private ItemId itemID;
        private byte messageType;
        private int msgFlags;
        private byte sysFolderType;

        private byte mocExtFlags;
        private List<MyContact> mcList;

        public List<MyContact> McList
        {
            get
            {
                return mcList;
            }
            set
            {
                mcList = value;
            }
        }

        public int MsgFlags
        {
            get
            {
                return msgFlags;
            }
            set
            {
                msgFlags = value;
            }
        }
        public ItemId ItemID
        {
            get
            {
                return itemID;
            }
        }
        public bool Read
        {
            get
            {
                return (msgFlags & FLAG_READ) > 0;
            }
        }
        public object SysObject
        {
            get
            {
                return sysObject;
            }
            set
            {
                sysObject = value;
            }
        }
        public DateTime DateAndTime
        {
            get
            {
                return dateTime;
            }
            set
            {
                dateTime = value;
            }
        }
        public bool IsOutgoing
        {
            get
            {
                return (msgFlags & FLAG_OUTGOING) > 0;
            }
        }
        public SysMessFolderType SysFolderType
        {
            get
            {
                return (SysMessFolderType)sysFolderType;
            }
            set
            {
                sysFolderType = (byte)value;
            }
        }
        /// <summary>
        /// This is worked out only for SMS. With flags 0x28 it gives UNSENT in OUTBOX and DRAFTS in
        /// any other folder, with 0x20 it gives SENT, with 0x00 NEW_RECEIVED and with 0x01
        /// RECEIVED. Calls and all other types give UNDEFINED.
        /// </summary>
        public AppMessType AppMessFolderType
        {
            get
            {
                if (IsSMS)
                {
                    if (IsOutgoing)
                    {
                        if ((MsgFlags & FLAG_SUBMITTED) > 0)
                        {
                            if (SysFolderType == SysMessFolderType.OUTBOX)
                                return AppMessType.UNSENT;
                            else
                                return AppMessType.DRAFTS;
                        }
                        else
                            return AppMessType.SENT;
                    }
                    else
                    {
                        if (!Read)
                            return AppMessType.NEW_RECEIVED;
                        else
                            return AppMessType.RECEIVED;
                    }
                }
                else
                    return AppMessType.UNDEFINED;
            }
        }

        public bool RolledUpRqst
        {
            get
            {
                return (mocExtFlags & (byte)MocExtFlags.ROLLED_UP) > 0;
            }
            set
            {
                if (value)
                {
                    mocExtFlags |= (byte)MocExtFlags.ROLLED_UP;
                }
                else
                {
                    // Only bit 0 is cleared, since ~0x01 as a byte is 0xFE. The unchecked cast is
                    // needed because ~ yields the int -2, which cannot be converted to a byte as a
                    // constant without it.
                    mocExtFlags &= unchecked((byte)(~((byte)MocExtFlags.ROLLED_UP)));
                }
            }
        }

        public bool IsSMS
        {
            get
            {
                return messageType == (byte)MocType.SMS;
            }
        }
        public bool IsMessage
        {
            get
            {
                return (messageType == (byte)MocType.SMS) ||
                        (messageType == (byte)MocType.MMS) ||
                        (messageType == (byte)MocType.EMAIL);
            }
        }
        /// <summary>
        /// Every type except reply bar and day separator counts as a system item, and that includes
        /// calls.
        /// </summary>
        public bool IsSystemItem
        {
            get
            {
                return !IsTechnicItem;
            }

        }
        public bool IsTechnicItem
        {
            get
            {
                return (messageType == (byte)MocType.REPLYBAR) ||
                        (messageType == (byte)MocType.DAYSEPAR);
            }
        }
        /// <summary>
        /// A reply bar can be selected, but a day separator cannot.
        /// </summary>
        public bool IsSelectable
        {
            get
            {
                return (messageType != (byte)MocType.DAYSEPAR);
            }
        }
        public int LinksCount
        {
            get
            {
                // Before a view exists this returns -1. The call and technical-item constructors
                // set the count to 0, so they never need the view for it.
                if (linksCount == -1 && mView != null)
                {
                    linksCount = (short)mView.LinksCount;
                }
                return linksCount;
            }
            set
            {
                linksCount = (short)value;
            }
        }
        public int EmosCount
        {
            get
            {
                if (emosCount == -1 && mView != null)
                {
                    emosCount = (short)mView.EmosCount;
                }
                return emosCount;
            }
            set
            {
                emosCount = (short)value;
            }
        }

        public byte MOCType
        {
            get
            {
                return messageType;
            }
        }

        /// <summary>
        /// The type and folder must be set before the date is chosen, because AppMessFolderType
        /// reads them. If reading the flags fails, msgFlags stays 0, and the SMS is then treated as
        /// incoming and unread.
        /// </summary>
        public MessageOrCall(SmsMessage mess, SysMessFolderType messFolderType)
        {
            messageType = (byte)MocType.SMS;
            SysFolderType = messFolderType;
            try
            {
                MsgFlags = (int)mess.Properties[MessageProperty.MessageFlags];
            }
            catch
            {
            }
            itemID = mess.ItemId;

            // Unsent and draft messages take LastModified, and every other state takes Received.
            switch (AppMessFolderType)
            {
                case AppMessType.UNSENT:
                case AppMessType.DRAFTS:
                    DateAndTime = mess.LastModified;
                    break;
                default:
                    DateAndTime = mess.Received;
                    break;
            }
        }
        public MessageOrCall(MocType mocType, DateTime dt)
        {
            DateAndTime = dt;
            messageType = (byte)mocType;
            LinksCount = 0;
        }

        /// <summary>
        /// Only the flags and the time are refreshed, and the folder type is kept. Unlike the
        /// constructor, only a NullReferenceException is swallowed here, and in that case the
        /// earlier flags remain.
        /// </summary>
        public void Update(SmsMessage mess)
        {
            try
            {
                MsgFlags = (int)mess.Properties[MessageProperty.MessageFlags];
            }
            catch (NullReferenceException)
            {
            }
            switch (AppMessFolderType)
            {
                case AppMessType.UNSENT:
                case AppMessType.DRAFTS:
                    DateAndTime = mess.LastModified;
                    break;
                default:
                    DateAndTime = mess.Received;
                    break;
            }
        }
        public MessageOrCall(CallDetails call)
        {
            SysObject = call;
            DateAndTime = call.StartTime;
            // Incoming and missed calls both end up with no flags, so they cannot be told apart
            // here, and any other call type also keeps flags 0.
            switch (call.CallType)
            {
                case CallType.Incoming:
                    MsgFlags = 0;
                    break;
                case CallType.Missed:
                    MsgFlags = 0;
                    break;
                case CallType.Outgoing:
                    MsgFlags = FLAG_OUTGOING;
                    break;
            }
            // A call has no item id, and since IsMessage is false for calls, PrepareSystemItem is
            // never reached for them through PrepareItemToView.
            itemID = null;
            messageType = (byte)MocType.CALL;
            LinksCount = 0;
        }

        /// <summary>
        /// A fresh object is built from itemID for SMS, MMS and email, and any other type leaves
        /// sysObject as it is.
        /// </summary>
        public void PrepareSystemItem()
        {
            switch (messageType)
            {
                case (byte)MocType.SMS:
                    sysObject = new SmsMessage(itemID);
                    break;
                case (byte)MocType.MMS:
                    sysObject = new MmsMessage(itemID);
                    break;
                case (byte)MocType.EMAIL:
                    sysObject = new EmailMessage(itemID);
                    break;
            }
        }
        public void DisposeSysItem()
        {
            sysObject = null;
        }

        /// <summary>
        /// A missing message object is created before the view. The view is built only once and
        /// then reused until ItemViewDispose clears it.
        /// </summary>
        public void PrepareItemToView(Graphics gfx, ConversationItemParams cip, MyContact mc)
        {
            if (sysObject == null && this.IsMessage)
            {
                PrepareSystemItem();
            }
            if (mView == null)
            {
                mView = new ConversationItem(gfx, this, cip, mc);
            }
        }
        /// <summary>
        /// For SMS the message object is dropped as well, so the next PrepareItemToView reloads it
        /// from itemID, while MMS and email keep theirs. The cached link and emoticon counts
        /// remain.
        /// </summary>
        public void ItemViewDispose()
        {
            mView = null;
            if (IsSMS)
            {
                sysObject = null;
            }
        }
        public bool IsToViewPrepared
        {
            get
            {
                return mView != null;
            }
        }
        public ConversationItem View
        {
            get
            {
                return mView;
            }
        }
    }

    public class CompareMessageOrCall : IComparer<MessageOrCall>
    {
        /// <summary>
        /// This sorts in ascending order of time. Entries with equal times compare as 0, so an
        /// unstable sort such as List.Sort may swap them.
        /// </summary>
        public int Compare(MessageOrCall mc1, MessageOrCall mc2)
        {
            return DateTime.Compare(mc1.DateAndTime, mc2.DateAndTime);
        }
    }
}
