/*
 * Keeps messages and calls in ascending date order: Insert places each item by timestamp,
 * optionally dropping an earlier copy with the same MAPI id, and Find looks up SMS entries by that
 * id. UpdateDaySeperators then walks the ordered list comparing calendar dates.
 */
using System;
using System.Collections.Generic;
using InTheHand.WindowsMobile.PocketOutlook;

namespace BetterSMS
{
    public class MessOrCallList : List<MessageOrCall>
    {
        /// <summary>
        /// Linear scan returning the first SMS entry with a matching id; non-SMS entries never
        /// match, and moc is null on false.
        /// </summary>
        public bool Find(ItemId item, out MessageOrCall moc)
        {
            foreach (MessageOrCall moc2 in this)
            {
                if (moc2.IsSMS && MapiHelper.Mapi.IsEqualMAPIUID(moc2.ItemID, item))
                {
                    moc = moc2;
                    return true;
                }
            }
            moc = null;
            return false;
        }

        public int Insert(MessageOrCall moc, bool checkForCopies)
        {
            if (moc.ItemID != null)
            {
                if (checkForCopies)
                {
                    // At most one earlier copy is removed, the one nearest the end.
                    for (int i = Count - 1; i >= 0; i--)
                    {
                        if (MapiHelper.Mapi.IsEqualMAPIUID(moc.ItemID, (this)[i].ItemID))
                        {
                            RemoveAt(i);
                            break;
                        }
                    }
                }
            }
            if (Count == 0)
            {
                this.Add(moc);
                return 0;
            }

            // Scans from the newest end: with dates 1, 3, 5, a new date 4 stops at 3 and returns
            // 2, and a new date equal to an existing one lands before it.
            for (int i = Count - 1; i >= 0; i--)
            {
                if (moc.DateAndTime > (this)[i].DateAndTime)
                {
                    this.Insert(i + 1, moc);
                    return i + 1;
                }
            }
            this.Insert(0, moc);
            return 0;
        }

        public void UpdateDaySeperators()
        {
            DateTime currentDay = DateTime.MinValue;
            for (int i = 0; i < this.Count; i++)
            {
                DateTime itemDay = (this)[i].DateAndTime;
                if (itemDay.Date != currentDay.Date)
                {
                    currentDay = (this)[i].DateAndTime.Date;
                    if ((this)[i].IsSystemItem)
                    {
                        // The post-increment leaves i on the item after the separator, so the loop
                        // step moves past it.
                        this.Insert(i++, new MessageOrCall(MessageOrCall.MocType.DAYSEPAR, currentDay));
                    }
                    else if (i < Count - 1 && !(this)[i + 1].IsSystemItem || (i == Count - 1 && (this)[i].MOCType == MessageOrCall.MOCEnum.INTERDAY))
                    {
                        // Decrementing i makes the loop step revisit this index, which now holds
                        // the following item.
                        this.Remove((this)[i--]);
                    }
                }
                else if ((this)[i].MOCType == MessageOrCall.MOCEnum.INTERDAY)
                {
                    this.Remove((this)[i--]);
                }
            }
        }
    }
}
