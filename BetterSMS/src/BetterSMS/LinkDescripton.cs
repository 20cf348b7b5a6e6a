/*
 * Describes one link: its text, its command and the rectangles it covers.
 */
using System.Collections.Generic;
using System.Drawing;

namespace BetterSMS
{
    public class LinkDescripton
    {
        public string text = "";
        public MLBCodes command;
        public List<Rectangle> rects;
    }
}
