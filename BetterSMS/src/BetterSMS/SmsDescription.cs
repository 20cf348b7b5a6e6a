using System.Windows.Forms;
using InTheHand.WindowsMobile.PocketOutlook;
using System.Text;
using System.Drawing;

namespace BetterSMS
{
    /// <summary>
    /// Simple class to display a FROM, a TO, a FOLDER and a BODY length, and a info (unicode/multiple) message for 
    /// a msg/call SMS
    /// </summary>
    public class SmsDescription
    {
        // array of single lines
        private System.Collections.ArrayList lines = new System.Collections.ArrayList();

        /// <summary>
        /// Builds every header line once; later calls only draw, measure or shorten them. Line
        /// order: sender lines, a "to" heading with one line per recipient, the folder, then the
        /// length line.
        /// </summary>
        public SmsDescription(MessageOrCall moc)
		{
            StringBuilder addressBuild = new StringBuilder("");

            // The cast assumes SysObject always holds an SmsMessage; any other object throws
            // InvalidCastException here.
            SmsMessage theMsg = (SmsMessage)moc.SysObject;

            switch (moc.AppMessFolderType)
            {
                case AppMessType.SENT:
                    lines.Add(Program.lang.fromMe);
                    break;
                
                case AppMessType.RECEIVED:
                case AppMessType.NEW_RECEIVED:
                    // A received message with no sender gets no "from" lines at all, and the
                    // header then starts with the recipients.
                    if (theMsg.From != null)
                    {
                        lines.Add(Program.lang.from + ":");
                        // The builder is reused for every address line, so it is emptied before
                        // each one.
                        addressBuild.Length = 0;
                        addressBuild.Append(" <" + theMsg.From.Address + ">");
                        // The name is appended only when it adds something: an empty name or one
                        // equal to the number would just repeat the address.
                        if (theMsg.From.Name != "" && theMsg.From.Name != theMsg.From.Address)
                        {
                            addressBuild.Append("\"" + theMsg.From.Name + "\"");
                        }
                        lines.Add(addressBuild.ToString());
                    }
                    break;

                case AppMessType.UNSENT:
                case AppMessType.DRAFTS:
                    lines.Add(Program.lang.fromMe + " (" + Program.lang.unsent + ")");
                    break;
            }

            // The "to" heading appears only when there is at least one recipient, so an empty
            // recipient list adds no lines.
            if (theMsg.To.Count > 0)
            {
                lines.Add(Program.lang.to + ":");
            }
            foreach (Recipient recipientLoop in theMsg.To)
            {
                addressBuild.Length = 0;
                addressBuild.Append(" <" + recipientLoop.Address + ">");
                if (recipientLoop.Name != "" && recipientLoop.Name != recipientLoop.Address)
                {
                    addressBuild.Append("\"" + recipientLoop.Name + "\"");
                }
                lines.Add(addressBuild.ToString());
            }

            lines.Add(Program.lang.folder + ": \"" + SysMessFolders.FolderTypeStr(moc.SysFolderType) + "\"");
      
			{
                // Check length of complete message (to know number of splits)
                int asciiMsgCount, unicodeMsgCount;
                // CharsOfSmsCount returns true for a unicode body; it also gives the ASCII and the
                // Unicode message counts used for the length line.
                if (moc.IsOutgoing)
                {
                    // outgoing message
                    if (Utils.CharsOfSmsCount(theMsg.Body, out asciiMsgCount, out unicodeMsgCount))
                    {
                        // unicode message
                        lines.Add(Utils.CharsOfSmsCountMsg(theMsg.Body.Length, asciiMsgCount, unicodeMsgCount));
                    }
                    else
                    {
                        // normal message
                        lines.Add(Utils.CharsOfSmsCountMsg(theMsg.Body.Length, asciiMsgCount, ""));
                    }
                }
                else
                {
                    // incoming message
                    if (Utils.CharsOfSmsCount(theMsg.Body, out asciiMsgCount, out unicodeMsgCount))
                    {
                        // unicode message
                        lines.Add(Utils.CharsOfSmsCountMsg(theMsg.Body.Length, unicodeMsgCount, "Unicode "));
                    }
                    else
                    {
                        // normal message
                        lines.Add(Utils.CharsOfSmsCountMsg(theMsg.Body.Length, asciiMsgCount, ""));
                    }
                }
            }
		}

        /// <summary>
        /// Drawing method; it's better to pass a SolidBrush, because our main text is black (but its color depend on the actual color theme)
        /// </summary>
        /// <param name="g">Graphics object where to draw</param>
        /// <param name="brush">SolidBrush for drawing (with color chosen by you)</param>
        /// <param name="p">top-left corner (X,Y) where to draw</param>
        /// <param name="font">desired Font</param>
        /// <param name="fromLine">First line index to draw (first line = 0)</param>
        /// <param name="maxLines">Maximum # of lines to draw</param>
        public void Draw(Graphics g, SolidBrush brush, Point p, Font font, int fromLine, int maxLines)
        {
            int lineHeight = MeasureLineHeight(g, font);
            // Stops at whichever comes first, maxLines lines or the end of the list, so a fromLine
            // past the end draws nothing.
            for (int i = fromLine; i < fromLine + maxLines && i < lines.Count; i++)
            {
                g.DrawString((string)lines[i], font, brush, p.X, p.Y);
                // Every line uses the same height, taken from one measured character, so each line
                // starts exactly one line height below the previous one.
                p.Y += lineHeight;
            }
        }

        /// <summary>
        /// Measure a line height
        /// </summary>
        /// <param name="graphics">Graphics object to measure the string on</param>
        /// <param name="font">Font used</param>
        /// <returns>The line height in pixel</returns>
        public static int MeasureLineHeight(Graphics graphics, Font font)
        {
            // One capital letter is enough because only the height of the font is needed, not the
            // width of any text.
            return (int)graphics.MeasureString("A", font).Height;
        }

        /// <summary>
        /// Check the width of the longest line
        /// </summary>
        /// <param name="gfx">Graphics object on which to check strings</param>
        /// <param name="font">Font to use to check strings</param>
        /// <returns>The width, in pixel, of the longest line</returns>
        public int CheckMaxWidth(Graphics gfx, Font font)
        {
            int maxPixels = 0;
            int len;

            // Returns 0 when there are no lines.
            foreach (string thisLine in lines)
            {
                len = (int)gfx.MeasureString(thisLine, font).Width;
                if (len > maxPixels)
                    maxPixels = len;
            }
            return maxPixels;
        }

        /// <summary>
        /// Returns the number of lines
        /// </summary>
        public int LineCount { get { return lines.Count; } }

        /// <summary>
        /// Shorten any lines that are too long to fit in requested area
        /// </summary>
        public void ShortenLines(Graphics gfx, Font font, int width)
        {
            // Lines are replaced in place, so the shortened text is what Draw and CheckMaxWidth
            // use afterwards.
            for (int i = 0; i < lines.Count; i++)
            {
                lines[i] = Utils.ShortString3Dots(gfx, (string)lines[i], font, width);
            }
        }
    }
}
