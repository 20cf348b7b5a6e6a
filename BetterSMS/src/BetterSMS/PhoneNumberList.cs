/*
 * List of phone numbers that also carries a DefaultNumber index, -1 until a caller sets it;
 * nothing here checks it against Count.
 */
using System.Collections.Generic;

namespace BetterSMS
{
    public class PhoneNumberList : List<PhoneNumber>
    {
        private int defaultNumber = -1;

        public int DefaultNumber
        {
            set { defaultNumber = value; }
            get 
            { 
                return defaultNumber; 
            }
        }
    }
}
