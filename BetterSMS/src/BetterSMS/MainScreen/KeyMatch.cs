using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.Drawing;

namespace BetterSMS.MainScreen
{
    class KeyMatch
    {
        private static Dictionary<char, String> keyboardMappings;
        /// <summary>
        /// Each registry value name is the hex code of a keypad character, and its data is a
        /// comma-separated list of hex character codes. For example, name "32" gives '2', and data
        /// "61,62,63" gives "abc", stored lower-cased. A bad code or name is skipped on its own. A
        /// duplicate key makes Add throw, so the first entry is kept. If the registry key can't be
        /// opened, false is returned and the dictionary stays empty.
        /// </summary>
        public static bool LoadKeyMappings()
        {
            /// Format of the registry data is as such. The names are text numbers that need to be converted to char (and then text) values
            /// REG_DWORD name = key corrosponding to language key
            /// Value may have multiple REG_SZ values that may contain 2 bytes within them
            /// Parse each string into multiple characters

            /// Note: These key mappings are only for the control pad keys. Also to note that each key mapping may have multiple values
            /// We allow the language to override these. For ex. if LastInput is '2' then if the language has either a or A then it matches
            /// Otherwise it is just compared onto what it was advancing the key size
            /// Also since the input is disregarded from CAPSLOCK or not, no need to check for A vs a. Strictly lower case
            /// The values are unicode and therefore case insensitive, so we can just compare them as lower case

            keyboardMappings = new Dictionary<char, string>();

            RegistryKey regKey = null;
            try
            {
                regKey = Registry.LocalMachine.OpenSubKey(@"Security\Phone\PhoneKeyMatch\KeyboardMappings");
                if (regKey == null)
                    throw new Exception();
                String[] valueNames = regKey.GetValueNames();
                StringBuilder sb = new StringBuilder();
                foreach (String name in valueNames)
                {
                    try
                    {
                        char key = Convert.ToChar(Convert.ToInt32(name, 16));
                        String value = (String)regKey.GetValue(name);
                        String[] data = value.Split(',');
                        // The builder is shared across names, so it must be emptied before each
                        // one.
                        sb.Length = 0;
                        foreach (String valueBit in data)
                        {
                            try
                            {
                                if (valueBit.Length > 0)
                                    sb.Append(Convert.ToChar(Convert.ToInt32(valueBit, 16)));
                            }
                            catch
                            {

                            }
                        }
                        keyboardMappings.Add(key, sb.ToString().ToLower());
                    }
                    catch
                    {

                    }
                }
                regKey.Close();
                return true;
            }
            catch
            {
                if (regKey != null)
                    regKey.Close();
                return false;
            }
        }
        public static void DebugPrint()
        {
            foreach (KeyValuePair<char, String> kvp in keyboardMappings)
            {
                
            }

            
        }


        /// <summary>
        /// Draw the string, use the vector returned by first key match or next key matches
        /// </summary>
        public static void DrawMatchedString(Graphics gfx, string txt, bool[] matchVector, Font font, Brush brush, Brush brushInvers, Brush block, RectangleF rect)
        {
            // Padding is added only at the outer edges of each highlighted run, so consecutive
            // matched characters form one unbroken block. It is 2 pixels on high DPI and 1
            // otherwise.
            int sizer;
            if(Program.isHiDpi)
                sizer = 2;
            else
                sizer = 1;
            float widthOfChar, leftBlock, rightBlock;
            float x = rect.X;
            // The height of "A" is used for every highlight block.
            float height = gfx.MeasureString("A", font).Height;
            for (int i = 0; i < txt.Length; ++i)
            {
                String currentChar = txt[i] + "";
                widthOfChar = gfx.MeasureString(currentChar, font).Width;
                // matchVector must be at least as long as txt.
                if (matchVector[i])
                {
                    if (i == 0 || (i > 0 && matchVector[i - 1] == false))
                    {
                        leftBlock = sizer;
                    }
                    else
                    {
                        leftBlock = 0;
                    }
                    
                    if (i == txt.Length - 1 || (i < txt.Length - 1 && matchVector[i + 1] == false))
                    {
                        rightBlock = sizer;
                    }
                    else
                    {
                        rightBlock = 0;
                    }

                    // Drawing stops at the first character that would cross the right edge. The
                    // rest of the string is dropped without an ellipsis.
                    if (x + widthOfChar + leftBlock + rightBlock > rect.Right)
                        return; // screw it we are done

                    gfx.FillRectangle(block, new Rectangle((int)x, (int)rect.Y, 
                        (int)(widthOfChar + leftBlock + rightBlock),
                        (int)height));
                    gfx.DrawString(currentChar, font, brushInvers, x + leftBlock, rect.Y);
                    // Example with padding 1: a run of two matched characters 6 and 7 wide gives
                    // blocks of 1+6+0=7 and 0+7+1=8, so x advances by 15.
                    x += widthOfChar + leftBlock + rightBlock;
                }
                else
                {
                    if (x + widthOfChar > rect.Right)
                        return; // screw it we are done
                    gfx.DrawString(currentChar, font, brush, x, rect.Y);
                    x += widthOfChar;
                }                
            }        
        }

