/*
 * Marks queued SMS messages as read in the background. Add queues an id unless an equal one is
 * already queued, then starts the timer. Each 100 ms tick loads the first queued message, sets its
 * read flag and removes the id. The timer stops once the queue is empty.
 */
using System;
using System.Collections.Generic;
using InTheHand.WindowsMobile.PocketOutlook;
using InTheHand.WindowsMobile.PocketOutlook.MessageInterception;
using Microsoft.WindowsCE.Forms;
using System.Windows.Forms;

namespace BetterSMS
{
    public static class UnreadProcessor
    {
        static List<ItemId> IdItems;
        static Timer timer;

        static UnreadProcessor()
        {
            IdItems = new List<ItemId>();

            // create timer
            timer = new Timer();
            timer.Interval = 100;
            timer.Enabled = false;
            timer.Tick += new EventHandler(Process);
        }

        private static void Process(object myObject, EventArgs ea)
        {
            // change item
            if (IdItems.Count > 0)
            {
                try
                {
                    SmsMessage m = new SmsMessage(IdItems[0]);
                    ChangeReadSmsState(m);
                }
                catch { } // the message can be deleted in between
                finally 
                {
                    // Removed in finally, so an id whose message fails to load is dropped rather
                    // than retried on every tick.
                    IdItems.RemoveAt(0);
                }
            }

            if (IdItems.Count == 0)
                timer.Enabled = false;
        }

        static public void ChangeReadSmsState(SmsMessage sms)
        {
            try
            {
                if (sms.Properties[MessageProperty.MessageFlags] != null)
                {
                    int f = (int)sms.Properties[MessageProperty.MessageFlags];
                    // The property is written only when the read bit is still clear, and the other
                    // flag bits are kept.
                    if ((f & (int)MapiHelper.Mapi.EMessageFlags.MSGFLAG_READ) == 0)
                    {
                        sms.Properties[MessageProperty.MessageFlags] = f | (int)MapiHelper.Mapi.EMessageFlags.MSGFLAG_READ;
                    }
                }
                else
                {
                    // A message with no flags gets the read flag alone, and any failure is
                    // swallowed by the catch below.
                    sms.Properties[MessageProperty.MessageFlags] = MapiHelper.Mapi.EMessageFlags.MSGFLAG_READ;            
                }
            }
            catch { }
        }

        static public void Add(ItemId idToAdd)
        {
            foreach (ItemId id in IdItems)
            {
               if (MapiHelper.Mapi.IsEqualMAPIUID(id, idToAdd))
                    return;
            }

            IdItems.Add(idToAdd);
            timer.Enabled = true;
        }
    }
}
