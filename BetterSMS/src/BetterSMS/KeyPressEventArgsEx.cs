/*
 * Extends key-press event arguments with one public flag, repressVK_BACK, which handlers may set.
 */
using System.Windows.Forms;

namespace BetterSMS
{
    public class KeyPressEventArgsEx : KeyPressEventArgs
    {
        public bool repressVK_BACK;

        public KeyPressEventArgsEx(char keyChar)
            :base(keyChar)
        {

        }


    }
}