        /// <summary>
        /// This functions should be called once each time IsMatchingSet follows
        /// Checks if the first key matches a vector the string if so
        /// </summary>
        /// <param name="str"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public static bool FirstKeyMatches(String str, int keyValue, out bool[] matchVector)
        {
            // Only the first character of each word can match, and a word starts after whitespace
            // or '('. Example: if '2' maps to "abc", "John (Bob)" marks only index 6, the 'B'. An
            // empty string returns false.
            matchVector = new bool[str.Length];
            bool firstCharOfWord = true;
            bool matchFound = false;
            for (int i = 0; i < str.Length; ++i)
            {
                char ch = str[i];
                matchVector[i] = false;
                if(Char.IsWhiteSpace(ch) || ch == '(')
                {
                    firstCharOfWord = true;
                }
                else
                {
                    if (firstCharOfWord == true)
                    {
                        if (MatchChar(keyValue, ch))
                        {
                            matchVector[i] = true;
                            matchFound = true;
                        }
                    }
                    firstCharOfWord = false;
                }
            }
            return matchFound;
        }

        /// <summary>
        /// Note: First key match must be called first
        /// 
        /// Style is to match any chars after the currently matched chars.
        /// For example first key match for two case. First key matches = B. The next key match then attempts to match 
        /// O or B after B
        /// </summary>
        /// <param name="matchVector"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public static bool NextKeyMatches(String str, int keyValue, ref bool[] matchVector)
        {
            bool previousCharMatched = false;
            bool matchFound = false;
            for (int i = 0; i < str.Length; ++i)
            {
                // This extends at most one run per call. Scanning left to right, the first
                // unmatched character that follows a matched one and fits the key is marked, and
                // the loop stops. matchVector must come from FirstKeyMatches for the same string.
                if (matchVector[i])
                {
                    previousCharMatched = true;
                    continue;
                }
                else if(previousCharMatched)
                {
                    char ch = str[i];

                    if (MatchChar(keyValue, ch))
                    {
                        matchVector[i] = true;
                        matchFound = true;
                        previousCharMatched = true; //pointless here
                        break;                        
                    }
                    else
                    {
                        // A character that doesn't fit ends the run, so later characters are not
                        // tried until another matched one is reached.
                        previousCharMatched = false;
                    }
                }
            }
            return matchFound;
        }

        private static bool MatchChar(int keyValue, char charToCheck)
        {
            // The key's own character always matches, so '2' matches a digit '2' in a name. The
            // mapped letters are added after it. A key with no mapping gets null from TryGetValue,
            // which concatenates as empty. LoadKeyMappings must have run first, or
            // keyboardMappings is null.
            char keyValueChar = Convert.ToChar(keyValue);

            String keyMatchedStr;
            keyboardMappings.TryGetValue(keyValueChar, out keyMatchedStr);
            keyMatchedStr = keyValueChar.ToString().ToLower() + keyMatchedStr;

            String charToCheckStr = charToCheck.ToString().ToLower();
            // Both sides are lower-cased, so the match ignores case.
            return !(keyMatchedStr.IndexOf(charToCheckStr) == -1);
        }



        /// <summary>
        /// Returns if any key values are queued up
        /// </summary>
        public bool IsMatchingSet
        {
            get
            {
                return keyValues.Count > 0;
            }
        }

        /// <summary>
        /// Removes the most recent key press. It returns false when nothing is queued.
        /// </summary>
        public bool MatchingBackOne()
        {
            if (keyValues.Count > 0)
            {
                keyValues.RemoveAt(keyValues.Count - 1);
                return true;
            }
            return false;
        }

        public String KeyValuesStr
        {
            get
            {
                String str = "";
                foreach (int c in keyValues)
                {
                    str += Convert.ToChar(c);
                }
                return str;
            }
        }

        public void MatchingAddKeyValue(int keyValue)
        {
            keyValues.Add(keyValue);
        }

        public void ResetMatching()
        {
            keyValues.Clear();
        }

        public bool KeySetMatches(String str, out bool[] matchVector)
        {
            bool bRet = false;
            // At least one key must be queued, because keyValues[0] throws on an empty list; check
            // IsMatchingSet first. Each later key must extend some run, and the first one that
            // can't makes the result false. Example: if '6' maps to "mno", keys '2','6' mark "Bo"
            // in "Bob".
            if ((bRet = FirstKeyMatches(str, keyValues[0], out matchVector)) == false)
                return false;
            for(int i = 1; i < keyValues.Count; ++i)
            {
                if ((bRet = NextKeyMatches(str, keyValues[i], ref matchVector)) == false)
                    break;
            }
            return bRet;
        }

        /// <summary>
        /// The key presses belong to each instance, while the mapping table is static and shared by
        /// all.
        /// </summary>
        List<int> keyValues = new List<int>();
    }
}
