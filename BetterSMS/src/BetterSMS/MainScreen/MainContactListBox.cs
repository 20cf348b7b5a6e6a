using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using InTheHand.WindowsMobile.Telephony;
using Gfx;
using Win32;

namespace BetterSMS.MainScreen
{
    /// <summary>
    /// Owner-drawn list of the contacts on the main screen: name, message counts, new messages
    /// and, if the option is on, the contact's history in words, which makes each item as high
    /// as its text needs. Keys filter the list, and the alpha bar on the right jumps to a letter.
    /// </summary>
    public class MainContactListBox : Control
    {
        /// <summary>
        /// Margin in pixels around the texts of an item.
        /// </summary>
        public const int DRAW_OFFSET = 2;

        /// <summary>
        /// Symbols of the alpha bar: '!' jumps to the unread contacts, '#' to the names that do
        /// not start with a letter.
        /// </summary>
        private const string ALPHA_BAR = "!#ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        private static Font fontName = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular);
        private static Font fontNameNew = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold);
        private static Font fontSmall = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
        private static Font fontSmallBold = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold);
        private static Font fontAlpha = new Font(FontFamily.GenericSansSerif, 6, FontStyle.Regular);

        private MyContactsCollectionFiltr items;
        private MyContact selectedContact;
        private int selectedIndex = -1;
        private int topIndex = 0;
        private int mouseDownIndex = -1;
        private bool alphaBarPressed = false;

        private int nameHeight, smallHeight, barWidth, alphaBarWidth;
        private Bitmap offScreenBmp;

        public event EventHandler ItemActivated;
        public event EventHandler FilterChanged;
        public event EventHandler rightKeyPressed;

        public MainContactListBox(MyContactsCollectionFiltr items)
        {
            this.items = items;
            KeyMatch.LoadKeyMappings();

            using (Graphics gfx = this.CreateGraphics())
            {
                nameHeight = (int)gfx.MeasureString("A", fontNameNew).Height;
                smallHeight = (int)gfx.MeasureString("A", fontSmall).Height;
                barWidth = (int)gfx.MeasureString("999", fontSmall).Width + DRAW_OFFSET;
                alphaBarWidth = (int)gfx.MeasureString("W", fontAlpha).Width + DRAW_OFFSET;
            }

            // The filter subscribed first, so it is already rebuilt when the view is reset here.
            MyContactCollection.SortUpdated += new EventHandler(OnSortUpdated);
            SahColorScheme.colorChangeEvent += new ColorChangeHandler(Invalidate);
        }

        public List<MyContact> Items
        {
            get { return items; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
        }

        public bool IsMatchingSet
        {
            get { return items.IsMatchingSet; }
        }

        /// <summary>
        /// value is a Keys for onKeyMatching (Keys.Back removes the last key) and a char for
        /// onSymbol.
        /// </summary>
        public void SetFilter(MyContactsCollectionFiltr.FilterType filterType, object value)
        {
            items.SetFilterOn(filterType, value);
            ResetView();
            if (FilterChanged != null)
                FilterChanged(this, EventArgs.Empty);
        }

        public void SetFirstItem()
        {
            topIndex = 0;
            SelectItem(0);
        }

        /// <summary>
        /// Called when the form comes to the foreground: counts, calls and the times in the
        /// history may have changed meanwhile.
        /// </summary>
        public void OnActivate()
        {
            Invalidate();
        }

        /// <summary>
        /// Call after the list changed. The selected contact stays selected if it is still in the
        /// list; otherwise the item at the same place is selected.
        /// </summary>
        public void ResetView()
        {
            int idx = items.IndexOf(selectedContact);
            SelectItem(idx >= 0 ? idx : selectedIndex);
        }

        private void OnSortUpdated(object sender, EventArgs e)
        {
            ResetView();
        }

        /// <summary>
        /// Height of the rows; the typed keys are shown in a strip below them.
        /// </summary>
        private int ListHeight
        {
            get { return ClientSize.Height - (items.IsMatchingSet ? smallHeight + 2 * DRAW_OFFSET : 0); }
        }

        /// <summary>
        /// The name line, and the history wrapped below it when the option is on.
        /// </summary>
        private int ItemHeight(Graphics gfx, int i)
        {
            int h = nameHeight + 2 * DRAW_OFFSET;
            if (GlobalOptions.showContactHistory)
                h += (int)Math.Ceiling(gfx.MeasureString(HistorySentence(items[i]), fontSmall,
                    ClientSize.Width - alphaBarWidth - 2 * DRAW_OFFSET).Height);
            return h;
        }

        /// <summary>
        /// Height of the items from first to last, counted only until it exceeds the list.
        /// </summary>
        private int HeightOf(Graphics gfx, int first, int last)
        {
            int h = 0;
            for (int i = first; i <= last && h <= ListHeight; i++)
                h += ItemHeight(gfx, i);
            return h;
        }

        /// <summary>
        /// Index of the item at y, or -1.
        /// </summary>
        private int IndexAt(int y)
        {
            using (Graphics gfx = CreateGraphics())
                for (int i = topIndex; i < items.Count && y < ListHeight; i++)
                {
                    y -= ItemHeight(gfx, i);
                    if (y < 0)
                        return i;
                }
            return -1;
        }

        /// <summary>
        /// Selects idx, kept within the list (-1 only when it is empty), and scrolls it into view.
        /// </summary>
        private void SelectItem(int idx)
        {
            if (idx >= items.Count)
                idx = items.Count - 1;
            if (idx < 0)
                idx = items.Count > 0 ? 0 : -1;

            selectedIndex = idx;
            selectedContact = idx >= 0 ? items[idx] : null;

            if (topIndex >= items.Count)
                topIndex = Math.Max(0, items.Count - 1);
            if (idx >= 0 && idx < topIndex)
                topIndex = idx;
            // No more than ListHeight / nameHeight items fit, so the top need not start lower.
            topIndex = Math.Max(topIndex, idx - ListHeight / nameHeight);
            using (Graphics gfx = CreateGraphics())
            {
                while (topIndex < idx && HeightOf(gfx, topIndex, idx) > ListHeight)
                    topIndex++;
                // No empty space is left below the last item while items above it are hidden.
                while (topIndex > 0 && HeightOf(gfx, topIndex - 1, items.Count - 1) <= ListHeight)
                    topIndex--;
            }

            Invalidate();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Enter:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            Keys key = e.KeyCode;
            // Keypad digits come as the digit keys on the phone.
            if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
                key = key - Keys.NumPad0 + Keys.D0;

            switch (key)
            {
                case Keys.Up:
                    SelectItem(selectedIndex - 1);
                    break;
                case Keys.Down:
                    SelectItem(selectedIndex + 1);
                    break;
                case Keys.Enter:
                    if (selectedIndex >= 0 && ItemActivated != null)
                        ItemActivated(this, EventArgs.Empty);
                    break;
                case Keys.Right:
                    if (rightKeyPressed != null)
                        rightKeyPressed(this, EventArgs.Empty);
                    break;
                case Keys.Back:
                    if (items.IsMatchingSet)
                        SetFilter(MyContactsCollectionFiltr.FilterType.onKeyMatching, Keys.Back);
                    break;
                default:
                    if (!e.Control && !e.Alt &&
                        ((key >= Keys.D0 && key <= Keys.D9) || (key >= Keys.A && key <= Keys.Z)))
                        SetFilter(MyContactsCollectionFiltr.FilterType.onKeyMatching, key);
                    break;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// A tap selects the item and activates it when the pen is lifted on the same item. A tap
        /// or drag on the alpha bar jumps to the symbol under the pen.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            if (e.X >= ClientSize.Width - alphaBarWidth)
            {
                alphaBarPressed = true;
                AlphaBarJump(e.Y);
            }
            else if ((mouseDownIndex = IndexAt(e.Y)) >= 0)
                SelectItem(mouseDownIndex);
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (alphaBarPressed)
                AlphaBarJump(e.Y);
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (mouseDownIndex >= 0 && mouseDownIndex == selectedIndex && e.X < ClientSize.Width - alphaBarWidth
                && IndexAt(e.Y) == mouseDownIndex && ItemActivated != null)
                ItemActivated(this, EventArgs.Empty);
            mouseDownIndex = -1;
            alphaBarPressed = false;
            base.OnMouseUp(e);
        }

        private void AlphaBarJump(int y)
        {
            int i = y * ALPHA_BAR.Length / Math.Max(1, ClientSize.Height);
            if (i >= 0 && i < ALPHA_BAR.Length)
            {
                int idx = AlphaBarSelector.IdxToSelect(items, ALPHA_BAR[i]);
                if (idx >= 0 && idx != selectedIndex)
                {
                    // The found item is shown at the top.
                    topIndex = idx;
                    SelectItem(idx);
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            if (offScreenBmp != null)
                offScreenBmp.Dispose();
            offScreenBmp = null;
            if (ClientSize.Width > 0 && ClientSize.Height > 0)
                offScreenBmp = new Bitmap(ClientSize.Width, ClientSize.Height);
            // CreateGraphics in the constructor resizes the control before the fonts are measured.
            if (nameHeight > 0)
                SelectItem(selectedIndex);
            base.OnResize(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Everything is drawn in OnPaint.
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (offScreenBmp == null)
                return;

            using (Graphics gfx = Graphics.FromImage(offScreenBmp))
            {
                Rectangle cr = ClientRectangle;
                int width = cr.Width - alphaBarWidth;
                gfx.GradientFill(cr, SahColorScheme.leftGenGrad, SahColorScheme.rightGenGrad, Win32GDI.FillDirection.LeftToRight);

                if (items.Count == 0)
                {
                    string txt = items.IsAnyFilterSet ?
                        Program.lang.noContactForFil + "\n\n" + Program.lang.pressBackKey : Program.lang.contactListEmpty;
                    Rectangle rt = new Rectangle(0, 0, width, ListHeight);
                    rt.Inflate(-4 * DRAW_OFFSET, -4 * DRAW_OFFSET);
                    gfx.DrawString(txt, fontName, new SolidBrush(SahColorScheme.contactNameText), rt, Program.drawFormatCenter);
                }

                for (int i = topIndex, y = 0; i < items.Count && y < ListHeight; i++)
                {
                    int h = ItemHeight(gfx, i);
                    DrawItem(gfx, items[i], i == selectedIndex, new Rectangle(0, y, width, h));
                    y += h;
                }

                if (items.IsMatchingSet)
                {
                    Rectangle rf = new Rectangle(0, ListHeight, width, cr.Height - ListHeight);
                    gfx.FillRectangle(new SolidBrush(SahColorScheme.matchBlock), rf);
                    gfx.DrawString(Program.lang.filter + ": " + items.FilterKeysStr, fontSmall, new SolidBrush(Color.Black),
                        rf.X + DRAW_OFFSET, rf.Y + DRAW_OFFSET);
                }

                DrawAlphaBar(gfx, new Rectangle(width, 0, alphaBarWidth, cr.Height));
            }
            e.Graphics.DrawImage(offScreenBmp, 0, 0);
        }

        /// <summary>
        /// A new-message count badge and the name on the first line, with the received and sent
        /// counts as bars on the right, relative to the largest counts of all contacts. The
        /// history is below when showContactHistory is on.
        /// </summary>
        private void DrawItem(Graphics gfx, MyContact mc, bool selected, Rectangle r)
        {
            Color textColor = selected ? SahColorScheme.contactExtNameText : SahColorScheme.contactNameText;
            Brush textBrush = new SolidBrush(textColor);

            if (selected)
                gfx.GradientFill(r, SahColorScheme.contactStartGrad, SahColorScheme.contactEndGrad, Win32GDI.FillDirection.LeftToRight);
            gfx.DrawLine(new Pen(SahColorScheme.contactSeperator), r.X, r.Bottom - 1, r.Right, r.Bottom - 1);

            int x = r.X + DRAW_OFFSET;
            int y = r.Y + DRAW_OFFSET;

            if (mc.folders.newCount > 0)
            {
                string n = mc.folders.newCount.ToString();
                Rectangle rb = new Rectangle(x, y, (int)gfx.MeasureString(n, fontSmallBold).Width + 2 * DRAW_OFFSET, nameHeight);
                gfx.FillRectangle(new SolidBrush(SahColorScheme.contactBarInBkg), rb);
                gfx.DrawString(n, fontSmallBold, new SolidBrush(SahColorScheme.contactBarInText), rb, Program.drawFormatCenter);
                x = rb.Right + DRAW_OFFSET;
            }

            AppMessFolders maxs = items.AppMessFoldersMaxs;
            int right = r.Right - 2 * (barWidth + DRAW_OFFSET);
            DrawCountBar(gfx, new Rectangle(right, y, barWidth, nameHeight),
                mc.folders.receivedCount + mc.folders.newCount, maxs.receivedCount + maxs.newCount,
                SahColorScheme.contactBarInBkg, SahColorScheme.contactBarInBkgGrayed, SahColorScheme.contactBarInText);
            DrawCountBar(gfx, new Rectangle(right + barWidth + DRAW_OFFSET, y, barWidth, nameHeight),
                mc.folders.sentItemsCount + mc.folders.unsentCount + mc.folders.draftsCount,
                maxs.sentItemsCount + maxs.unsentCount + maxs.draftsCount,
                SahColorScheme.contactBarOutBkg, SahColorScheme.contactBarOutBkgGrayed, SahColorScheme.contactBarOutText);

            Font font = mc.folders.newCount > 0 ? fontNameNew : fontName;
            RectangleF rn = new RectangleF(x, y, right - DRAW_OFFSET - x, nameHeight);
            if (items.IsMatchingSet && mc.matchVector != null)
                KeyMatch.DrawMatchedString(gfx, mc.Name, mc.matchVector, font, textBrush, new SolidBrush(Color.Black),
                    new SolidBrush(SahColorScheme.matchBlock), rn);
            else
                gfx.DrawString(mc.Name, font, textBrush, rn);

            if (GlobalOptions.showContactHistory)
                gfx.DrawString(HistorySentence(mc), fontSmall, textBrush,
                    new RectangleF(r.X + DRAW_OFFSET, y + nameHeight, r.Width - 2 * DRAW_OFFSET, r.Bottom - y - nameHeight));
        }

        private static void DrawCountBar(Graphics gfx, Rectangle r, int count, int max, Color bkg, Color grayed, Color text)
        {
            gfx.FillRectangle(new SolidBrush(grayed), r);
            if (max > 0)
                gfx.FillRectangle(new SolidBrush(bkg), r.X, r.Y, r.Width * count / max, r.Height);
            gfx.DrawString(count.ToString(), fontSmall, new SolidBrush(text), r, Program.drawFormatCenter);
        }

        private void DrawAlphaBar(Graphics gfx, Rectangle r)
        {
            Brush brush = new SolidBrush(SahColorScheme.contactNameText);
            for (int i = 0; i < ALPHA_BAR.Length; i++)
            {
                RectangleF rs = new RectangleF(r.X, r.Y + (float)r.Height * i / ALPHA_BAR.Length, r.Width, (float)r.Height / ALPHA_BAR.Length);
                gfx.DrawString(ALPHA_BAR[i].ToString(), fontAlpha, brush, rs, Program.drawFormatCenter);
            }
        }

        /// <summary>
        /// For example: "you've sent 3 and got 5 txt. msg. (last yesterday at 10:20), last talk
        /// 2 days ago, on Monday, you've missed call".
        /// </summary>
        private static string HistorySentence(MyContact mc)
        {
            LocalString lang = Program.lang;
            CallHistorySummary calls = new CallHistorySummary();
            DateTime lastSent = DateTime.MinValue;
            DateTime lastGot = DateTime.MinValue;

            foreach (MessageOrCall moc in mc.MocList)
            {
                if (moc.MOCType == (byte)MessageOrCall.MocType.CALL)
                {
                    CallDetails call = (CallDetails)moc.SysObject;
                    calls.Increament(CallHistorySummary.GetCallType(call));
                    if (CallHistorySummary.IsTalk(call) && call.StartTime > calls.lastTalkDT)
                        calls.lastTalkDT = call.StartTime;
                }
                else if (moc.AppMessFolderType == AppMessType.SENT)
                {
                    if (moc.DateAndTime > lastSent)
                        lastSent = moc.DateAndTime;
                }
                else if (moc.AppMessFolderType == AppMessType.RECEIVED || moc.AppMessFolderType == AppMessType.NEW_RECEIVED)
                {
                    if (moc.DateAndTime > lastGot)
                        lastGot = moc.DateAndTime;
                }
            }

            int sent = mc.folders.sentItemsCount;
            int got = mc.folders.receivedCount + mc.folders.newCount;
            string s;
            if (sent > 0 && got > 0)
            {
                if (lastGot > lastSent)
                    s = string.Format(lang.histSentence1, sent, got, TimeAgo(lastGot));
                else
                    s = string.Format(lang.histSentence2, sent, TimeAgo(lastSent), got);
            }
            else if (got > 0)
                s = string.Format(lang.histSentence3, got) + " (" + lang.last + " " + TimeAgo(lastGot) + ")";
            else if (sent > 0)
                s = string.Format(lang.histSentence4, sent) + " (" + lang.last + " " + TimeAgo(lastSent) + ")";
            else
                s = lang.noMessage;

            int failed = calls.tryOutgoing + calls.shortOutgoing;
            if (calls.talkIncoming + calls.talkOutgoing > 0)
                s += ", " + lang.lastTalk + " " + TimeAgo(calls.lastTalkDT);
            else if (calls.missed + failed == 0)
                s += ", " + lang.noRegisteredTalk;

            if (calls.missed == 1)
                s += ", " + lang.youMissedCall;
            else if (calls.missed > 1)
                s += ", " + string.Format(lang.youMissedCalls, calls.missed);

            if (failed > 0)
                s += ", " + lang.youCouldntConn + " " +
                    (failed == 1 ? lang.once : failed == 2 ? lang.twice : failed + " " + lang.times);
            return s;
        }

        /// <summary>
        /// "a moment ago", "25m ago", "3h ago at 10:20", "yesterday at 10:20", "2 days ago, on
        /// Monday" or "12 days ago".
        /// </summary>
        private static string TimeAgo(DateTime dt)
        {
            LocalString lang = Program.lang;
            TimeSpan ts = DateTime.Now - dt;
            int days = (DateTime.Today - dt.Date).Days;

            if (ts.TotalMinutes < 1)
                return lang.aMomentAgo;
            if (ts.TotalHours < 1)
                return string.Format(lang.timeAgo, ts.Minutes + "m ");
            if (days == 0)
                return string.Format(lang.timeAgoAt, ts.Hours + "h ", dt.ToString("t"));
            if (days == 1)
                return string.Format(lang.yesterdayAt, dt.ToString("t"));
            if (days < 7)
                return string.Format(lang.daysAgoOnWeekday, days, dt.ToString("dddd"));
            return string.Format(lang.daysAgoOnDate, days);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MyContactCollection.SortUpdated -= new EventHandler(OnSortUpdated);
                SahColorScheme.colorChangeEvent -= new ColorChangeHandler(Invalidate);
                if (offScreenBmp != null)
                {
                    offScreenBmp.Dispose();
                    offScreenBmp = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
