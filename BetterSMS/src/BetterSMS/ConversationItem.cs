/*
 * Lays out and paints one entry of a conversation list: an SMS bubble, a call line, a reply bar or
 * a day separator. The static constructor builds shared fonts, brushes and bubble-piece bitmaps
 * once, and the colour scheme's change event re-runs InitPaintsAndBmps to rebuild the
 * colour-dependent ones. The instance constructor measures the entry once with a Graphics and
 * stores text blocks and rectangles in item-local coordinates, with the item's top at zero. The
 * list then places the item by setting or shifting locationY. Draw, Click and the link helpers add
 * locationY to the stored rectangles, so scrolling changes one integer and needs no new layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ColorManagement;
using Gfx;
using InTheHand.WindowsMobile.PocketOutlook;
using Win32;

namespace BetterSMS
{
    // Item on the Conversation Area
    // Its dimensions
    // Message body
    // Header: [caller[ sent on date]]
    public class ConversationItem
    {
        /// <summary>
        /// The message or call shown. Its MOCType picks the branch in the constructor, Draw and
        /// Height, and the constructor writes the parsed link and emoticon counts back into it.
        /// </summary>
        MessageOrCall moc;
        // body
        MultiLineText mlt;

        // header
        MultiLineBase mmlt;	// multiple contacts text
		
		// message parameters
        ConversationItemParams cip;

		/// <summary>
		/// Indexes the three colour arrays below. StatusToColorIdx maps item kind, direction and
		/// selection to one of these six values, 0 to 5, which matches the array length of 6.
		/// </summary>
		private enum ColorsIdx
		{
			Sent = 0,
			Income,
			HiSent,
			HiIncome,
			ReplyBar,
			HiReplyBar
		};
		
        /// <summary>
        /// Item top in list coordinates. Stored rectangles are item-local and get this added when
        /// drawing and hit testing. It starts at 0 until the list sets or shifts it.
        /// </summary>
        int locationY;
		/// <summary>
		/// Holds the date text for SMS, "duration, date" for calls, the reply label, or the
		/// day-separator text. It starts empty because PrepareDate and SeparatorDate take it by
		/// ref.
		/// </summary>
		string strHeader = "";
        /// <summary>
        /// Measured size of strHeader for calls, reply bars and day separators. SMS items leave it
        /// zero and take their height from blockRect.
        /// </summary>
        SizeF lineSize;
        Rectangle crossRect;
        /// <summary>
        /// Set only for SMS items, with its top relative to the item, below SEPARATOR_BLOCK_TOP.
        /// </summary>
        Rectangle txtRect;      // rectangle of the text (for graphical operations)
        /// <summary>
        /// SMS Height is this height plus the top and bottom separators.
        /// </summary>
        Rectangle blockRect;    // rectangle of the whole text block

        // Brushes
        static SolidBrush brushInTimeText;
        /// <summary>
        /// Brushes are static and shared by all items. InitPaintsAndBmps assigns new ones each time
        /// the scheme changes.
        /// </summary>
        static SolidBrush brushInText;
        static SolidBrush brushInLink;
        static SolidBrush brushOutText;
		static SolidBrush brushOutTimeText;
        static SolidBrush brushOutLink;
        static SolidBrush brushDraftText;
        static SolidBrush brushCallText;
		static SolidBrush brushInterDayBkg;
		static SolidBrush brushInterDayText;

		// Fonts
        public static Font fontBody;
        /// <summary>
        /// Body, call and header fonts are sized from GlobalOptions.conversBodyTxtSize in
        /// InitFonts. Only the two reply fonts use a fixed size of 10.
        /// </summary>
        static Font fontCall;
        static Font fontCallUndrl;
        static Font fontBodyItalic;
        static Font fontBodyBold;
        static Font fontHeader;
        static Font fontHeaderBold;
		static Font fontReply;
		static Font fontReplyUndr;

		// Drawables...
        private static SolidBrush brushReplyBarTextHigh;
        private static SolidBrush brushReplyBarText;
        /// <summary>
        /// Call direction icons, tinted with the call text colour over the conversation background.
        /// </summary>
        static Bitmap call_in;
        static Bitmap call_out;
        /// <summary>
        /// One pixel high and Program.maxScreen wide, with a dot on every third pixel. DrawHLine
        /// crops it to the needed length.
        /// </summary>
        static Bitmap dotLine;
        static Bitmap replyBarHiBmp;
        static Bitmap replyBarBmp;

		// Colors
		static Color[] colorBackground = new Color[6];
		/// <summary>
		/// colorBackground1 and colorBackground2 are filled only at the ReplyBar and HiReplyBar
		/// indices, for DrawShadows. Their other entries keep the default Color value.
		/// </summary>
		static Color[] colorBackground1 = new Color[6];
		static Color[] colorBackground2 = new Color[6];

		// Dialog blocks
		static Bitmap[] dialogsL, dialogsR;
		/// <summary>
		/// Size of the bubble corner pieces. It depends on background brightness and DPI. The
		/// constructor also uses twice this value as the minimum height of a non-draft bubble.
		/// </summary>
		static int dialogCorner;
		/// <summary>
		/// Both PrepareDialogsOnColor calls write this array. Piece sizes depend only on the corner
		/// and Program.maxScreen, so both calls produce the same values.
		/// </summary>
		static Size[] dialogSizes;
		// for drafts
		static Bitmap[] drafts;
		/// <summary>
		/// Fixed by DPI alone, unlike dialogCorner, which also varies with background brightness.
		/// </summary>
		static int draftCorner = Program.isHiDpi ? 6 : 3;
		static Size[] draftSizes;
		/// <summary>
		/// Strips Program.maxScreen wide, tiled from resources by PrepareEnvBars. Their heights are
		/// added to the text offset and block height of UNSENT messages.
		/// </summary>
		static Bitmap envBarTop, envBarBot;
        #region PrepareFonts and bitmaps
        /// <summary>
        /// Runs once before the class is first used, so envBarTop and envBarBot exist before any
        /// constructor lays out an UNSENT message. Only InitPaintsAndBmps is subscribed to colour
        /// changes, so fonts and envelope bars are not rebuilt when colours change.
        /// </summary>
        static ConversationItem()
		{
            InitFonts();
			InitPaintsAndBmps();
			PrepareEnvBars();
			SahColorScheme.colorChangeEvent += new ColorChangeHandler(InitPaintsAndBmps);
		}		

		/// <summary>
		/// Builds the colour-dependent statics: brushes, left and right bubble pieces, draft
		/// pieces, call icons and the dotted line. dialogCorner is set before the bubble pieces are
		/// cut, because they use it.
		/// </summary>
		private static void InitPaintsAndBmps()
		{
			// brushes
			brushInTimeText = new SolidBrush(SahColorScheme.itemInTimeText);
			brushOutTimeText= new SolidBrush(SahColorScheme.itemOutTimeText);
			brushInText  = new SolidBrush(SahColorScheme.itemInText);
			brushOutText  = new SolidBrush(SahColorScheme.itemOutText);
			brushInLink  = new SolidBrush(SahColorScheme.itemInLink);
			brushOutLink  = new SolidBrush(SahColorScheme.itemOutLink);
			brushDraftText = new SolidBrush(SahColorScheme.itemDraftText);
			brushCallText = new SolidBrush(SahColorScheme.itemCallText);
			brushInterDayBkg = new SolidBrush(SahColorScheme.itemInterDayBkg);
			brushInterDayText = new SolidBrush(SahColorScheme.itemInterDayText);			
			string path;
			// The resource folder and corner size follow the brightness of the conversation
			// background. Without HiDpi a bright background gives corner 10 and a dark one gives
			// 9. HiDpi gives 19 for both.
			if (ColorSpace.IsColorBright(SahColorScheme.conversBackground))
			{
				path = ".Dialogs.white_bkg";
				dialogCorner = Program.isHiDpi ? 19 : 10;
			}
			else
			{
				path = ".Dialogs.dark_bkg";
				dialogCorner = Program.isHiDpi ? 19 : 9;
			}

			// outcome background
			colorBackground[(int) ColorsIdx.Sent] = SahColorScheme.itemOutBkg;
			// Sent bubbles use the "R" resources and incoming ones the "L" resources. The
			// conversation background is passed in so the area outside each bubble shape takes
			// that colour.
			PrepareDialogsOnColor(colorBackground[(int) ColorsIdx.Sent], SahColorScheme.conversBackground, dialogCorner, 
				path, "R", out dialogsR, out dialogSizes);
			
			// income message background
			colorBackground[(int) ColorsIdx.Income] = SahColorScheme.itemInBkg;			
			// The HiIncome and HiSent entries below copy the normal colours, so a selected bubble
			// gets the same fill, and DrawSelector's triangle marks the selection.
			PrepareDialogsOnColor(colorBackground[(int) ColorsIdx.Income], SahColorScheme.conversBackground, dialogCorner, 
				path, "L", out dialogsL, out dialogSizes);                                

			// highlighted income background
			colorBackground[(int) ColorsIdx.HiIncome] = colorBackground[(int) ColorsIdx.Income];
			// highlighted outcome background
			colorBackground[(int) ColorsIdx.HiSent] = colorBackground[(int) ColorsIdx.Sent];

			// brushes for reply bar
			brushReplyBarTextHigh = new SolidBrush(SahColorScheme.replyBarTextHigh);
            brushReplyBarText = new SolidBrush(SahColorScheme.replyBarText);
			
			// reply bar
			colorBackground[(int) ColorsIdx.ReplyBar] = SahColorScheme.replyBarBkg;
			// The first shade is the bar colour brightened by 25 and the second is the base colour
			// itself. DrawShadows fills its two polygons with these.
			colorBackground1[(int) ColorsIdx.ReplyBar] = ColorSpace.ChangeBrightness(colorBackground[(int) ColorsIdx.ReplyBar], 25);
			colorBackground2[(int) ColorsIdx.ReplyBar] = colorBackground[(int) ColorsIdx.ReplyBar];
                        
			// highlighted reply bar
			colorBackground[(int) ColorsIdx.HiReplyBar] = SahColorScheme.replyBarBkgHigh;
			colorBackground1[(int) ColorsIdx.HiReplyBar] = ColorSpace.ChangeBrightness(colorBackground[(int) ColorsIdx.HiReplyBar], 25);
			colorBackground2[(int) ColorsIdx.HiReplyBar] = colorBackground[(int) ColorsIdx.HiReplyBar];
			// prepare drafts                   
			PrepareDraftsOnColor(SahColorScheme.conversBackground, draftCorner, out drafts, out draftSizes);


            // call icons
            call_in = BmpOperation.AppliedColorBitmap(SahColorScheme.itemCallText, SahColorScheme.conversBackground,
				Program.imageHiLowAssembly, ".call_in.png");
            call_out = BmpOperation.AppliedColorBitmap(SahColorScheme.itemCallText, SahColorScheme.conversBackground,
                Program.imageHiLowAssembly, ".call_out.png");
			// interday gray line
			dotLine = PreperaDotHLine(SahColorScheme.itemInterDayText, SahColorScheme.conversBackground);
		}		

        /// <summary>
        /// Public, so it can be called again after the text size option changes. dif is 1 only at
        /// 96 dpi with a body size of 8 or less, and 2 otherwise. For example, body size 8 at 96
        /// dpi gives 7 pt call and header fonts, and body size 9 also gives 7 pt.
        /// </summary>
        public static void InitFonts()
        {
            int dif;
            if (Program.Dpi.Y == 96 && GlobalOptions.conversBodyTxtSize <= 8)
            {
                dif = 1;
            }
            else
                dif = 2;
            fontBody = new Font(FontFamily.GenericSansSerif, GlobalOptions.conversBodyTxtSize, FontStyle.Regular);
            fontBodyBold = new Font(FontFamily.GenericSansSerif, GlobalOptions.conversBodyTxtSize, FontStyle.Bold);
            // The italic body font is one point smaller and is used only for the replaced vCard
            // and placeholder text.
            fontBodyItalic = new Font(FontFamily.GenericSansSerif, GlobalOptions.conversBodyTxtSize - 1, FontStyle.Italic);
            fontCall = new Font(FontFamily.GenericSansSerif, GlobalOptions.conversBodyTxtSize - dif, FontStyle.Regular);
            fontCallUndrl = new Font(FontFamily.GenericSansSerif, GlobalOptions.conversBodyTxtSize - dif, FontStyle.Underline);
            fontHeader = new Font(FontFamily.GenericSansSerif, GlobalOptions.conversBodyTxtSize - dif, FontStyle.Regular);
            fontHeaderBold = new Font(FontFamily.GenericSansSerif, GlobalOptions.conversBodyTxtSize - dif, FontStyle.Bold);

            fontReply = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold);
            fontReplyUndr = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold | FontStyle.Underline);
        }
        #endregion
        /// <summary>
        /// Lays the item out once. gfx is used only for measuring, and myContact is left out of the
        /// recipients header. SMS items get mlt, optionally mmlt, and txtRect and blockRect. The
        /// other kinds get only strHeader and lineSize.
        /// </summary>
        public ConversationItem(Graphics gfx, MessageOrCall moc, ConversationItemParams cip, MyContact myContact)
        {
            this.moc = moc;
            this.cip = cip;
            bool bold;
            bool body_formated = false;

            switch (moc.MOCType)
            {
                case MessageOrCall.MOCEnum.SMS:
                    SmsMessage msg = (SmsMessage)moc.SysObject;
                    string body = msg.Body;
                    // bold marks unread incoming SMS. It selects the bold body and header fonts
                    // below.
                    bold = (!moc.Read) && (!moc.IsOutgoing) && moc.IsSMS;

                    // format vCard and notification message body
                    if (CheckVCard(body))
                    {
                        // A body that starts with BEGIN:VCARD is shown as the fixed word in the
                        // italic font instead of its raw text.
                        body = "vCard";
                        body_formated = true;
                    }
                    else if (body == "" && !moc.IsOutgoing)
                    {
                        // An empty body gets this placeholder only when incoming. An empty
                        // outgoing body stays empty.
                        body = "Check Outlook for Contact information";
                        body_formated = true;
                    }

                    // multicontact message draw
                    if (moc.IsOutgoing && moc.McList != null)	// outgoing header of multicontact message
                    {
                        // Builds the recipients line. myContact is skipped, the first kept name
                        // gets the "to" label with "...; " after it, and later names are joined
                        // with "; ". For contacts A, me and B this gives "to: ...; A; B". If only
                        // myContact is listed, hdr stays empty but mmlt is still created.
                        string hdr = "";
                        foreach (MyContact c in moc.McList)
                        {
                            if (c.Equals(myContact))
                                continue;
                            if (hdr != "")
                                hdr += "; ";
                            else
                                hdr = Program.lang.to + ": ...; ";
                            hdr += c.Name;
                        }
                        // The header wraps to the outgoing text width with no line limit, in the
                        // same bold or regular header font as the date.
                        mmlt = new MultiLineBase(gfx, hdr, cip.width - cip.OUT_ALLTEXT_MARGINS, 0, 0,
                                bold ? fontHeaderBold : fontHeader, int.MaxValue, false, false, false, StringAlignment.Near );
                    }

                    // prepare header text for message
                    ConvItemHeaderTxt.PrepareDate(moc, ref strHeader);

                    // Width depends on direction margins. Links are parsed only if moc already
                    // reports some. Emoticons are parsed only if moc reports some and graphical
                    // emoticons are on. The date header and the rolled-up request are passed into
                    // the body block.
                    mlt = new MultiLineText(gfx, body, moc.IsOutgoing ? 
                                            cip.width - cip.OUT_ALLTEXT_MARGINS : cip.width - cip.IN_ALLTEXT_MARGINS, 
                                                cip.textIntend, body_formated ? fontBodyItalic : ( bold ? fontBodyBold : fontBody), 
                                (moc.LinksCount != 0), ((moc.EmosCount != 0) && GlobalOptions.showGraphEmos), strHeader,
                                (bold ? fontHeaderBold : fontHeader), moc.RolledUpRqst);
                    // The text area is as wide as the wider of body and header and as tall as both
                    // together. For example, a body of 120×40 and a header of 150×15 give w 150
                    // and h 55.
                    int w = mmlt != null ? Math.Max(mlt.GetFitWidth(), mmlt.GetFitWidth()) : mlt.GetFitWidth();
                    int h = mmlt != null ? mlt.Height + mmlt.Height : mlt.Height;
                    // Only these five folder types set the rectangles. Any other value leaves them
                    // empty, so Height is just the two separators.
                    switch (moc.AppMessFolderType)
                    {
                        case AppMessType.RECEIVED:
                        case AppMessType.SENT:
                        case AppMessType.DRAFTS:
                        case AppMessType.NEW_RECEIVED:
                            if (moc.IsOutgoing)
                            {
                                // Outgoing text is right-aligned. For example, width 240, w 150
                                // and right margins 8 and 4 give x = 240 − 150 − 8 − 4 = 78. The
                                // block then adds its left and right margins around the text.
                                txtRect = new Rectangle(
                                    cip.width - w - cip.OUT_RIGHTMARGIN_TXT2BLOCK -
                                    cip.OUT_RIGHTMARGIN_BLOCK2WIN,
                                    cip.SEPARATOR_BLOCK_TOP + cip.SEPARATOR_TXT2TOPBLOCK, w, h);
                                blockRect = new Rectangle(
                                    txtRect.X - cip.OUT_LEFTMARGIN_TXT2BLOCK,
                                    cip.SEPARATOR_BLOCK_TOP,
                                    txtRect.Width + cip.OUT_LEFTMARGIN_TXT2BLOCK + cip.OUT_RIGHTMARGIN_TXT2BLOCK,
                                    txtRect.Height + cip.SEPARATOR_TXT2TOPBLOCK + cip.SEPARATOR_TXT2BOTBLOCK );
                            }
                            else
                            {
                                // Incoming text starts at the left margin, and its block starts at
                                // x 0.
                                txtRect = new Rectangle(
                                    cip.IN_LEFTMARGIN_TXT2BLOCK,
                                    cip.SEPARATOR_BLOCK_TOP + cip.SEPARATOR_TXT2TOPBLOCK, w, h);
                                blockRect = new Rectangle( 0,
                                        cip.SEPARATOR_BLOCK_TOP,
                                        txtRect.Width + cip.IN_RIGHTMARGIN_TXT2BLOCK + cip.IN_LEFTMARGIN_TXT2BLOCK,
                                        txtRect.Height + cip.SEPARATOR_TXT2TOPBLOCK + cip.SEPARATOR_TXT2BOTBLOCK );
                            }
                            // Non-draft bubbles are at least two corners tall so the top and
                            // bottom corner pieces both fit. Drafts skip this and are narrowed by
                            // 3 × multi instead.
                            if (moc.AppMessFolderType != AppMessType.DRAFTS)
                            {
                                if (blockRect.Height < dialogCorner + dialogCorner)
                                    blockRect.Height = dialogCorner + dialogCorner;
                            }
                            else // drafts
                                blockRect.Width -= cip.multi * 3;
                            
                            break;
                        // Unsent messages take the outgoing placement whatever their direction.
                        // Text moves down by the top envelope bar, and the block grows by both
                        // bars.
                        case AppMessType.UNSENT:
                            txtRect = new Rectangle(
                                cip.width - w - cip.OUT_RIGHTMARGIN_TXT2BLOCK -
                                cip.OUT_RIGHTMARGIN_BLOCK2WIN,
                                cip.SEPARATOR_BLOCK_TOP + envBarTop.Height + cip.SEPARATOR_TXT2TOPBLOCK, w, h);
                            blockRect = new Rectangle(
                                txtRect.X - cip.OUT_LEFTMARGIN_TXT2BLOCK,
                                cip.SEPARATOR_BLOCK_TOP,
                                txtRect.Width + cip.OUT_LEFTMARGIN_TXT2BLOCK + cip.OUT_RIGHTMARGIN_TXT2BLOCK,
                                txtRect.Height + cip.SEPARATOR_TXT2TOPBLOCK + cip.SEPARATOR_TXT2BOTBLOCK + envBarTop.Height + envBarBot.Height);
                            blockRect.Width -= cip.multi * 3;
                            break;
                    }
					
                    // The parsed counts go back into moc, where the next layout of the same
                    // message checks them before parsing links and emoticons. The emoticon count
                    // is written only when graphical emoticons are on.
                    moc.LinksCount = mlt.LinksCount;
					if (GlobalOptions.showGraphEmos)
						moc.EmosCount = mlt.EmosCount;

                    break;
                // A call line reads "duration, date" and has no text block, so Click and the link
                // helpers find no body.
                case MessageOrCall.MOCEnum.CALL:
                    // prepare call description for call
                    string dur = "";
                    strHeader = "";
                    ConvItemHeaderTxt.PrepareDate(moc, ref strHeader);
                    ConvItemHeaderTxt.PrepareDuration(moc, ref dur);
                    strHeader = dur + ", " + strHeader;
                    // Measured with fontCall, the same font Draw uses when the item is not
                    // selected.
                    lineSize = gfx.MeasureString(strHeader, fontCall);
                    break;
                case MessageOrCall.MOCEnum.REPLY_BAR:
                    // The reply bar label comes from the language table.
                    strHeader = Program.lang.reply;
                    lineSize = gfx.MeasureString(strHeader, fontReply);
                    break;
                case MessageOrCall.MOCEnum.INTERDAY:
                    {
                        // text
                        ConvItemHeaderTxt.SeparatorDate(moc, ref strHeader);
                        lineSize = gfx.MeasureString(strHeader, fontHeader);
                        break;
                    }
            }

        }
        #region Checkers : CheckVCard




        // check
        private bool CheckVCard(string body)
        {
            // Shorter bodies return false before Substring runs. The prefix comparison ignores
            // case, so "begin:vcard" also matches.
            if (body.Length < "BEGIN:VCARD".Length)
                return false;
            return String.Compare("BEGIN:VCARD", body.Substring(0, "BEGIN:VCARD".Length), true) == 0;
        }
        #endregion

        /// <summary>
        /// Fills two quadrilaterals that reach the right edge, each with its bottom-left corner 5
        /// px left of its top-left. ofs is 10% of the width. With width 240, ofs is 24, so the
        /// first shape starts at x 192 and the second at 216. Both use the reply-bar shade arrays.
        /// </summary>
        private void DrawShadows(Graphics g, int colorIdx)
        {
			int ofs = (int) (cip.width * 0.1);
			Point []firstPts = new Point[4];
			firstPts[0] = new Point(cip.width - ofs - ofs,	locationY);
			firstPts[1] = new Point(cip.width - 1,	locationY);
			firstPts[2] = new Point(cip.width - 1,	locationY + Height - 1);
			firstPts[3] = new Point(firstPts[0].X - 5, locationY + Height - 1);
			Point []secondPts = new Point[4];
			secondPts[0] = new Point(cip.width - ofs, locationY);
			secondPts[1] = firstPts[1];
			secondPts[2] = firstPts[2];
			secondPts[3] = new Point(secondPts[0].X - 5, locationY + Height - 1);
			
			g.FillPolygon( new SolidBrush(colorBackground1[colorIdx]), firstPts);
			g.FillPolygon( new SolidBrush(colorBackground2[colorIdx]), secondPts);
        }

        /// <summary>
        /// tmp is a struct copy, so the insets below don't change the caller's rectangle. The
        /// gradient is inset inside the frame by 2/1/4/4 px on HiDpi or 1/1/2/3 px otherwise (x, y,
        /// width, height).
        /// </summary>
        private void DrawDraftBkg(Graphics g, Rectangle tmp)
        {
            // draw usual back
            g.FastDrawRoundedRect(drafts, draftSizes, tmp, null, GraphicsExtension.RoundSide.both);
            if (Program.isHiDpi)
            {
                tmp.X += 2;
                tmp.Width -= 4;
                tmp.Y += 1;
                tmp.Height -= 4;
            }
            else
            {
				tmp.X += 1;
				tmp.Width -= 2;
				tmp.Y += 1;
				tmp.Height -= 3;
            }
            
            g.GradientFill(tmp, SahColorScheme.itemDraftBkgTop, SahColorScheme.itemDraftBkgBot, Win32.Win32GDI.FillDirection.TopToBottom);
			// draw separators
			int preHeight = txtRect.Y + locationY;
            if (mmlt != null)
                preHeight += mmlt.Height;

			// One rule of thickness multi goes between consecutive body lines. For example, 3
			// lines give 2 rules, at preHeight + LineHeight and preHeight + 2 × LineHeight.
			for (int i = 1; i < mlt.LineCount; ++i)
                g.FillRectangle(new SolidBrush(Color.FromArgb(158, 169, 169)), new Rectangle(tmp.X, (preHeight + i * mlt.LineHeight), tmp.Width, cip.multi));
            // A vertical rule the full inner height, placed 15 × multi from the inner right edge.
            g.FillRectangle(new SolidBrush(Color.FromArgb(246, 175, 124)), new Rectangle(tmp.Right - (15 * cip.multi), tmp.Y, cip.multi, tmp.Height));
        }

        /// <summary>
        /// Uses the same draft frame and insets as DrawDraftBkg. The pre-tiled envelope strips are
        /// cropped to the inner width for the top and bottom bars, with a gradient between them.
        /// </summary>
        private void DrawUnsentBkg(Graphics g, Rectangle tmp)
        {
            g.FastDrawRoundedRect(drafts, draftSizes, tmp, null, GraphicsExtension.RoundSide.both);
            if (Program.isHiDpi)
            {
                tmp.X += 2;
                tmp.Width -= 4;
                tmp.Y += 1;
                tmp.Height -= 4;
            }
            else
            {
				tmp.X += 1;
				tmp.Width -= 2;
				tmp.Y += 1;
				tmp.Height -= 3;
            }

            g.DrawImage(envBarTop, new Rectangle(
                tmp.X, tmp.Y, tmp.Width, envBarTop.Height),
                new Rectangle(0, 0, tmp.Width, envBarTop.Height), GraphicsUnit.Pixel);
            g.GradientFill(new Rectangle(tmp.X, tmp.Y + envBarTop.Height, tmp.Width, tmp.Height - envBarTop.Height - envBarBot.Height), Color.White, Color.FromArgb(225, 225, 225), Win32.Win32GDI.FillDirection.TopToBottom);
            g.DrawImage(envBarBot, new Rectangle(
                tmp.X, tmp.Bottom-envBarBot.Height, tmp.Width, envBarBot.Height),
                new Rectangle(0, 0, tmp.Width, envBarBot.Height), GraphicsUnit.Pixel);
        }

        #region DrawMultiHeader : if message is header to set of contacts
        /// <summary>
        /// Draws the recipients line with the outgoing time brush for both brushes. rect is passed
        /// by ref so that advancing Y by the header height moves the caller's text origin for the
        /// body below.
        /// </summary>
        private void DrawMultiHeader(Graphics g, ref Rectangle rect)
        {
            mmlt.Draw(g, brushOutTimeText, brushOutTimeText,
                new Point(rect.Left, rect.Top), -1);
			rect.Y += mmlt.Height;
                        
        }
        #endregion

		#region selector
		/// <summary>
		/// Draws a triangle with half-height 10 × multi, centred on the item. Outgoing bubbles get
		/// it left of the block pointing right, incoming ones right of the block pointing left. For
		/// example, with multi 1, locationY 100 and Height 60, the tip is at y 130 and the base
		/// spans 120 to 140.
		/// </summary>
		public void DrawSelector(Graphics g, bool isOutgoing)
		{
			Point []p = new Point[3];
			int ofs = 10 * cip.multi;
			int loc = locationY + Height / 2;
			if (isOutgoing)
			{
				p[0].X = blockRect.Left - ofs;
				p[0].Y = loc - ofs;

				p[1].X = blockRect.Left;
				p[1].Y = loc;

				p[2].X = blockRect.Left - ofs;
				p[2].Y = loc + ofs;
			}
			else
			{
				p[0].X = blockRect.Right + ofs;  
				p[0].Y = loc - ofs;

				p[1].X = blockRect.Right;  
				p[1].Y = loc  ;

				p[2].X = blockRect.Right + ofs;  
				p[2].Y = loc + ofs;
			}
            g.FillPolygon(new SolidBrush(SahColorScheme.itemSelector), p);

        }
		#endregion
        /// <summary>
        /// Draw the whole item
        /// </summary>
        /// <param name="g">Graphics to draw on</param>
        /// <param name="isSelected">Is item selected?</param>
        public void Draw(Graphics g, bool isSelected, int linkSelected)
        {
            // Copies of the stored rectangles are shifted by locationY into list coordinates.
            // linkSelected is passed on to the body block for link highlighting.
            bool isOutgoing = moc.IsOutgoing;
            int colorIdx = StatusToColorIdx(isSelected);
            Rectangle localBlock;
            localBlock = blockRect;
            localBlock.Y += locationY;
            switch (moc.MOCType)
            {
                case MessageOrCall.MOCEnum.SMS:
                    {
					Rectangle localTxt;
					localTxt = txtRect;
					localTxt.Y += locationY;
                            // RECEIVED and NEW_RECEIVED use left bubbles, SENT uses right bubbles
                            // with the optional header, and UNSENT and DRAFTS draw their own
                            // backgrounds with the draft text brush.
                            switch (moc.AppMessFolderType)
                            {
                                case AppMessType.RECEIVED:
                                case AppMessType.NEW_RECEIVED:
                                    g.FastDrawRoundedRect(dialogsL, dialogSizes, localBlock, new SolidBrush(colorBackground[colorIdx]), GraphicsExtension.RoundSide.both);
                                    mlt.Draw(g, isOutgoing ? brushOutText : brushInText,
                                        brushInLink, new Point(localTxt.Left, localTxt.Top), brushInTimeText, linkSelected, true);
                                    break;
                                case AppMessType.SENT:
                                    g.FastDrawRoundedRect(dialogsR, dialogSizes, localBlock, new SolidBrush(colorBackground[colorIdx]), GraphicsExtension.RoundSide.both);
                                    if (mmlt != null)
                                        DrawMultiHeader(g, ref localTxt);
                                    mlt.Draw(g, isOutgoing ? brushOutText : brushInText,
                                        brushOutLink, new Point(localTxt.Left, localTxt.Top), brushOutTimeText, linkSelected, true);
                                    break;
                                case AppMessType.UNSENT:
                                    DrawUnsentBkg(g, localBlock);
                                    if (mmlt != null)
                                        DrawMultiHeader(g, ref localTxt);
                                    mlt.Draw(g, brushDraftText, brushOutLink,
                                        new Point(localTxt.Left, localTxt.Top), brushOutTimeText, linkSelected, true);
                                    break;
                                case AppMessType.DRAFTS:
                                    DrawDraftBkg(g, localBlock);
                                    if (mmlt != null)
                                        DrawMultiHeader(g, ref localTxt);
                                    mlt.Draw(g, brushDraftText, brushOutLink,
                                        new Point(localTxt.Left, localTxt.Top), brushOutTimeText, linkSelected, true);
                                    break;
                            }

                            // Only SMS items get the triangle. Calls and reply bars show selection
                            // through the underlined font instead.
                            if (isSelected)
                                DrawSelector(g, isOutgoing);
                        
                            break;
                    }
                case MessageOrCall.MOCEnum.CALL:
                    Bitmap callBmp = moc.IsOutgoing ? call_out : call_in;
                    // Icon, gap and text are centred as one unit. For example, width 240, text
                    // 100, gap 4 and icon 16 give x = (240 − 120) / 2 = 60, and the text starts at
                    // 80.
                    int x = (cip.width - ((int) lineSize.Width + cip.ICON2TXT + callBmp.Width)) / 2;
                    int y = cip.SEPARATOR_BLOCK_TOP + locationY;
                    g.DrawImage(callBmp, x, y);
                    g.DrawString(strHeader, isSelected ? fontCallUndrl : fontCall, brushCallText, x + cip.ICON2TXT + callBmp.Width, y);
                    break;
				case MessageOrCall.MOCEnum.REPLY_BAR:

					// The label is centred horizontally. Selection changes both its font, to
					// underlined, and its brush.
					g.DrawString(strHeader, isSelected ? fontReplyUndr : fontReply, isSelected ? brushReplyBarTextHigh : brushReplyBarText, (cip.width - (int) lineSize.Width) / 2, cip.SEPARATOR_BLOCK_TOP + locationY);
					break;
                case MessageOrCall.MOCEnum.INTERDAY:
                    {
                        // The band starts three top separators below the item top. Height reserves
                        // 4 × (top + bottom) separators, so the band fits. For example, top 2,
                        // bottom 2 and text 14 give Height 30 and a band from 6 to 24.
                        Rectangle r = new Rectangle(0,
                            locationY + cip.SEPARATOR_BLOCK_TOP * 3,
                            cip.width,
                            (int)lineSize.Height + cip.SEPARATOR_BLOCK_TOP + cip.SEPARATOR_BLOCK_BOT);
                        // line
                        int lineY = r.Top + r.Height / 2;
                        int txtX = (r.Width - (int)lineSize.Width) / 2;
                        // Dotted lines run from the incoming left margin to 10 × multi before the
                        // text, and from 10 × multi after it to the outgoing right margin.
                        DrawHLine(g, cip.IN_LEFTMARGIN_TXT2BLOCK, lineY, txtX - cip.multi * 10, lineY);
                        DrawHLine(g, txtX + (int)lineSize.Width + cip.multi * 10, lineY, cip.width - cip.OUT_RIGHTMARGIN_TXT2BLOCK - cip.OUT_RIGHTMARGIN_BLOCK2WIN, lineY);
                        // text
                        g.DrawString(strHeader, fontHeader, brushInterDayText, txtX, r.Top + cip.SEPARATOR_BLOCK_TOP);
                        break;
                    }
            }
        }
        #region StatusToColorIdx : State of item -> color index from list of colors
        /// <summary>
        /// Calls and day separators also get Sent or Income here, but Draw uses the index only for
        /// SMS bubbles.
        /// </summary>
        private int StatusToColorIdx(bool isSelected)
        {
            if (isSelected)
            {
                if (moc.MOCType == MessageOrCall.MOCEnum.REPLY_BAR)
                    return (int)ColorsIdx.HiReplyBar;
                if (moc.IsOutgoing)
                    return (int)ColorsIdx.HiSent;
                else
                    return (int)ColorsIdx.HiIncome;
            }
            else
            {
                if (moc.MOCType == MessageOrCall.MOCEnum.REPLY_BAR)
                    return (int)ColorsIdx.ReplyBar;
                if (moc.IsOutgoing)
                    return (int)ColorsIdx.Sent;
                else
                    return (int)ColorsIdx.Income;
            }
        }
        #endregion

        /// <summary>
        /// Scrolling shifts only locationY. A positive offset moves the item up, and MoveDown moves
        /// it down.
        /// </summary>
        public void MoveUp(int offset)
        {
            locationY -= offset;
        }
        public void MoveDown(int offset)
        {
            locationY += offset;
        }
        #region Click : Simular to MouseButtonUp
        /// <summary>
        /// Hit testing uses the body origin: text x, and BodyTop plus locationY. Items without a
        /// body return -1 with link null, otherwise the body block's result.
        /// </summary>
        public int Click(Graphics graphics, Point p, out LinkDescripton link)
        {
            link = null;
            if (mlt != null)
            {
                return mlt.Click(graphics, p, new Point(txtRect.X, BodyTop + locationY), out link);
            }
            return -1;
        }
        #endregion
        /// <summary>
        /// Uses the same list-coordinate origin as Click so the rectangles line up with what was
        /// drawn.
        /// </summary>
        public void DrawLinkRectangles(Graphics graphics, int link)
        {
            if (mlt != null)
                mlt.DrawLinkRectangles(graphics, link, new Point(txtRect.X, BodyTop + locationY));
        }
        #region props
        /// <summary>
        /// Item-local top of the message text, below the multi-contact header as it is drawn.
        /// </summary>
        int BodyTop
        {
            // Click, DrawLinkRectangles and GetLinksRectangles all take their vertical origin from
            // this.
            get { return txtRect.Y + (mmlt != null ? mmlt.Height : 0); }
        }
        /// <summary>
        /// Zero for items without a body, such as calls and separators.
        /// </summary>
        public int LinksCount
        {
            get
            {
                if (mlt == null)
                    return 0;
                return mlt.LinksCount;
            }
        }
		/// <summary>
		/// Zero for items without a body.
		/// </summary>
		public int EmosCount
		{
			get
			{
				if (mlt == null)
					return 0;
				return mlt.EmosCount;
			}
		}
        /// <summary>
        /// Returns null when there is no body or the index is not below LinksCount.
        /// </summary>
        public LinkDescripton GetLinkInfo(int link)
        {
            if (mlt != null && link < LinksCount)
                return mlt.links[link];
            return null;
        }
        /// <summary>
        /// Each kind adds its own separators to the measured size. Day separators get four times
        /// the separators to hold the offset band that Draw paints.
        /// </summary>
        public int Height
        {
            get
            {
                switch (moc.MOCType)
                {
                    case MessageOrCall.MOCEnum.INTERDAY:
                        return (int)lineSize.Height + (cip.SEPARATOR_BLOCK_TOP + cip.SEPARATOR_BLOCK_BOT) * 4;
                    case MessageOrCall.MOCEnum.CALL:
                        return (int)lineSize.Height + cip.SEPARATOR_BLOCK_TOP + cip.SEPARATOR_BLOCK_BOT;
                    case MessageOrCall.MOCEnum.SMS:
                        return blockRect.Height + cip.SEPARATOR_BLOCK_TOP + cip.SEPARATOR_BLOCK_BOT;
					case MessageOrCall.MOCEnum.REPLY_BAR:
						return (int)lineSize.Height + cip.SEPARATOR_BLOCK_TOP + cip.SEPARATOR_BLOCK_BOT;
                    default:
                        return 0;
                }
            }
        }
        /// <summary>
        /// Bottom edge in list coordinates.
        /// </summary>
        public int Bottom
        {
            get { return Height + LocationY; }
        }
        /// <summary>
        /// Full-width bounds in list coordinates.
        /// </summary>
        public Rectangle Bounds
        {
            get { return new Rectangle(0, locationY, cip.width, Height); }
        }
        public int LocationY
        {
            get { return locationY; }
            set { locationY = value; }
        }
        #endregion
        /// <summary>
        /// Unlike DrawLinkRectangles, the rectangles here are item-local, with no locationY: each
        /// link rectangle is offset by text x and BodyTop. Returns null when there is no body or
        /// linkNo is past the last link.
        /// </summary>
        public List<Rectangle> GetLinksRectangles(Graphics graphics, int linkNo)
        {
            if (mlt == null || linkNo > mlt.LinksCount - 1)
                return null;
            List<Rectangle> result = new List<Rectangle>();
            foreach (Rectangle r in mlt.links[linkNo].rects)
                result.Add(new Rectangle(r.X + txtRect.X, r.Y + BodyTop, r.Width, r.Height));
            return result;
        }
        /// <summary>
        /// Non-body items count as one line.
        /// </summary>
        public int LineCount
        {
            get
            {
                if (mlt == null)
                    return 1;
                return mlt.LineCount;
            }
        }
        /// <summary>
        /// False for items without a body.
        /// </summary>
        public bool RolledUp
        {
            get
            {
                if (mlt == null)
                    return false;
                return mlt.RolledUp;
            }
        }

        /// <summary>
        /// Builds eight bubble pieces. It fills a mask-sized image with the bubble colour, applies
        /// the mask against the background, then blends the overlay and the normal image in turn,
        /// and cuts the result into pieces. All three resources are locked with rAll, taken from
        /// the mask's size, so they need matching dimensions.
        /// </summary>
        public static unsafe void PrepareDialogsOnColor(Color color, Color background, int corner, string path, string sfx, out Bitmap[] dialogs, out Size[] sizes)
        {
            IImage img;
            ImageInfo info;
            BmpOperation.GetImage(path + ".DialogMask" + sfx + ".png", Program.imageHiLowAssembly, out img, out info);
            Rectangle allRect = new Rectangle(0, 0, (int) info.Width, (int) info.Height);
            Win32GDI.RECT rAll = new Win32GDI.RECT(allRect);
            Bitmap allBmp = new Bitmap(allRect.Width, allRect.Height);
            dialogs = new Bitmap[8];
            sizes = new Size[8];
            {
                using (Graphics allGfx = Graphics.FromImage(allBmp))
                {
                    // fill background for full image
                    allGfx.Clear(color);
                    // overlay mask over it
                    System.Drawing.Imaging.BitmapData localDataRes = allBmp.LockBits(allRect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                    // Full alpha is written to every pixel of the filled image before the mask is
                    // applied.
                    BmpOperationAction.SetAlpha(localDataRes.Scan0, allBmp.Width * allBmp.Height, 255);
                    BitmapData localData;
                    IBitmapImage bmp;
                    ImagingFactory.factory.CreateBitmapFromImage(img, info.Width, info.Height,
                        info.pixelFormat,
                        InterpolationHint.InterpolationHintDefault, out bmp);
                    bmp.LockBits(ref rAll, 1, PixelFormatID.PixelFormat32bppARGB, out localData);
                    BmpOperationAction.MaskOnBackground((byte*)localDataRes.Scan0.ToPointer(), (byte*)localData.Scan0.ToPointer(), allRect.Width * allRect.Height, background);
                    bmp.UnlockBits(ref localData);
                    // Each resource image is released after its pixels are blended, before the
                    // next one is loaded into the same variable.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(img)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(img);
                    //overlay gradient
                    BmpOperation.GetImage(path + ".DialogOverlay" + sfx + ".png", Program.imageHiLowAssembly, out img, out info);
                    ImagingFactory.factory.CreateBitmapFromImage(img, info.Width, info.Height,
                        info.pixelFormat,
                        InterpolationHint.InterpolationHintDefault, out bmp);
                    bmp.LockBits(ref rAll, 1, PixelFormatID.PixelFormat32bppARGB, out localData);
                    BmpOperationAction.BlendOverlay((byte*)localDataRes.Scan0.ToPointer(), (byte*)localData.Scan0.ToPointer(), allRect.Width * allRect.Height);
                    bmp.UnlockBits(ref localData);
                    if (System.Runtime.InteropServices.Marshal.IsComObject(img)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(img);
                    //overlay image
                    BmpOperation.GetImage(path + ".DialogNormal" + sfx + ".png", Program.imageHiLowAssembly, out img, out info);
                    ImagingFactory.factory.CreateBitmapFromImage(img, info.Width, info.Height,
                        info.pixelFormat,
                        InterpolationHint.InterpolationHintDefault, out bmp);
                    bmp.LockBits(ref rAll, 1, PixelFormatID.PixelFormat32bppARGB, out localData);
                    BmpOperationAction.BlendNormal((byte*)localDataRes.Scan0.ToPointer(), (byte*)localData.Scan0.ToPointer(), allRect.Width * allRect.Height);
                    bmp.UnlockBits(ref localData);
                    if (System.Runtime.InteropServices.Marshal.IsComObject(img)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(img);

                    // The blended pixels are wrapped as an IBitmapImage so single pieces can be
                    // cloned out by source rectangle.
                    BmpOperation.ConvertToIBitmapImage(localDataRes, out bmp);
                    IBasicBitmapOps localBmp = (IBasicBitmapOps)bmp;
                    Rectangle[] r = GraphicsExtension.GetSrcCrnRectangles3(corner);
                    Rectangle rectUse;
                    for (int i = 0; i < dialogs.Length; ++i)
                    {
                        // Middle pieces are made Program.maxScreen long in their stretching
                        // direction, so any bubble up to screen size can crop them. Corner pieces
                        // keep their source size.
                        if (i == (int)GraphicsExtension.RoundEnum.middleVertical || i == (int)GraphicsExtension.RoundEnum.middleRightVertical)
                            rectUse = new Rectangle(0, 0, r[i].Width, Program.maxScreen);
                        else if (i == (int)GraphicsExtension.RoundEnum.middleHorisontal || i == (int)GraphicsExtension.RoundEnum.middleBottomHorisontal)
                            rectUse = new Rectangle(0, 0, Program.maxScreen, r[i].Height);
                        else
                            rectUse = new Rectangle(0, 0, r[i].Width, r[i].Height);
                        dialogs[i] = new Bitmap(rectUse.Width, rectUse.Height);
                        sizes[i] = new Size(rectUse.Width, rectUse.Height);
                        using(Graphics localGfx = Graphics.FromImage(dialogs[i]))
                        {
                            Win32GDI.RECT rSrc = new Win32GDI.RECT(r[i]);
                            localBmp.Clone(ref rSrc, out bmp, true);
                            localGfx.TranspBitmapDraw((IImage)bmp, rectUse);
                        }
                    }
                    if (System.Runtime.InteropServices.Marshal.IsComObject(bmp)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(bmp);
                    // The blended bitmap is unlocked and disposed only after all pieces have been
                    // drawn from it.
                    allBmp.UnlockBits(localDataRes);
                    allBmp.Dispose();
                }

            }
        }

        /// <summary>
        /// Cuts the single draft resource into eight pieces the same way. Each piece is cleared to
        /// the background first, so transparent areas take the conversation colour.
        /// </summary>
        public static void PrepareDraftsOnColor(Color background, int corner, out Bitmap[] dialogs, out Size[] sizes)
        {
            IImage img;
            ImageInfo info;
            BmpOperation.GetImage(".Dialogs.Dialogs_draft.png", Program.imageHiLowAssembly, out img, out info);
            dialogs = new Bitmap[8];
            sizes = new Size[8];
            Rectangle[] r = GraphicsExtension.GetSrcCrnRectangles3(corner);
            Rectangle rectUse;

            IBitmapImage bmp;
            ImagingFactory.factory.CreateBitmapFromImage(img, info.Width, info.Height,
                info.pixelFormat,
                InterpolationHint.InterpolationHintDefault, out bmp);
            IBasicBitmapOps localBmp = (IBasicBitmapOps)bmp;
            for (int i = 0; i < dialogs.Length; ++i)
            {
                if (i == (int)GraphicsExtension.RoundEnum.middleVertical || i == (int)GraphicsExtension.RoundEnum.middleRightVertical)
                    rectUse = new Rectangle(0, 0, r[i].Width, Program.maxScreen);
                else if (i == (int)GraphicsExtension.RoundEnum.middleHorisontal || i == (int)GraphicsExtension.RoundEnum.middleBottomHorisontal)
                    rectUse = new Rectangle(0, 0, Program.maxScreen, r[i].Height);
                else
                    rectUse = new Rectangle(0, 0, r[i].Width, r[i].Height);
                dialogs[i] = new Bitmap(rectUse.Width, rectUse.Height);
                sizes[i] = new Size(rectUse.Width, rectUse.Height);
                using (Graphics localGfx = Graphics.FromImage(dialogs[i]))
                {
                    localGfx.Clear(background);
                    Win32GDI.RECT rSrc = new Win32GDI.RECT(r[i]);
                    localBmp.Clone(ref rSrc, out bmp, true);
                    localGfx.TranspBitmapDraw((IImage)bmp, rectUse);
                }
            }
            if (System.Runtime.InteropServices.Marshal.IsComObject(bmp)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(bmp);

        }
		/// <summary>
		/// Tiles each resource strip across Program.maxScreen. For example, a tile 8 px wide and a
		/// screen of 480 give 60 copies. A last partial tile is clipped by the bitmap edge.
		/// </summary>
		public static void PrepareEnvBars()
		{
			Bitmap b = new Bitmap(
				Program.imageHiLowAssembly.GetManifestResourceStream(
				Program.imageHiLowAssembly.GetName().Name + ".EnvBarTop.png"));
			envBarTop = new Bitmap(Program.maxScreen, b.Height);
			using (Graphics gfx = Graphics.FromImage(envBarTop))
			{
				for (int i = 0; i < Program.maxScreen; i += b.Width)
					gfx.DrawImage(b, i, 0);
			}
			b.Dispose();
			b = new Bitmap(
				Program.imageHiLowAssembly.GetManifestResourceStream(
				Program.imageHiLowAssembly.GetName().Name + ".EnvBarBot.png"));
			envBarBot = new Bitmap(Program.maxScreen, b.Height);
			using (Graphics gfx = Graphics.FromImage(envBarBot))
			{
				for (int i = 0; i < Program.maxScreen; i += b.Width)
					gfx.DrawImage(b, i, 0);
			}            
			b.Dispose();
		}
		/// <summary>
		/// Puts a dot on every third pixel over the background. For example, a width of 240 gives
		/// 80 dots at x 0, 3, … 237.
		/// </summary>
		private static Bitmap PreperaDotHLine(Color dots, Color bkg)
		{
			Bitmap result = new Bitmap(Program.maxScreen, 1);
			using (Graphics gfx = Graphics.FromImage(result))
			{
				gfx.Clear(bkg);
				for (int i = 0; i < result.Width; i += 3)
				{
					result.SetPixel(i, 0, dots);
				}
			}
			return result;
		}
		/// <summary>
		/// Crops from the start of the dotted line, so every segment begins with a dot. Only y1
		/// positions the segment, and its length is x2 − x1.
		/// </summary>
		private static void DrawHLine(Graphics gfx, int x1, int y1, int x2, int y2)
		{
			gfx.DrawImage(dotLine,
				new Rectangle(x1, y1, x2 - x1, 1),
				new Rectangle(0, 0, x2 - x1, 1), GraphicsUnit.Pixel);
		}        
    }
}
