/*
 * Finds which contact an alphabet-bar symbol should select. A marker for every ALPHABET entry and
 * one entry per contact are sorted together by name. The symbol's marker is then located, and the
 * first contact entry after it gives the index into items. Contacts with new messages get a
 * leading space, so the '!' symbol, which is mapped to the ' ' marker, reaches them.
 */
using System;
using System.Collections.Generic;

namespace BetterSMS.MainScreen
{
    public struct ArrSortHelper
    {
        public string name;
        public int srcIdx;
        public ArrSortHelper(string name, int srcIdx)
        {
            this.name = name;
            this.srcIdx = srcIdx;
        }

        public static int Compare(ArrSortHelper x, ArrSortHelper y)
        {
            // A letter's marker (srcIdx -1) goes before a contact of the same name.
            int result = x.name.CompareTo(y.name);
            return result != 0 ? result : x.srcIdx.CompareTo(y.srcIdx);
        }
    }

    class AlphaBarSelector
    {
        public static string[] ALPHABET = { " ","!", "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L",
                "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };

        public static int IdxToSelect(MyContactsCollectionFiltr items, char symbol)
        {
            List<ArrSortHelper> nameArr = new List<ArrSortHelper>();
            for (int i = 0; i < ALPHABET.Length; ++i)
                nameArr.Add(new ArrSortHelper(ALPHABET[i], -1));

            for (int i = 0; i < items.Count; ++i)
            {
                if (items[i].folders.newCount > 0) 
                {
                    nameArr.Add(new ArrSortHelper(" " + items[i].Name, i));
                }
                else
                {
                    nameArr.Add(new ArrSortHelper(items[i].Name, i));
                }
            }

            nameArr.Sort(ArrSortHelper.Compare);

            if (symbol == '#')
            {
                symbol = '!';
            }
            else if (symbol == '!')
                symbol = ' ';
            string strSym = symbol.ToString();

            int i2;
            // An unknown symbol leaves i2 at Count, which falls through to the last-contact case.
            for (i2 = 0; i2 < nameArr.Count; ++i2)
            {
                if (strSym == nameArr[i2].name)
                    break;
            }

            // Skips the markers of empty letters: with no Q names, Q's marker is followed by R's
            // marker and then Rob, so Q selects Rob.
            while (i2 < nameArr.Count && nameArr[i2].srcIdx == -1)
                ++i2;

            if (i2 != nameArr.Count)
                return nameArr[i2].srcIdx;

            // not found - select last
            for (i2 = nameArr.Count - 1; i2 >= 0 && nameArr[i2].srcIdx == -1; --i2)
                continue;

            if (i2 >= 0)
                return nameArr[i2].srcIdx;

            // Only reached when items is empty.
            return -1;
        }
    }
}
