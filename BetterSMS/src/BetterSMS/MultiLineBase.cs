/*
 * Lays out a message body as wrapped lines of text runs, colour changes, link markers, emoticon
 * images and spacing, then draws it and maps clicks back to links. Form runs the pipeline: inline
 * colour codes are stripped into commands, emoticons are cut out of the text, links are marked on
 * the remaining text, and the commands are sorted by position. BreakdownTextCtrls then merges the
 * text and commands into the flat linesC list, AlignText computes per-line starting offsets, and
 * FillLinksInfo records each link's text and hit rectangles. Draw and FillLinksInfo walk linesC in
 * the same order, so a link's running index means the same link in both.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using Microsoft.WindowsCE.Forms;
using System.Runtime.InteropServices;
using Windows = Microsoft.Win32;
using Gfx;
using System.Globalization;

namespace BetterSMS
{
    /// <summary>
    /// The emoticon images, their pixel size and the regexes are static, so every instance shares
    /// one set, built once when the type is first used.
    /// </summary>
    internal class MultiLineBase
    {
        private static Regex regexLinks;
        private static Regex regexDoubleBSlash;
        private static Regex regexCtrl;
        private static Regex regexCtrlBSlash;
        private static Regex regexPhoneHelper;
        private static Regex regexEmos;

        /// <summary>
        /// The layout parameters below are set by Form and read by the later layout steps, so Form
        /// must run before anything measures or draws.
        /// </summary>
        protected Font font;
        protected int blockWidth;
        protected int intendStart;
        protected int intendEnd;
        /// <summary>
        /// Pixel height of one line, from MeasureLineHeight; Height, link rectangles and drawing
        /// positions are multiples of it.
        /// </summary>
        private int lineHeight;
        /// <summary>
        /// Upper limit on laid-out lines; passing int.MaxValue effectively removes the limit and
        /// the end indent in MaxLineWidth.
        /// </summary>
        private int maxLines;
        /// <summary>
        /// Set when text was left out because maxLines was reached; EndLastLineWith3Dots then marks
        /// the cut with an ellipsis.
        /// </summary>
        private bool linesLimited;
        private bool hasCommands;
        /// <summary>
        /// Horizontal start of each line within the block, indexed by line number and filled by
        /// AlignText.
        /// </summary>
        private float[] linesStarts;

        /// <summary>
        /// Width of the final laid-out line, including emoticon and space elements, measured once
        /// at the end of Form.
        /// </summary>
        public float lastLineWidth;
        /// <summary>
        /// Null until FillLinksInfo finds the first link; LinksCount reports 0 in that case.
        /// </summary>
        public List<LinkDescripton> links;
        /// <summary>
        /// Flat sequence of text runs and commands in drawing order; each element carries its line
        /// number, and line numbers never decrease along the list, so LineCount reads the last
        /// element's.
        /// </summary>
        protected List<LineElement> linesC = new ();
        /// <summary>
        /// Counts emoticons removed from the body; it is only ever incremented, so calling Form
        /// twice on one instance accumulates.
        /// </summary>
        private int emosCount;
        /// <summary>
        /// Square pixel size of every emoticon image, chosen by screen DPI; layout treats each
        /// emoticon as this wide.
        /// </summary>
        private static Size emoSize;
        private static IImage[] iImage;
        /// <summary>
        /// One row per emoticon code 0 to 15 as numbered by the em groups of regexEmos; Draw reads
        /// column 0 as a 1-based index into iImage.
        /// </summary>
        private static Int16[,] emoToEmoImage =
            { { 1, 2, 3 },
              { 3, 2, 0 },
              { 4, 14, 0 },
              { 7, 7, 0 },
              { 6, 7, 5 },
              { 8, 9, 0 },
              { 10, 0, 0 },
              { 11, 9, 0 },
              { 12, 0, 0 },
              { 13, 15, 0 },
              { 14, 15, 0 },
              { 16, 10, 0 },
              { 17, 18, 0 },
              { 18, 17, 0 },
              { 5, 0, 0 },
              { 9, 0, 0 } };

        /// <summary>
        /// Picks the image set by horizontal DPI and loads images 01 to 18 as embedded resources.
        /// For example, at 96 DPI the names begin with ".emos.size15.em_" and images are 15 by 15;
        /// at 130 DPI they are 20 by 20.
        /// </summary>
        private static void LoadEmoticons()
        {
            string rootDir;

            if (Program.Dpi.X < 113)
            {
                rootDir = ".emos.size15.em_";
                emoSize = new System.Drawing.Size(15, 15);
            }
            else if (Program.Dpi.X < 161)
            {
                rootDir = ".emos.size20.em_";
                emoSize = new System.Drawing.Size(20, 20);
            }
            else
            {
                rootDir = ".emos.size30.em_";
                emoSize = new System.Drawing.Size(30, 30);
            }

            // Slot i-1 holds resource number i, which is why Draw subtracts one from the table
            // value.
            iImage = new IImage[18];

            for (int i = 1; i <= 18; i++)
            {
                ImageInfo ii;
                // i.ToString("D2") pads to two digits, so image 7 is read from a name ending
                // "em_07.png".
                BmpOperation.GetImage(rootDir + i.ToString("D2") + ".png", Program.imageCommonAssembly, out iImage[i - 1], out ii);
            }
        }

        /// <summary>
        /// Creates the shared regexes and loads the images once for the whole type.
        /// </summary>
        static MultiLineBase()
        {
            // Matches email, phone and url candidates; the alternatives are tried in this order at
            // each position, and RecognizeLinks decides the link type from whichever named group
            // captured text.
            regexLinks = new Regex(@"(?<email>[\w-\.]*[a-zA-Z0-9]@[\w\.-]+\.[a-zA-Z0-9]+)" +
                             @"|(?<phone>(\(\s?\+?\d((?:-|\s)?\d+)*\s?\)|\+?\d+)(\s?\(\s?\d((?:-|\s)?\d+)*\s?\)|\s?\d((?:-|\s)?\d+)*)*)" +
                             @"|(?<url>(((file|http|ftp|https)://)|([\w-]+\.))((([\w-]+\.)+[a-zA-Z]{2,6})|([0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}))(/[a-zA-Z0-9\&;%_\./-~-\+;,#]*)?)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // regexDoubleBSlash and regexCtrl are the strip passes used after ExtractCommands has
            // recorded positions with regexCtrlBSlash. A colour code is a backslash, "fc" and six
            // lowercase hex digits; lowercase is required because no IgnoreCase option is set.
            regexDoubleBSlash = new Regex(@"\\\\", RegexOptions.Compiled);
            regexCtrl = new Regex(@"(?<color>\\fc[0-9a-f]{6})", RegexOptions.Compiled);
            regexCtrlBSlash = new Regex(@"(?<dbslash>\\\\)|(?<color>\\fc[0-9a-f]{6})", RegexOptions.Compiled);
            // Removes everything except digits, so RecognizeLinks can count the digits of a phone
            // candidate.
            regexPhoneHelper = new Regex(@"[^0-9]+");
            // Group names em0 to em15 become the emoticon codes; ExtractEmos finds them by name,
            // so their order in the pattern does not change the numbers.
            regexEmos = new Regex(@"(?<em0>(:-\))|(:\)))" +
                                  @"|(?<em1>(;-\))|(;\))|(,-\)))" +
                                  @"|(?<em2>(:-D)|(:D))" +
                                  @"|(?<em3>:-7)" +
                                  @"|(?<em11>(:-X)|(:-x))" +
                                  @"|(?<em5>(:{)|(:-{))" +
                                  @"|(?<em6>(:-O)|(:-o)|(:o)|(:O))" +
                                  @"|(?<em7>(:'-\()|(:'\()|(:,\()|(:\(\.\.\.)|(:\(\.\.))" +
                                  @"|(?<em8>(X-\()|(X-\))|(X-\|)|(x-\()|(x-\))|(x-\|))" +
                                  @"|(?<em9>(:-P)|(:P))" +
                                  @"|(?<em10>(:\*\))|(:-\*)|(:\*))" +
                                  @"|(?<em4>(:-\()|(:\()|(;\())" +
                                  @"|(?<em12>\|-O)" +
                                  @"|(?<em13>\|-o)" +
                                  @"|(?<em14>:\[)" +
                                  @"|(?<em15>:-/)"
                                  , RegexOptions.Compiled);
            // Loaded here so that emoSize is set before any layout measures an emoticon.
            LoadEmoticons();
        }


        public MultiLineBase()
        {
        }

        /// <summary>
        /// Lays the text out immediately; the parameterless constructor leaves the object empty
        /// until Form is called.
        /// </summary>
        public MultiLineBase(Graphics graphics, string body, int width, int intendStart, int intendEnd, Font font, int maxLines, bool checkLinks, bool hasCommands, bool checkEmos, StringAlignment aligment)
        {
            Form(graphics, body, width, intendStart, intendEnd, font, maxLines, checkLinks, hasCommands, checkEmos, aligment);
        }

        public int Width
        {
            get { return blockWidth; }
        }
        public int LinksCount
        {
            get
            {
                if (links == null)
                    return 0;
                return links.Count;
            }
        }
        public int EmosCount
        {
            get
            {
                return emosCount;
            }
        }
        public int LineHeight
        { get { return lineHeight; } }
        /// <summary>
        /// Pixel height of the laid-out text, excluding anything a subclass adds below it.
        /// </summary>
        public int Height
        { get { return lineHeight * LineCount; } }
        /// <summary>
        /// Line numbers start at 0, so the count is the last element's line number plus one; an
        /// empty list means nothing has been laid out.
        /// </summary>
        public int LineCount
        {
            get
            {
                if (linesC.Count == 0)
                    return 0;
                else
                    return linesC[linesC.Count - 1].lineNo + 1;
            }
        }
        public bool RolledUp
        {
            get
            {
                return linesLimited;
            }
        }

        protected int MaxLineWidth(int lineNo)
        {
            if (lineNo < 0)
                lineNo = 0;

            if (lineNo == 0 && lineNo == maxLines - 1)
            {
                return blockWidth - intendStart - intendEnd;
            }
            else if (lineNo == 0)
            {
                return blockWidth - intendStart;
            }
            else if (lineNo == maxLines - 1)
            {
                return blockWidth - intendEnd;
            }
            else
            {
                return blockWidth;
            }
        }

        /// <summary>
        /// Runs the whole layout; any earlier layout in linesC is replaced.
        /// </summary>
        public void Form(Graphics graphics, string body, int blockWidth, int intendStart, int intendEnd, Font font, int maxLines, bool checkLinks, bool hasCommands, bool checkEmos, StringAlignment aligment)
        {
            this.font = font;
            this.blockWidth = blockWidth;
            this.intendStart = intendStart;
            this.intendEnd = intendEnd;
            this.hasCommands = hasCommands;
            this.maxLines = maxLines;
            // commandList is recreated on every call, so Form also resets earlier commands.
            this.lineHeight = MeasureLineHeight(graphics, font);
            this.commandList = new List<ExtractedCommand>();
            int linksCount = 0;
            // A space command at index 0 makes Draw and GetLastLineWidth advance past the
            // first-line indent.
            if (intendStart > 0)
                this.commandList.Add(new ExtractedCommand(MLBCodes.space, intendStart, 0));

            // The order of extraction matters: commands are removed first, then emoticons are cut
            // out and later command indexes shifted, then links are matched. All recorded indexes
            // therefore refer to the final stripped body.
            if (hasCommands)
                this.ExtractCommands(ref body);
            if (checkEmos)
                ExtractEmos(ref body);
            if (checkLinks)
                linksCount = RecognizeLinks(ref body);

            // Each extractor appends in its own order, and later steps walk commandList assuming
            // ascending idx; with no extractor run, only the indent command can be present.
            if (hasCommands || checkEmos || checkLinks)
                commandList.Sort(CompareCommands);

            // Only after this step do linesC and the line numbers exist, which AlignText and
            // FillLinksInfo need.
            BreakdownTextCtrls(ref body, graphics);

            AlignText(aligment);

            // links stays null when no link was recognised.
            if (linksCount > 0)
                FillLinksInfo();

            lastLineWidth = this.GetLastLineWidth(graphics, font);
        }

        /// <summary>
        /// Commands with positions in the stripped body; BreakdownTextCtrls consumes them in index
        /// order through a cursor.
        /// </summary>
        private List<ExtractedCommand> commandList;
        /// <summary>
        /// Records each colour code at its position in the body after stripping, then strips the
        /// codes and turns each double backslash into one. Example: "a\\b\fc00ff00c" yields a
        /// colour command at index 3 and the body "a\bc", where 'c' is at index 3.
        /// </summary>
        private void ExtractCommands(ref string body)
        {
            MatchCollection mc = regexCtrlBSlash.Matches(body);
            if (mc.Count > 0)
            {
                int dbSlashCount = 0;
                // dbSlashCount holds how many characters stripping will have removed before the
                // current match: one per double backslash and the full code length per colour
                // code.
                foreach (Match m in mc)
                {
                    if (m.Groups["dbslash"].Length > 0)
                        dbSlashCount++;
                    else if (m.Groups["color"].Length > 0)
                    {
                        // Substring(3) skips the backslash and "fc", leaving the six hex digits.
                        Color c = GetColorFromStr(m.Value.Substring(3));
                        commandList.Add(new ExtractedCommand(MLBCodes.color, c, m.Index - dbSlashCount));
                        dbSlashCount += m.Length;
                    }
                }

                body = regexCtrl.Replace(body, "");
                body = regexDoubleBSlash.Replace(body, @"\");
            }
        }

        /// <summary>
        /// Orders commands by position only.
        /// </summary>
        private static int CompareCommands(ExtractedCommand x, ExtractedCommand y)
        {
            return x.idx.CompareTo(y.idx);
        }

        /// <summary>
        /// Moves commands after the cut position left by the cut length, so they stay on the same
        /// characters after text is removed from the body.
        /// </summary>
        private void MoveCommandsIndexes(int atPos, int matchLen)
        {
            foreach (ExtractedCommand c in commandList)
            {
                if (c.idx > atPos)
                    c.idx -= matchLen;
            }
        }

        /// <summary>
        /// Replaces each emoticon with an emotic command at its position and removes its text from
        /// the body. Match positions refer to the body before any removal, so removedLen converts
        /// them. Example: ":)ab:P" gives code 0 at index 0 and code 9 at index 2, leaving "ab".
        /// </summary>
        private void ExtractEmos(ref string body)
        {
            MatchCollection mc = regexEmos.Matches(body);
            if (mc.Count > 0)
            {
                int removedLen = 0;
                foreach (Match m in mc)
                {
                    // The first em group with text decides the code, which is stored as the
                    // command's payload.
                    for (int i = 0; i < 16; i++)
                    {
                        if (m.Groups["em" + i.ToString()].Length > 0)
                        {
                            emosCount++;
                            // Shifting happens before the emotic command is added, so only
                            // commands that already exist are moved.
                            MoveCommandsIndexes(m.Index - removedLen, m.Length);
                            commandList.Add(new ExtractedCommand(MLBCodes.emotic, i, m.Index - removedLen));
                            body = body.Remove(m.Index - removedLen, m.Length);
                            removedLen += m.Length;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a link-start command at each match and an l_end command just after it. Returns the
        /// number of links, which Form uses to decide whether to build link info. The body is not
        /// changed, so no indexes move.
        /// </summary>
        private int RecognizeLinks(ref string body)
        {
            MatchCollection mc = regexLinks.Matches(body);
            int linksCount = 0;

            Group group;
            foreach (Match m in mc)
            {
                if (m.Groups["email"].Length > 0)
                {
                    linksCount++;
                    group = m.Groups["email"];
                    commandList.Add(new ExtractedCommand(MLBCodes.email, null, group.Index));
                    commandList.Add(new ExtractedCommand(MLBCodes.l_end, null, group.Index + group.Length));
                }
                else if (m.Groups["phone"].Length > 0)
                {
                    group = m.Groups["phone"];
                    string digits = regexPhoneHelper.Replace(group.Value, "");
                    // Phone candidates need at least six digits to count. For example, "12-34" has
                    // four and is ignored, while "+1 (555) 123" has seven and becomes a link.
                    if (digits.Length > 5)
                    {
                        linksCount++;
                        commandList.Add(new ExtractedCommand(MLBCodes.phone, null, group.Index));
                        commandList.Add(new ExtractedCommand(MLBCodes.l_end, null, group.Index + group.Length));
                    }
                }
                else if (m.Groups["url"].Length > 0)
                {
                    linksCount++;
                    group = m.Groups["url"];
                    commandList.Add(new ExtractedCommand(MLBCodes.url, null, group.Index));
                    commandList.Add(new ExtractedCommand(MLBCodes.l_end, null, group.Index + group.Length));
                }
            }

            return linksCount;
        }

        /// <summary>
        /// stop marks a zero-length token at an emoticon position; that token takes the emoticon's
        /// place in the line.
        /// </summary>
        private enum WordType { wordT, spaceT, newlineT, stop };
        /// <summary>
        /// Reads the next token from idx and advances idx past it. Returns false only at the end of
        /// the body. A CR LF pair or a lone LF becomes a newline token; a lone CR becomes a single
        /// space. Runs of spaces and words are cut at the stop index so an emoticon position always
        /// starts a new token.
        /// </summary>
        private bool GetWord(ref string body, out string word, ref int idx, out WordType wordType, int stop)
        {
            int sIdx = idx;

            if (idx == stop)
            {
                wordType = WordType.stop;
                word = "";
                return true;
            }

            if (idx < body.Length)
            {
                // The CR case returns early, so its word is not taken from the body by the
                // Substring below.
                if (body[idx] == '\r')
                {
                    idx++;
                    if ((idx < body.Length) && (body[idx] == '\n'))
                    {
                        idx++;
                        wordType = WordType.newlineT;
                        word = "";
                    }
                    else
                    {
                        wordType = WordType.spaceT;
                        word = " ";
                    }
                    return true;
                }
                else if (body[idx] == '\n')
                {
                    idx++;
                    wordType = WordType.newlineT;
                    word = "";
                    return true;
                }
                else if (body[idx++] == ' ')
                {
                    wordType = WordType.spaceT;
                    // The whole run of spaces is one token, so wrapping drops the run as a unit.
                    while ((idx < body.Length) && (body[idx] == ' ' && (idx < stop)))
                        idx++;
                }
                else
                {
                    wordType = WordType.wordT;
                    // A word ends at a space, a line break or the next emoticon position.
                    while ((idx < body.Length) && (body[idx] != ' ' && body[idx] != '\r' && body[idx] != '\n' && idx < stop))
                        idx++;
                }

                word = body.Substring(sIdx, idx - sIdx);
                return true;
            }

            word = "";
            wordType = WordType.spaceT;
            return false;
        }

        /// <summary>
        /// Advances the cursor to the next emotic command and returns its body index, or
        /// int.MaxValue when none remain, so GetWord never stops again.
        /// </summary>
        private int GetNextStop(ref int cmdListStopIdx)
        {
            while (cmdListStopIdx < commandList.Count && commandList[cmdListStopIdx].mlbcode != MLBCodes.emotic)
                cmdListStopIdx++;

            if (cmdListStopIdx < commandList.Count)
                return commandList[cmdListStopIdx].idx;

            return int.MaxValue;
        }

        /// <summary>
        /// Splits the body into tokens and places each on a line, wrapping at spaces, splitting
        /// words that are too long for a whole line, and stopping with an ellipsis once maxLines is
        /// reached. cmdIdx is the cursor for commands not yet placed in linesC; cmdStopIdx is a
        /// separate cursor over emoticons.
        /// </summary>
        protected void BreakdownTextCtrls(ref string body, Graphics graphics)
        {
            int idx = 0;
            int lineNo = -1;
            bool newline = true;
            float lineWidth = 0;
            string word;
            WordType wordType;
            int cmdIdx = 0;
            int cmdStopIdx = 0;
            int nextStop = GetNextStop(ref cmdStopIdx);

            // Gives an empty body one token, so linesC always gets at least one element; AlignText
            // and GetLastLineWidth index its last element.
            if (body == "")
            {
                body = " ";
            }

            linesC.Clear();
            while (GetWord(ref body, out word, ref idx, out wordType, nextStop))
            {
                // Commands positioned before the line break are placed on the current line before
                // a new line starts.
                if (wordType == WordType.newlineT)
                {
                    if (lineNo >= maxLines - 1)
                    {
                        linesLimited = true;
                        break;
                    }

                    while (cmdIdx < commandList.Count && commandList[cmdIdx].idx < idx)
                    {
                        linesC.Add(new LineElement(lineNo, commandList[cmdIdx].ext, commandList[cmdIdx].mlbcode, 0));
                        cmdIdx++;
                    }
                    // A break while a new line is already pending, such as a leading break or two
                    // in a row, adds an empty text element so the blank line gets a line number.
                    // Otherwise the break only marks that the next token starts a new line.
                    if (newline == true)
                    {
                        lineNo++;
                        linesC.Add(new LineElement(lineNo, "", MLBCodes.text, 0));
                    }
                    else
                    {
                        newline = true;
                    }
                }
                else
                {
                    float width;
                    // An emoticon stop moves the stop cursor on and takes up exactly one image
                    // width.
                    if (wordType == WordType.stop)
                    {
                        cmdStopIdx++;
                        nextStop = GetNextStop(ref cmdStopIdx);
                        width = emoSize.Width;
                    }
                    else
                    {
                        width = (graphics.MeasureString(word, font)).Width;
                    }

                    // Repeats until the token is placed; a word that does not fit sets newline and
                    // goes around once more to start a fresh line.
                    while (true)
                    {
                        if (newline)
                        {
                            // Starting a new line beyond line maxLines-1 is refused and layout
                            // ends.
                            if (lineNo >= maxLines - 1)
                            {
                                linesLimited = true;
                                break;
                            }
                            newline = false;

                            if (wordType == WordType.stop)
                            {
                                lineNo++;
                                AddStopCmdToLineC(lineNo, ref cmdIdx, width);
                                lineWidth = width;
                                break;
                            }
                            else if (width <= MaxLineWidth(lineNo + 1))
                            {
                                lineNo++;
                                AddWordToLineC(graphics, lineNo, ref word, idx, ref cmdIdx, true, width);
                                lineWidth = width;
                                break;
                            }
                            else
                            {
                                // A word wider than a full line is cut into pieces: trailing
                                // characters are dropped until a piece fits, the piece goes on its
                                // own line, and the remainder continues, until the word is used up
                                // or the line limit is reached. newIdx is the body index just
                                // after the piece, used to place commands.
                                StringBuilder sb = new StringBuilder(word);
                                int len = 0;
                                int newIdx;
                                do
                                {
                                    newIdx = idx;
                                    // The measured width is truncated to an int here, and the last
                                    // piece's width becomes lineWidth.
                                    while ((width = (int)(graphics.MeasureString(sb.ToString(), font)).Width) > MaxLineWidth(lineNo + 1))
                                    {
                                        sb.Length -= 1;
                                        newIdx -= 1;
                                    }
                                    len += sb.Length;
                                    string str = sb.ToString();
                                    lineNo++;
                                    AddWordToLineC(graphics, lineNo, ref str, newIdx, ref cmdIdx, true, width);
                                    // The remainder starts after all characters already placed,
                                    // counted by len.
                                    sb = new StringBuilder(word.Substring(len));
                                } while ((len < word.Length) && lineNo < maxLines - 1);

                                if (lineNo >= maxLines - 1)
                                {
                                    linesLimited = true;
                                    break;
                                }

                                lineWidth = width;
                                break;
                            }
                        }
                        else if (width + lineWidth <= MaxLineWidth(lineNo))
                        {
                            // The token fits in the remaining room on the current line.
                            if (wordType == WordType.stop)
                            {
                                AddStopCmdToLineC(lineNo, ref cmdIdx, width);
                            }
                            else
                            {
                                AddWordToLineC(graphics, lineNo, ref word, idx, ref cmdIdx, false, width);
                            }

                            lineWidth += width;
                            break;
                        }
                        else if (wordType == WordType.spaceT)
                        {
                            // A space that does not fit ends the line and is dropped, so the next
                            // line does not begin with it.
                            newline = true;
                            break;
                        }
                        else
                        {
                            // A word or emoticon that does not fit goes on a new line.
                            newline = true;
                        }
                    }

                    if (linesLimited)
                        break;
                }
            }

            // The last kept line is shortened as needed so that "..." fits on it.
            if (linesLimited)
                EndLastLineWith3Dots(graphics);
        }

        /// <summary>
        /// Sums the last line's widths. Its text runs are joined and measured in one call, and
        /// emoticon images and space widths are added. Colour and link commands add nothing.
        /// </summary>
        protected float GetLastLineWidth(Graphics gfx, Font font)
        {
            StringBuilder sbLastLine = new StringBuilder();
            int currentLine = linesC.Count - 1;
            int lineNo = linesC[currentLine].lineNo;
            int emoSpaceSum = 0;
            for (; currentLine >= 0 && linesC[currentLine].lineNo == lineNo; currentLine--)
            {
                if (linesC[currentLine].mlbcode == MLBCodes.text)
                {
                    sbLastLine.Insert(0, linesC[currentLine].data as string);
                }
                else if (linesC[currentLine].mlbcode == MLBCodes.emotic)
                {
                    emoSpaceSum += emoSize.Width;
                }
                else if (linesC[currentLine].mlbcode == MLBCodes.space)
                {
                    emoSpaceSum += (int)linesC[currentLine].data;
                }
            }
            // Measuring the joined text once, rather than adding stored run widths, reflects any
            // text trimmed since layout.
            return gfx.MeasureString(sbLastLine.ToString(), font).Width + emoSpaceSum;
        }

        /// <summary>
        /// Removes characters, then whole elements, from the end until the last line plus "..."
        /// fits its width. The ellipsis is then appended to the final text run, or added as a new
        /// run when the last element is a command. The trim loop measures the text again on every
        /// pass, so a stored width that is out of date does not affect the fit test.
        /// </summary>
        private void EndLastLineWith3Dots(Graphics graphics)
        {
            float s3lenght = graphics.MeasureString("...", font).Width;
            int iter = linesC.Count - 1;
            // While text is being trimmed, iter stays on one run; it moves back only when an
            // element is removed.
            while (GetLastLineWidth(graphics, font) + s3lenght > MaxLineWidth(LineCount - 1) && iter >= 0)
            {
                if (linesC[iter].mlbcode == MLBCodes.text)
                {
                    if ((linesC[iter].data as string).Length > 0)
                    {
                        linesC[iter].data = (linesC[iter].data as string).Substring(0, (linesC[iter].data as string).Length - 1);
                    }
                    else
                    {
                        linesC.RemoveAt(iter);
                        iter--;
                    }
                }
                else
                {
                    linesC.RemoveAt(iter);
                    iter--;
                }
            }

            // The ellipsis goes on the last line's number because it is attached to the last
            // element of linesC.
            iter = linesC.Count - 1;
            if (linesC[iter].mlbcode == MLBCodes.text)
            {
                linesC[iter].data = (linesC[iter].data as string) + "...";
                linesC[iter].width = graphics.MeasureString(linesC[iter].data as string, font).Width;
            }
            else
            {
                linesC.Add(new LineElement(linesC[iter].lineNo, "...", MLBCodes.text, s3lenght));
            }
        }

        /// <summary>
        /// Places the command at cmdListIdx with the emoticon width and moves the cursor; the
        /// emoticon stop is expected to be the next unplaced command at this point.
        /// </summary>
        private void AddStopCmdToLineC(int lineNo, ref int cmdListIdx, float width)
        {
            linesC.Add(new LineElement(lineNo, commandList[cmdListIdx].ext, commandList[cmdListIdx].mlbcode, width));
            cmdListIdx++;
        }

        /// <summary>
        /// Places a word that ends at body index idxBody, first placing every pending command
        /// positioned before that end. A command inside the word splits it: the part before it is
        /// placed, then the command, and the rest continues. When addAsNewLine is false, text
        /// merges into the previous run on the line. Example: "hello" ending at 10 with a colour
        /// command at 7 gives offset 3, so "he" is placed, then the colour, leaving "llo".
        /// </summary>
        private void AddWordToLineC(Graphics gfx, int lineNo, ref string word, int idxBody, ref int cmdListIdx, bool addAsNewLine, float width)
        {
            int offset;
            bool widthRecalc = false;
            while (cmdListIdx < commandList.Count && commandList[cmdListIdx].idx < idxBody)
            {
                // offset counts how many of the word's characters lie at or after the command
                // position; since the word's end stays the same, this stays valid as the word
                // shrinks.
                offset = idxBody - commandList[cmdListIdx].idx;
                // A command at or before the word's start is placed before the whole word.
                if (word.Length <= offset)
                {
                    linesC.Add(new LineElement(lineNo, commandList[cmdListIdx].ext, commandList[cmdListIdx].mlbcode, 0));
                }
                else
                {
                    string substr = word.Substring(0, word.Length - offset);

                    // Merging keeps one text run per same-coloured stretch of a line and adds to
                    // its stored width.
                    if (!addAsNewLine && linesC.Count > 0 && linesC[linesC.Count - 1].mlbcode == MLBCodes.text)
                    {
                        linesC[linesC.Count - 1].data = (linesC[linesC.Count - 1].data as string) + substr;
                        linesC[linesC.Count - 1].width += gfx.MeasureString(substr, font).Width;
                    }
                    else
                    {
                        linesC.Add(new LineElement(lineNo, substr, MLBCodes.text, gfx.MeasureString(substr, font).Width));
                    }

                    word = word.Substring(word.Length - offset);
                    widthRecalc = true;
                    linesC.Add(new LineElement(lineNo, commandList[cmdListIdx].ext, commandList[cmdListIdx].mlbcode, 0));
                }
                cmdListIdx++;

            }
            // After a split, the width measured for the whole word no longer applies to the
            // remainder.
            if (widthRecalc)
                width = (gfx.MeasureString(word, font)).Width;
            if (!addAsNewLine && linesC.Count > 0 && linesC[linesC.Count - 1].mlbcode == MLBCodes.text)
            {
                linesC[linesC.Count - 1].data = (linesC[linesC.Count - 1].data as string) + word;
                linesC[linesC.Count - 1].width += width;
            }
            else
            {
                linesC.Add(new LineElement(lineNo, word, MLBCodes.text, width));
            }
        }

        /// <summary>
        /// Uses the height measured for "A" as the line height for the font.
        /// </summary>
        public static int MeasureLineHeight(Graphics graphics, Font font)
        {
            return (int)graphics.MeasureString("A", font).Height;
        }

        private void AlignText(StringAlignment aligment)
        {
            int currLine = -1;

            // One entry per line, from the last element's line number.
            linesStarts = new float[linesC[linesC.Count - 1].lineNo + 1];

            switch (aligment)
            {
                case StringAlignment.Near:
                    for (int i = 0; i < linesStarts.Length; i++)
                    {
                        linesStarts[i] = 0;
                    }
                    return;
                default:
                    break;
            }

            foreach (LineElement l in linesC)
            {
                if (l.lineNo != currLine)
                {
                    // The first element of a line resets the sum, and later ones add to it.
                    linesStarts[l.lineNo] = l.width;
                    currLine = l.lineNo;
                }
                else
                {
                    linesStarts[l.lineNo] += l.width;
                }
            }

            switch (aligment)
            {
                case StringAlignment.Center:
                    for (int i = 0; i < linesStarts.Length; i++)
                    {
                        linesStarts[i] = (blockWidth - linesStarts[i]) / 2;
                    }
                    break;
                case StringAlignment.Far:
                    for (int i = 0; i < linesStarts.Length; i++)
                    {
                        linesStarts[i] = blockWidth - linesStarts[i];
                    }
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Paints linesC at point. Per line, x starts at the aligned offset and y at the line
        /// number times lineHeight. Colour commands change the text brush; a link start switches to
        /// linkBrush and an underlined font and counts linkId up, and l_end restores both. Text
        /// inside the link whose index equals linkToSelect is outlined.
        /// </summary>
        public void Draw(Graphics graphics, SolidBrush bodyBrush, SolidBrush linkBrush, Point point, int linkToSelect)
        {
            float yPos = 0;
            float xPos, ofs;
            int linkId = -1;
            Font fToDraw = font;
            MLBCodes linkType = MLBCodes.unspec;
            SolidBrush brushToDraw = bodyBrush;
            SolidBrush bodyBrush2 = bodyBrush;
            Font linkFont = null;

            // The underlined font is created only when links exist and is disposed at the end of
            // the call.
            if (LinksCount > 0)
            {
                linkFont = new Font(font.Name, font.Size, font.Style | FontStyle.Underline);
            }
            int currLine = -1;
            xPos = point.X;
            foreach (LineElement l in linesC)
            {
                if (l.lineNo != currLine)
                {
                    yPos = point.Y + l.lineNo * lineHeight;
                    xPos = point.X + linesStarts[l.lineNo];
                    currLine = l.lineNo;
                }

                if (l.mlbcode == MLBCodes.text)
                {
                    graphics.DrawString(l.data as string, fToDraw, brushToDraw, xPos, yPos);
                    ofs = l.width;
                    if (linkType == MLBCodes.email || linkType == MLBCodes.phone || linkType == MLBCodes.url)
                    {
                        if (linkToSelect == linkId)
                        {
                            DrawLinkRectangle(graphics, new Rectangle((int)xPos, (int)yPos, (int)ofs, LineHeight));
                        }
                    }
                    xPos += ofs;
                }
                else
                {
                    switch (l.mlbcode)
                    {
                        case MLBCodes.color:
                            brushToDraw = new SolidBrush((Color)l.data);
                            // bodyBrush2 remembers the current text colour so that l_end can
                            // restore it after a link.
                            bodyBrush2 = brushToDraw;
                            break;
                        case MLBCodes.email:
                        case MLBCodes.phone:
                        case MLBCodes.url:
                            // Link numbering here follows the same traversal as FillLinksInfo, so
                            // linkId matches the index into links.
                            fToDraw = linkFont;
                            bodyBrush2 = brushToDraw;
                            brushToDraw = linkBrush;
                            linkType = l.mlbcode;
                            linkId++;
                            break;
                        case MLBCodes.l_end:
                            fToDraw = font;
                            brushToDraw = bodyBrush2;
                            linkType = MLBCodes.unspec;
                            break;
                        case MLBCodes.emotic:
                            // The image draws through a device context, which is taken from the
                            // Graphics and released right after.
                            IntPtr hdc = graphics.GetHdc();
                            Win32.Win32GDI.RECT dstrect = new Win32.Win32GDI.RECT((int)xPos, (int)yPos, (int)xPos + emoSize.Width, (int)yPos + emoSize.Height);
                            // Picks the image from the table's column 0 for this emoticon code.
                            iImage[emoToEmoImage[(int)l.data, 0] - 1].Draw(hdc, ref dstrect, IntPtr.Zero);
                            graphics.ReleaseHdc(hdc);
                            xPos += emoSize.Width;
                            break;
                        case MLBCodes.space:
                            xPos += (int)l.data;
                            break;
                    }
                }
            }
            if (linkFont != null)
            {
                linkFont.Dispose();
                linkFont = null;
            }
        }

        /// <summary>
        /// Outlines every piece of the given link; stored rectangles are relative to the block, so
        /// they are moved by offset first. An index past the last link draws nothing.
        /// </summary>
        public void DrawLinkRectangles(Graphics graphics, int link, Point offset)
        {
            if (link > LinksCount - 1)
                return;

            Rectangle rToDraw;
            foreach (Rectangle r in links[link].rects)
            {
                rToDraw = r;
                rToDraw.Offset(offset.X, offset.Y);
                DrawLinkRectangle(graphics, rToDraw);
            }
        }

        private void DrawLinkRectangle(Graphics graphics, Rectangle r)
        {
            IntPtr hdc = graphics.GetHdc();
            // Converts to the native call's left, top, right and bottom form, adding one to right
            // and bottom.
            MultiLineBase.DrawRectangleXOR(hdc, r.Left, r.Top, r.Right + 1, r.Bottom + 1);
            graphics.ReleaseHdc(hdc);
        }

        [DllImport("mh1.dll")]
        public static extern void DrawRectangleXOR(IntPtr hdc, int left, int top, int right, int bottom);

        /// <summary>
        /// Builds links by walking linesC with the block's top-left as origin: each link start adds
        /// a descriptor, and each text run inside a link adds its text and one rectangle. A link
        /// wrapped over several lines or split by a colour change therefore has several rectangles.
        /// </summary>
        protected void FillLinksInfo()
        {
            MLBCodes linkType = MLBCodes.unspec;
            float xPos = 0;
            float ofs;
            int linkId = -1;
            int currLine = -1;
            foreach (LineElement l in linesC)
            {
                if (l.lineNo != currLine)
                {
                    xPos = linesStarts[l.lineNo];
                    currLine = l.lineNo;
                }
                if (l.mlbcode == MLBCodes.text)
                {
                    ofs = l.width;
                    if (linkType == MLBCodes.email || linkType == MLBCodes.phone || linkType == MLBCodes.url)
                    {
                        links[linkId].text += l.data as string;
                        if (links[linkId].rects == null)
                        {
                            links[linkId].rects = new List<Rectangle>();
                        }
                        links[linkId].rects.Add(new Rectangle((int)xPos, l.lineNo * lineHeight, (int)ofs, LineHeight));
                    }
                    xPos += ofs;
                }
                else
                {
                    switch (l.mlbcode)
                    {
                        case MLBCodes.color:
                            break;
                        case MLBCodes.email:
                        case MLBCodes.phone:
                        case MLBCodes.url:
                            linkId++;
                            if (links == null)
                            {
                                links = new List<LinkDescripton>();
                            }
                            links.Add(new LinkDescripton());
                            links[linkId].command = l.mlbcode;
                            linkType = l.mlbcode;
                            break;
                        case MLBCodes.l_end:
                            linkType = MLBCodes.unspec;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// True when any rectangle in the list contains the point.
        /// </summary>
        protected static bool RectsContains(List<Rectangle> rects, Point point)
        {
            foreach (Rectangle r in rects)
            {
                if (r.Contains(point))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the point into block coordinates by subtracting offset, then returns the index of
        /// the first link hit and sets link to it. Returns -1 and null when no link is hit.
        /// </summary>
        public int Click(Graphics graphics, Point point, Point offset, out LinkDescripton link)
        {
            link = null;
            Point p = point;
            p.Offset(-offset.X, -offset.Y);
            for (int i = 0; i < LinksCount; i++)
            {
                if (RectsContains(links[i].rects, p))
                {
                    link = links[i];
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Appends a colour code that ExtractCommands recognises. Digits are lowercase, as
        /// regexCtrl requires. Example: Color (255, 0, 128) appends "\fcff0080".
        /// </summary>
        public static void AddFontColor(ref string str, Color color)
        {
            str += "\\fc" + color.R.ToString("x2") + color.G.ToString("x2") + color.B.ToString("x2");
        }

        /// <summary>
        /// Reads three two-digit hex pairs as red, green and blue; alpha stays at its default.
        /// </summary>
        public static Color GetColorFromStr(string str)
        {
            return Color.FromArgb(
                byte.Parse((str.Substring(0, 2)), NumberStyles.AllowHexSpecifier),
                byte.Parse((str.Substring(2, 2)), NumberStyles.AllowHexSpecifier),
                byte.Parse((str.Substring(4, 2)), NumberStyles.AllowHexSpecifier)
                );
        }

        /// <summary>
        /// A single line reports only its used width; taller text reports the full block width.
        /// </summary>
        public virtual int GetFitWidth()
        {
            return LineCount <= 1 ? (int)lastLineWidth : Width;
        }
    }
}
