/*
 * Formats the text shown in conversation item headers and date separators. Each public method
 * writes into the caller's string by ref: call items get a localized label prepended and their
 * length appended, other items get a date and time appended.
 */
using System;
using System.Windows.Forms;


using InTheHand.WindowsMobile.PocketOutlook;
using InTheHand.WindowsMobile.Telephony;

using Gfx;

namespace BetterSMS
{
    public static class ConvItemHeaderTxt
    {
        public static void PrepareDuration(MessageOrCall moc, ref string str)
        {
            // SysObject must be a CallDetails here, or the cast throws InvalidCastException.
            CallDetails call = (CallDetails)moc.SysObject;
            str = Program.lang.talk + " " + str;
            AddDuration(call.EndTime - call.StartTime, ref str);
        }

        public static void PrepareDate(MessageOrCall moc, ref string str)
        {
            AddTime(moc.DateAndTime, ref str);
        }
        private static void AddTime(DateTime dt, ref string str)
        {
            // Items less than seven days old show only the abbreviated weekday, as in "Mon 14:05";
            // older ones use the culture's short date.
            if ((DateTime.Now - dt).Days < 7)
            {
                str += dt.ToString("ddd") + " ";
            }
            else
            {
                str += dt.ToString("d")+" ";
            }

            str += dt.ToString("t");
        }


        private static void AddDuration(TimeSpan ts, ref string str)
        {
            // Hours appear only when nonzero, so 65 seconds gives "1m 5s"; whole days are not
            // shown.
            if (ts.Hours != 0)
            {
                str += ts.Hours + "h ";
            }
            str += ts.Minutes + "m " + ts.Seconds + "s";
        }
        public static void SeparatorDate(MessageOrCall moc, ref string str)
        {
            str = moc.DateAndTime.ToString("dddd") + " " + moc.DateAndTime.ToString("d");
        }
    }
}
