using System;
using System.Text;
using InTheHand.WindowsMobile.PocketOutlook;

namespace BetterSMS
{
    /// <summary>
    /// Holds a phone number together with a priority that doubles as an index into
    /// contactPropertyArr, so the contact field and its rank are one value. Static helpers work on
    /// plain strings. Normalize and NormalizeT apply the same leading-prefix rule; the first then
    /// keeps only digits and the second keeps the rest verbatim. AreMatched pairs an international
    /// form starting with "+" with a local form by suffix.
    /// </summary>
    public class PhoneNumber
    {
        private string number;
        /// <summary>
        /// This must stay below contactPropertyArr.Length (12), or the Property getter throws
        /// IndexOutOfRangeException. The Priority setter does not check the range.
        /// </summary>
        private byte priority;

        public ContactProperty Property
        {
            get
            {
                return contactPropertyArr[priority];
            }
            set
            {
                // This is a linear search. A property that is not in the array, such as a fax
                // field, gets priority 0, the same as MobileTelephoneNumber.
                for (int i = 0; i < contactPropertyArr.Length; i++)
                {
                    if (contactPropertyArr[i] == value)
                    {
                        priority = (byte)i;
                        return;
                    }
                }

                priority = 0;
            }
        }


        public string Number
        {
            get 
            {
                return number;
            }
            set
            {
                number = value;
            }
        }
        
        public byte Priority
        {
            get
            {
                return priority;
            }
            set
            {
                priority = value;
            }
        }

        public PhoneNumber(string number, byte priority)
        {
            Number = number;
            Priority = priority;
        }

        public PhoneNumber(string number, ContactProperty property)
        {
            Number = number;
            Property = property;
        }

        /// <summary>
        /// The array order is the ranking: mobile fields come first and home numbers last.
        /// </summary>
        public static ContactProperty[] contactPropertyArr = new ContactProperty[] { 
            ContactProperty.MobileTelephoneNumber,
            ContactProperty.MobileTelephoneNumber2,
            ContactProperty.PersonalCellularNumber, 
            ContactProperty.PersonalCellularNumber2,
            ContactProperty.PersonalCellularNumber3,
            ContactProperty.BusinessCellularNumber,
            ContactProperty.BusinessCellularNumber2,
            ContactProperty.BusinessCellularNumber3,
            ContactProperty.BusinessTelephoneNumber, 
            ContactProperty.BusinessTelephoneNumber2,
            ContactProperty.HomeTelephoneNumber,
            ContactProperty.HomeTelephoneNumber2
        };

        /// <summary>
        /// For example, "  0048 600-123" skips the spaces, turns "00" into "+", then keeps only the
        /// digits, giving "+48600123". For "0601 23", the single zero is dropped, giving "60123".
        /// </summary>
        public static string Normalize(string s)
        {
            StringBuilder ns = new StringBuilder();

            int i = 0;
            while (i < s.Length && s[i] == ' ') i++;
            // Only the first non-space character decides the prefix. A "+" found later is not a
            // digit, so the loop below discards it.
            if(i < s.Length)
                if (s[i] == '+')
                    ns.Append(s[i++]);
                else if (i + 1 < s.Length && s[i] == '0' && s[i + 1] == '0')
                {
                    ns.Append("+");
                    i += 2;
                }
                else if (s[i] == '0')
                    i++;

            while(i < s.Length)
            {
                if(char.IsDigit(s[i]))
                    ns.Append(s[i]);
                i++;
            }

            return ns.ToString();
        }

        public static string NormalizeT(string s)
        {
            StringBuilder ns = new StringBuilder();

            int i = 0;
            while (i < s.Length && s[i] == ' ') i++;
            if (i < s.Length)
                if (s[i] == '+')
                    ns.Append(s[i++]);
                else if (i + 1 < s.Length && s[i] == '0' && s[i + 1] == '0')
                {
                    ns.Append("+");
                    i += 2;
                }
                else if (s[i] == '0')
                    i++;

            // Nothing after the prefix is filtered. For "00 48-600", the result is "+ 48-600".
            ns.Append(s.Substring(i));

            return ns.ToString();
        }

        public static string TrimLeadingPlus(string s)
        {
            // Only one leading "+" is removed, and an empty string is returned as it is.
            if (s != "" && s[0] == '+')
                return s.Substring(1);
            else
                return s;
        }

        public static bool AreMatched(string n1, string n2)
        {
            if (n1 == n2)
                return true;

            if (n1.Length == 0 || n2.Length == 0)
                return false;

            // Two international forms match only if they are identical, which was already checked
            // above.
            if (n1[0] == '+' && n2[0] == '+')
                return false;

            // The "+" form may be at most four characters longer than the other. For example,
            // "+48600123456" against "600123456" gives 12 - 4 = 8, which is at most 9, and the
            // suffix matches, so the result is true. "+48600123456" against "3456" fails the
            // length test.
            if (n1[0] == '+' && (n1.Length - 4 <= n2.Length))
                return n1.EndsWith(n2);

            if (n2[0] == '+' && (n2.Length - 4 <= n1.Length))
                return n2.EndsWith(n1);

            return false;
        }

        /// <summary>
        /// Znajduje **grubo** czy tel jest poprawny.
        /// </summary>
        public static bool IsValid(string phoneNumber)
        {
            // A number passes if its first or second character is a digit. For example, "+4"
            // passes and "ab" fails.
            if (phoneNumber != "")
                if (char.IsDigit(phoneNumber[0]))
                    return true;
                else if (phoneNumber.Length > 1 && char.IsDigit(phoneNumber[1]))
                    return true;

            return false;
        }
    }
}
