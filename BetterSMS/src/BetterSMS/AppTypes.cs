using System;
using System.Collections.Generic;

namespace BetterSMS
{
    /// <summary>
    /// System SMS folder a message lies in; kept in MessageOrCall as a byte.
    /// </summary>
    public enum SysMessFolderType : byte
    {
        INBOX, SENT, OUTBOX, DRAFTS, DELETED, UNDEFINED
    }

    /// <summary>
    /// Application view of a message. The values 0 to 5 index AppMessFoldersLDate's date slots.
    /// </summary>
    public enum AppMessType : byte
    {
        RECEIVED, NEW_RECEIVED, SENT, UNSENT, DRAFTS, UNDEFINED
    }

    /// <summary>
    /// Kinds of call counted by CallHistorySummary.
    /// </summary>
    public enum AppCallType
    {
        TALK_INCOMING, MISSED, TRY_OUTGOING, SHORT_OUTGOING, TALK_OUTGOING
    }

    /// <summary>
    /// Contact list orders; the value is kept in GlobalOptions.contactsSortOrder.
    /// </summary>
    public enum SortContactsType
    {
        BY_MOST_COUNT = 0, BY_ALPHA = 1, BY_NEWEST = 2
    }

    /// <summary>
    /// Conversation SMS filter; the value is kept in GlobalOptions.smsViewFilter and is also the
    /// filter image and combo index.
    /// </summary>
    public enum SmsFilter
    {
        ALL = 0, FROM_ME_MSG = 1, TO_ME_MSG = 2
    }

    /// <summary>
    /// Codes of the text layout elements and commands of MultiLineBase.
    /// </summary>
    public enum MLBCodes
    {
        unspec, text, space, color, emotic, email, phone, url, l_end
    }

    public delegate void MOCInsertedHandler(MessageOrCall moc, List<MyContact> mcList);
    public delegate void MOCUpdatedHandler(MessageOrCall moc, List<MyContact> mcList);
    public delegate void MOCRemovedHandler(List<MyContact> mcList);
    public delegate void ColorChangeHandler();

    /// <summary>
    /// Event arguments carrying two objects.
    /// </summary>
    public class EventArgsO : EventArgs
    {
        public object obj;
        public object obj2;

        public EventArgsO(object obj, object obj2)
        {
            this.obj = obj;
            this.obj2 = obj2;
        }
    }
}
