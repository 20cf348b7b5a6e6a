/*
 * Static helpers for the SMS application, grouped by purpose. coredll calls check whether this
 * process or a given form owns the foreground window. Other helpers fit text to a pixel width,
 * count SMS characters and message parts, and draw a gradient reply bar. The rest build version
 * strings, read Compact Framework and AKU versions from the registry, scale a contact picture to
 * fit a box, and convert plain text to HTML. The methods do not call one another except
 * CharsOfSmsCount using hasUnicodeChar, and the only shared state is the static font used by
 * DrawReplyBar.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using InTheHand.WindowsMobile.Status;
using Microsoft.WindowsCE.Forms;
using InTheHand.WindowsMobile.PocketOutlook;
using Win32;
using Gfx;
using System.Drawing;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using BetterSMS.Links;


namespace BetterSMS
{
    public static class Utils
    {
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(IntPtr hwnd,
          out uint lpdwProcessId);

        /// <summary>
        /// Returns the text unchanged if its measured width fits. Otherwise it drops one character
        /// at a time from the end, remeasuring each time with "..." appended, until the result is
        /// no wider than maxlength. Widths are truncated to int before comparing, so a width of
        /// 100.9 counts as 100.
        /// </summary>
        public static string ShortString3Dots(Graphics g, string str, Font font, int maxlength)
        {
            SizeF stringSize;

            stringSize = g.MeasureString(str, font);
            if ((int)stringSize.Width <= maxlength)
                return (str);

            do
            {
                str = str.Substring(0, str.Length - 1);
                stringSize = g.MeasureString(str + "...", font);
            } while ((int)stringSize.Width > maxlength);
            return (str + "...");
        }


        /// <summary>
        /// Builds a " used/capacity" status. Text counts as Unicode only when asUnicode is set and
        /// it has a character of 128 or above. Limits are 70 chars for one Unicode message and 67
        /// per part when split, or 160 and 153 otherwise. For example, 200 plain chars gives
        /// ceil(200/153)=2, so the result is " 200/306 (2 messages)".
        /// </summary>
        public static string CharsOfSmsStatus(string txt, bool asUnicode)
        {
            string res;
            int len = txt.Length;
            bool containsUnicode = false;
            if (asUnicode)
            {
                for (int i = 0; i < len; i++)
                {
                    // Any character outside 7-bit ASCII, such as an accented letter, switches the
                    // count to the Unicode limits; the scan stops at the first one.
                    if (txt[i] >= 128)
                    {
                        containsUnicode = true;
                        break;
                    }
                }
            }
            if (containsUnicode)
            {
                if (len <= 70)
                    res = " " + len.ToString() + "/70";
                else
                {
                    int cnt = (int)Math.Ceiling((double)len / 67);
                    int lencnt = cnt * 67;

                    res = " " + len.ToString() + "/" + lencnt.ToString() + " (" + cnt.ToString() + " messages)";
                }
            }
            else
            {
                if (len <= 160)
                    res = " " + len.ToString() + "/160";
                else
                {
                    int cnt = (int)Math.Ceiling((double)len / 153);
                    int lencnt = cnt * 153;
                    res = " " + len.ToString() + "/" + lencnt.ToString() + " (" + cnt.ToString() + " messages)";
                }
            }

            return res;
        }

        public static bool hasUnicodeChar(string txt)
        {
            for (int i = 0; i < txt.Length; i++)
            {
                if (txt[i] >= 128)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Always computes the plain-text part count. It computes the Unicode count only when the
        /// text really has a non-ASCII character, and otherwise copies the plain count. For
        /// example, 100 chars containing one 'é' gives asciiMsgCount 1 and unicodeMsgCount
        /// ceil(100/67)=2, and the method returns true.
        /// </summary>
        public static bool CharsOfSmsCount(string txt, out int asciiMsgCount, out int unicodeMsgCount)
        {
            bool containsUnicode = false;
            int len = txt.Length;
            if (len <= 160)
                asciiMsgCount = 1;
            else
            {
                asciiMsgCount = (int)Math.Ceiling((double)len / 153);
            }

            containsUnicode = hasUnicodeChar(txt);

            if (containsUnicode)
            {
                if (len <= 70)
                    unicodeMsgCount = 1;
                else
                    unicodeMsgCount = (int)Math.Ceiling((double)len / 67);
            }
            else
                unicodeMsgCount = asciiMsgCount;

            return containsUnicode;
        }
        /// <summary>
        /// Plural forms are chosen by "&gt; 1", so zero reads as "0 char". For example, (5, 1, 1)
        /// gives "5 chars (1 msg 1 Unicode msg)".
        /// </summary>
        public static string CharsOfSmsCountMsg(int charCount, int asciiMsgCount, int unicodeMsgCount)
        {
            return charCount.ToString() + (charCount > 1 ? " chars" : " char") + " (" + asciiMsgCount.ToString() + (asciiMsgCount > 1 ? " msgs " : " msg ") + unicodeMsgCount.ToString() + " Unicode " + (unicodeMsgCount > 1 ? "msgs)" : "msg)");
        }

        /// <summary>
        /// The comment text is placed directly before the count, so it should carry its own
        /// trailing space.
        /// </summary>
        public static string CharsOfSmsCountMsg(int charCount, int msgCount, string comment)
        {
            return charCount.ToString() + (charCount > 1 ? " chars" : " char") + " (" + comment + msgCount.ToString() + (msgCount > 1 ? " msgs)" : " msg)");
        }

        static Font replyBarFont = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold);

        /// <summary>
        /// Each colour channel is divided by 2.2 to get the dark edge colour; for example, R=220
        /// becomes 100. The left half fades dark to full and the right half fades full to dark, so
        /// the bar is brightest in the middle. The text is drawn in white, 4 px in from the left.
        /// </summary>
        public static void DrawReplyBar(bool isSelected, Graphics gfx, string txt, int yPos, int formWidth, int height, Color color)
        {
            int selHalfWidth = formWidth / 2;
            Color halfColor = Color.FromArgb((int)(color.R / 2.2), (int)(color.G / 2.2), (int)(color.B / 2.2));

            gfx.GradientFill(new Rectangle(0, yPos, selHalfWidth, height), halfColor, color, Win32GDI.FillDirection.LeftToRight);
            gfx.GradientFill(new Rectangle(selHalfWidth, yPos, formWidth - selHalfWidth, height), color, halfColor, Win32GDI.FillDirection.LeftToRight);


            gfx.DrawString(txt, replyBarFont, Brushes.White, new RectangleF(4, yPos, formWidth - 4, height), Program.drawFormatLeft);

        }

        /// <summary>
        /// A precision of 1 or less gives "Major", 2 gives "Major.Minor", 3 adds Build, and 4 or
        /// more adds Revision.
        /// </summary>
        public static string AppVersion(int precision)
        {
            AssemblyName name = Assembly.GetExecutingAssembly().GetName();
            string s = name.Version.Major.ToString();
            if (precision > 1)
            {
                s += "." + name.Version.Minor.ToString();
                if (precision > 2)
                {
                    s += "." + name.Version.Build.ToString();
                    if (precision > 3)
                    {
                        s += "." + name.Version.Revision.ToString();
                    }
                }

            }
            return (s);
        }

        /// <summary>
        /// Takes the upper 16 bits and casts them to short, so a high word of 0x8000 or above comes
        /// out negative.
        /// </summary>
        public static short GetHiWord(Int32 value)
        {
            return ((short)(((value & 0xFFFF0000) >> 16) & 0xFFFF));
        }

        /// <summary>
        /// Takes the lower 16 bits as a signed short; for example, 0x0001FFFF gives -1.
        /// </summary>
        public static short GetLoWord(Int32 value)
        {
            return (short)(value & 0xFFFF);
        }

        public static string GetAppPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Asks which process owns the current foreground window and compares it with this
        /// process's ID. The result is true for any window of this process, not just the main form.
        /// </summary>
        public static bool IsThisProsessForeground()
        {
            Process currProc = Process.GetCurrentProcess();

            IntPtr handle = GetForegroundWindow();

            uint foregroundPocessId;
            GetWindowThreadProcessId(handle, out foregroundPocessId);

            return (currProc.Id == (int)foregroundPocessId);
        }

        /// <summary>
        /// True only when this exact form's handle is the foreground window.
        /// </summary>
        public static bool IsFormForeground(Form form)
        {
            return (GetForegroundWindow() == form.Handle);
        }

        /// <summary>
        /// Multiplies dpi by point size by the fixed factor and truncates to an integer before
        /// returning it as a double. For example, 192 dpi and 8 pt gives 26.07, which becomes 26.
        /// </summary>
        public static double FontHeightFromDpi(int dpi, float fontPts)
        {
            return (int)(0.0169753 * dpi * fontPts);
        }

        /// <summary>
        /// Scans the value names under the .NET Compact Framework key and keeps the highest third
        /// component among names that start with "2.0.". For example, "2.0.6129.0" and "2.0.7045.0"
        /// give 7045, so isActual is true and version is "2.0.7045". A missing key or any error
        /// leaves the defaults, false and "unknown", and closes the key if it was opened.
        /// </summary>
        public static void ActualCF(out bool isActual, out string version)
        {
            RegistryKey cfKey = null;
            isActual = false;
            version = "unknown";

            try
            {
                cfKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\.NETCompactFramework");

                if (cfKey == null) throw (new Exception());

                string[] versions = cfKey.GetValueNames();
                int maxver = -1;
                string[] ss;
                foreach (string s in versions)
                {
                    ss = s.Split('.');
                    if (ss.Length >= 3 && ss[0] == "2" && ss[1] == "0")
                    {
                        try
                        {
                            // A name whose third part is not numeric is skipped instead of
                            // aborting the whole scan.
                            maxver = Math.Max(maxver, Int32.Parse(ss[2]));
                        }
                        catch { }
                    }
                }

                if (maxver >= 7045) isActual = true;
                if (maxver != -1) version = "2.0." + maxver.ToString();

                cfKey.Close();
            }
            catch
            {
                if (cfKey != null) cfKey.Close();
            }

        }

        /// <summary>
        /// Double spaces become " &amp;nbsp;" so runs of spaces survive HTML whitespace collapsing.
        /// Angle brackets and quotes are then escaped, and every line, including the last, is
        /// followed by "&lt;br&gt;". For example, "a  b\nc" becomes "a
        /// &amp;nbsp;b&lt;br&gt;c&lt;br&gt;".
        /// </summary>
        public static string text2Html(string text)
        {
            StringBuilder sb = new StringBuilder(text);
            sb.Replace("  ", " &nbsp;");
            sb.Replace("<", "&lt;");
            sb.Replace(">", "&gt;");
            sb.Replace("\"", "&quot;");

            System.IO.StringReader sr = new System.IO.StringReader(sb.ToString());
            System.IO.StringWriter sw = new System.IO.StringWriter();


            // ReadLine strips the line terminator, so \n, \r\n and \r endings all become a single
            // <br>.
            while (sr.Peek() > -1)
            {
                string s = sr.ReadLine();
                sw.Write(s + "<br>");
            }

            return sw.GetStringBuilder().ToString();
        }

        /// <summary>
        /// Returns the contact's picture itself and, in resSize, the size to draw it at. Each axis
        /// gets a shrink ratio of at least 1, the larger ratio is applied to both, so the aspect is
        /// kept and the picture is never enlarged. For example, 200x100 in a 96x96 box gives ratio
        /// 2.083 and a size of 96x48. On any exception, or with no picture, it returns null and an
        /// empty size.
        /// </summary>
        public static void GetContactPicture(ItemId itemId, Size maxsize, out Image picture, out Size resSize)
        {
            picture = null;
            resSize = new Size();
            try
            {
                Contact c = new Contact(itemId);
                if (c != null && c.HasPicture)
                {
                    picture = c.Picture;
                    Size orgSize = picture.Size;


                    resSize = new Size(maxsize.Width, maxsize.Height);

                    double xratio = 1;
                    double yratio = 1;
                    if (orgSize.Width > resSize.Width) xratio = (double)orgSize.Width / (double)resSize.Width;
                    if (orgSize.Height > resSize.Height) yratio = (double)orgSize.Height / (double)resSize.Height;

                    double ratio = Math.Max(xratio, yratio);
                    resSize.Width = (int)((double)orgSize.Width / ratio);
                    resSize.Height = (int)((double)orgSize.Height / ratio);

                }
            }
            catch { }
        }

        /// <summary>
        /// Reads the "Aku" value under SYSTEM\Versions, drops one leading dot and parses the part
        /// before the next dot. For example, ".3.5.2" gives 3. An empty or non-numeric first part
        /// returns 0.
        /// </summary>
        public static int GetAkuMajor()
        {
            MyRegistryKey akuKey = new MyRegistryKey("Aku", "", true, "SYSTEM\\Versions");
            akuKey.Load();

            string s = (string)akuKey;
            if (s.StartsWith(".")) s = s.Substring(1);
            string[] sParts = s.Split('.');
            if (sParts.Length > 0 && sParts[0].Length > 0)
            {
                try
                {
                    return Int32.Parse(sParts[0]);
                }
                catch
                {
                }
            }
            return 0;
        }

        public static string LF2CRLF(string src)
        {
            // Existing CRLF pairs are first collapsed to LF so the next replace does not turn them
            // into "\r\r\n". For example, "a\r\nb\nc" becomes "a\r\nb\r\nc".
            string s = src.Replace("\r\n", "\n");
            return s.Replace("\n", "\r\n");
        }

    }
}
