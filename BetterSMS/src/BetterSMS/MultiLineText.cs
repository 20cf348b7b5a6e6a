/*
 * Adds an optional right-aligned header to wrapped message text. It reserves the header's width as
 * the end indent and places the header after the last line when it fits there, otherwise on a line
 * of its own below. The constructor lays out the text and decides the header's position once;
 * Draw, Height and LineCount read that decision. Height and LineCount hide the base members, so
 * calls made through a MultiLineBase reference, including ones inside the base class, get the base
 * values without the header line.
 */
using System.Drawing;

namespace BetterSMS
{
    internal class MultiLineText : MultiLineBase
    {
        private Font fontHeader;
        private bool drawHeadInNewLine;
        private int headerWidth;
        private bool isHeader;
        SizeF headerSize = new SizeF(0, 0);
        string header = "";

        /// <summary>
        /// Line limit used when roll-up is requested; otherwise the line count is unlimited.
        /// </summary>
        public static int ROLL_UP_LINE_NO = 2;

        public MultiLineText(Graphics graphics, string body, int width, int intendStart, Font font, bool checkLinks, bool checkEmos, string header, Font fontHeader, bool rollUpRqst)
        {
            if (header != "")
            {
                isHeader = true;
                this.fontHeader = fontHeader;
                this.header = header;
                headerSize = graphics.MeasureString(header, fontHeader);
                // Padding of 8 pixels on high-DPI screens and 4 otherwise keeps the header apart
                // from the text.
                headerWidth = (int)(headerSize.Width) + (Program.isHiDpi ? 8 : 4);
            }
            else
            {
                isHeader = false;
            }

            // The header width is passed as intendEnd, so with roll-up the last allowed line
            // leaves room for it.
            Form(graphics, body, width, intendStart, headerWidth, font, rollUpRqst ? ROLL_UP_LINE_NO : int.MaxValue, checkLinks, false, checkEmos, StringAlignment.Near);
            if (!RolledUp && isHeader)
            {
                // Text cut short by roll-up keeps the header on its last line. Otherwise the
                // header goes below when it does not fit after the last line: for example, a
                // 150-pixel last line with a 60-pixel header in a 200-pixel block gives 210 > 200,
                // so it goes below.
                drawHeadInNewLine = (lastLineWidth + headerWidth > MaxLineWidth(base.LineCount - 1));
            }
        }

        /// <summary>
        /// When the header shares a single line with the text, the fit width includes the header;
        /// otherwise it is the full width.
        /// </summary>
        public override int GetFitWidth()
        {
            if (!drawHeadInNewLine && base.LineCount <= 1)
            {
               return (int)lastLineWidth + headerWidth;
            }
            else
            {
               return Width;
            }
        }

        /// <summary>
        /// fitWidth chooses whether an inline header is aligned to the end of the text or to the
        /// block's right edge.
        /// </summary>
        public void Draw(Graphics graphics, SolidBrush bodyBrush, SolidBrush linkBrush, Point point,
            SolidBrush headerBrush, int linkSelected, bool fitWidth)
        {
            Draw(graphics, bodyBrush, linkBrush, point, linkSelected);

            if (isHeader)
            {
                float yPos = point.Y;
                if (drawHeadInNewLine)
                {
                    // Right-aligned in a strip just below the text, as tall as the header.
                    yPos = point.Y + this.LineHeight * base.LineCount;
                    graphics.DrawString(header, fontHeader, headerBrush
                    , new RectangleF(point.X, yPos, Width, headerSize.Height), Program.drawFormatRight);
                }
                else
                {
                    if (LineCount == 0)
                        yPos = point.Y;
                    else
                        yPos = point.Y + this.LineHeight * (base.LineCount - 1);
                    graphics.DrawString(header, fontHeader, headerBrush
                        , point.X + (fitWidth ? this.GetFitWidth() : Width) - headerSize.Width, (float)(yPos + (LineHeight - headerSize.Height) * 0.9));
                }

            }
        }

        public new int Height
        {
            get
            {
                // The header's own line adds its measured height rather than one text line height.
                if (isHeader && drawHeadInNewLine)
                {
                    return base.Height + (int)headerSize.Height;
                }
                else
                {
                    return base.Height;
                }
            }
        }

        public new int LineCount
        {
            get
            {
                if (isHeader)
                {
                    return (drawHeadInNewLine ? 1 : 0) + base.LineCount;
                }
                else
                {
                    return base.LineCount;
                }
            }
        }

    }
}
