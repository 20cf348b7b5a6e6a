/*
 * Records the largest distance the pointer has strayed from its press point on each axis, so
 * HasMoved can tell a drag from a tap; OnMouseDown must run first to set the origin.
 */
using System;

namespace BetterSMS 
{
    public class MouseMoveDiff
    {
        private System.Drawing.Point md;
        private System.Drawing.Point mddiff;
        static int minMove;

        static MouseMoveDiff() {
            minMove = Program.isHiDpi ? Program.MMOVE_MARGIN * 2 : Program.MMOVE_MARGIN;
        }

        public void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            md = new System.Drawing.Point(e.X, e.Y);
            mddiff = new System.Drawing.Point(0, 0);
        }

        public void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            // Keeps the maximum rather than the current offset: press at (10,10), move to (16,12),
            // then back to (11,10), and mddiff stays (6,2).
            mddiff = new System.Drawing.Point(Math.Max(Math.Abs(e.X - md.X), mddiff.X), Math.Max(Math.Abs(e.Y - md.Y), mddiff.Y));
        }

        public bool HasMoved()
        {
            return mddiff.X >= minMove || mddiff.Y >= minMove;
        }
    }
}
