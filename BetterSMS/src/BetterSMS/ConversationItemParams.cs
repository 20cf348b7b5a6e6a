/*
 * Holds the pixel margins and gaps used to lay out conversation items, with one set for incoming
 * (IN_) blocks and one for outgoing (OUT_) blocks. The constructor fills every value once. It
 * multiplies each base value by multi, so the layout doubles on high-DPI screens, and then adds
 * the caller's extra right margin without scaling it.
 */
using System.Windows.Forms;

namespace BetterSMS
{
    public class ConversationItemParams
    {
        public int IN_LEFTMARGIN_TXT2BLOCK;
        public int IN_RIGHTMARGIN_TXT2BLOCK;
        public int IN_RIGHTMARGIN_BLOCK2WIN;
        public int IN_ALLTEXT_MARGINS;

        public int OUT_LEFTMARGIN_TXT2BLOCK;
        public int OUT_RIGHTMARGIN_TXT2BLOCK;
        public int OUT_RIGHTMARGIN_BLOCK2WIN;
        public int OUT_LEFTMARGIN_BLOCK2WIN;
        public int OUT_ALLTEXT_MARGINS; 

        public  int width;
        public readonly int textIntend;

        public int SEPARATOR_TXT2TOPBLOCK;
        public int SEPARATOR_TXT2BOTBLOCK;

        public int SEPARATOR_BLOCK_TOP;
        public int SEPARATOR_BLOCK_BOT;

        public int ICON2TXT;

        /// <summary>
        /// Scale factor applied to every base margin: 1 normally, 2 when Program.isHiDpi is set.
        /// </summary>
        public int multi;

        public ConversationItemParams(int extraMarginRight,int clientWidth)
        {
            multi = 1;
            if (Program.isHiDpi)
            {
                multi = 2;
            }

            width = clientWidth;

            IN_LEFTMARGIN_TXT2BLOCK = 8*multi;
            IN_RIGHTMARGIN_TXT2BLOCK = 4*multi;
            IN_RIGHTMARGIN_BLOCK2WIN = 10*multi; //odstêp od prawej
            // The extra right margin is added after scaling, so it stays in raw pixels. For
            // example, extraMarginRight 4 on a normal screen gives 10+4=14 here, and
            // IN_ALLTEXT_MARGINS becomes 8+4+14=26.
            IN_RIGHTMARGIN_BLOCK2WIN += extraMarginRight;
            //extra na przewijak pozioma - zmniejszenie longestItem liczone w lines 
            IN_ALLTEXT_MARGINS = IN_LEFTMARGIN_TXT2BLOCK +
                                         IN_RIGHTMARGIN_TXT2BLOCK +
                                         IN_RIGHTMARGIN_BLOCK2WIN;

            OUT_LEFTMARGIN_TXT2BLOCK = 6*multi;
            OUT_RIGHTMARGIN_TXT2BLOCK = 6*multi;
            // Outgoing blocks take only the unscaled extra margin on the right. With
            // extraMarginRight 0 on a normal screen, OUT_ALLTEXT_MARGINS is 10+6+6+0=22.
            OUT_RIGHTMARGIN_BLOCK2WIN = extraMarginRight;
            OUT_LEFTMARGIN_BLOCK2WIN = 10*multi;
            OUT_ALLTEXT_MARGINS = OUT_LEFTMARGIN_BLOCK2WIN +
                                          OUT_LEFTMARGIN_TXT2BLOCK +
                                          OUT_RIGHTMARGIN_TXT2BLOCK +
                                          OUT_RIGHTMARGIN_BLOCK2WIN;

            SEPARATOR_BLOCK_TOP = 1*multi;
            SEPARATOR_BLOCK_BOT = 1*multi;

            SEPARATOR_TXT2TOPBLOCK = 3*multi;
            SEPARATOR_TXT2BOTBLOCK = 6*multi;
            
            ICON2TXT               = 5*multi;
        }
    }
}
