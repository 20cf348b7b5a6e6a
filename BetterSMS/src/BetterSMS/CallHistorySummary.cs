/*
 * Sorts phone call records into app categories and counts them. GetCallType maps the platform call
 * type and splits outgoing calls by how long they lasted. IsTalk builds on GetCallType, and
 * Increament adds one to the counter for a category. Because this is a struct, a summary copied
 * out of a collection must be written back for its counts to stick.
 */
using System;
using InTheHand.WindowsMobile.Telephony;

namespace BetterSMS
{
    public struct CallHistorySummary
    {
        /// <summary>
        /// Any incoming call counts as talk, and so does an outgoing call lasting at least
        /// GlobalOptions.minTalkTS; missed, unconnected and short outgoing calls return false.
        /// </summary>
        public static bool IsTalk(CallDetails call)
        {
            AppCallType actype = GetCallType(call);
            if (actype == AppCallType.TALK_INCOMING || actype == AppCallType.TALK_OUTGOING)
                return true;
            return false;
        }
        public static AppCallType GetCallType(CallDetails call)
        {
            switch (call.CallType)
            {
                case CallType.Incoming: // incoming
                    return AppCallType.TALK_INCOMING;
                case CallType.Missed: // missed(should be no modification)					
                    return AppCallType.MISSED;
                case CallType.Outgoing: // outgoing                         
                    // Duration is end time minus start time, and zero means the call never
                    // connected. For example, with a minTalkTS of 10 s, a 4 s call is
                    // SHORT_OUTGOING and a 15 s call is TALK_OUTGOING.
                    TimeSpan talkTime = (call.EndTime - call.StartTime);
                    if (talkTime == new TimeSpan(0))
                        return AppCallType.TRY_OUTGOING;
                    else if (talkTime < GlobalOptions.minTalkTS)
                        return AppCallType.SHORT_OUTGOING;
                    else
                        return AppCallType.TALK_OUTGOING;
            }
            // Any call type not handled above is reported as MISSED.
            return AppCallType.MISSED;
        }

        public DateTime lastTalkDT;
        public int shortIncoming;
        public int talkIncoming;
        public int missed;

        public int tryOutgoing;
        public int shortOutgoing;
        public int talkOutgoing;

        public void Increament(AppCallType act)
        {
            switch (act)
            {
                case AppCallType.TALK_INCOMING:
                    talkIncoming++;
                    break;
                case AppCallType.MISSED:
                    missed++;
                    break;
                case AppCallType.TRY_OUTGOING:
                    tryOutgoing++;
                    break;
                case AppCallType.SHORT_OUTGOING:
                    shortOutgoing++;
                    break;
                case AppCallType.TALK_OUTGOING:
                    talkOutgoing++;
                    break;
            }
        }
    }
}
