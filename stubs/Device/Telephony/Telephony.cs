// Stands in for the phone's telephony: placing a call, with the dialer's window, and the call log,
// kept in the stand-in's device data.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Device;

namespace InTheHand.WindowsMobile.Telephony
{
    public class Phone
    {
        /// <summary>
        /// Places a call: records it in the call log as an outgoing call, named after the
        /// matching contact, and shows the dialer until End or Back.
        /// </summary>
        public void Talk(string number)
        {
            ContactData c = DeviceData.MatchContact(number, true);
            DateTime now = DateTime.Now;
            DeviceData.Calls.Add(new CallDetails(CallType.Outgoing, CallerIDType.Available, c == null ? null : c.FileAs, number, now, now));
            DeviceData.Save();
            StandInForm dialer = new StandInForm("Phone");
            dialer.Add(new Label(), DockStyle.Fill).Text = "Calling " + (c == null ? number : c.FileAs);
            dialer.SoftKey("End", dialer.Close);
            dialer.Show();
        }
    }

    /// <summary>
    /// The call log, newest call first.
    /// </summary>
    public class CallHistory
    {
        private List<CallDetails> calls;

        public CallHistory()
        {
            calls = new List<CallDetails>(DeviceData.Calls);
            calls.Sort(delegate(CallDetails a, CallDetails b) { return b.StartTime.CompareTo(a.StartTime); });
        }

        public int Count
        {
            get { return calls.Count; }
        }

        public IEnumerator<CallDetails> GetEnumerator()
        {
            return calls.GetEnumerator();
        }
    }

    public class CallDetails
    {
        private CallType callType;
        private CallerIDType callerIDType;
        private string name;
        private string number;
        private DateTime startTime;
        private DateTime endTime;

        internal CallDetails(CallType callType, CallerIDType callerIDType, string name, string number, DateTime startTime, DateTime endTime)
        {
            this.callType = callType;
            this.callerIDType = callerIDType;
            this.name = name;
            this.number = number;
            this.startTime = startTime;
            this.endTime = endTime;
        }

        public CallType CallType
        {
            get { return callType; }
        }

        public CallerIDType CallerIDType
        {
            get { return callerIDType; }
        }

        /// <summary>
        /// The caller's name as the log holds it, or null.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        public string Number
        {
            get { return number; }
        }

        public DateTime StartTime
        {
            get { return startTime; }
        }

        public DateTime EndTime
        {
            get { return endTime; }
        }
    }

    public enum CallType
    {
        Incoming,
        Outgoing,
        Missed
    }

    public enum CallerIDType
    {
        Unavailable,
        Blocked,
        Available
    }
}
