/*
 * Carries a contact, its item rectangle and a selected index for list events.
 */
using System;

using System.Drawing;

namespace BetterSMS.MainScreen
{
    public class ListEventArgs : EventArgs
    {
        public MyContact mc;
        public Rectangle rectItem;
        public int selectedIdx;

        public ListEventArgs()
        {
        }
    }
}
