/*
 * Shows a month calendar over a list of messages and calls, marking each day that has SMS entries
 * with a count badge and letting the user pick one of those days with the arrow keys, Return or a
 * tap. Init stores the list, a starting index and a background bitmap, then SetMonth scans outward
 * from that index for the run of entries in the same month, counts SMS per day and lays the days
 * out in a Monday-first grid. OnPaint renders through Draw, which also rebuilds the list of tap
 * areas, so mouse handling only sees what was last painted. Month changes jump to the nearest
 * earlier or later SMS entry outside the current run and repeat SetMonth. Choosing a day raises
 * DaySelected with the chosen DateTime as sender and asks the parent ConversationForm to hide the
 * calendar; End releases the list and the bitmap.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Win32;
using Gfx;
using ColorManagement;

namespace BetterSMS {
	public class MessageCalendarCtrl : Control
	{

        /// <summary>
        /// Raised on Return or on a tap on a day; the sender argument is the boxed DateTime of the
        /// chosen day, not this control.
        /// </summary>
        public event EventHandler DaySelected;

        // Initialize the static resources.
        static MessageCalendarCtrl()
        {
            // Fonts and brushes made here are static and shared by every instance; only the two
            // highlight brushes are created per instance.
            boldFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
            font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Regular);
            smallFont = new Font(FontFamily.GenericSansSerif, 7, FontStyle.Regular);
            dayRectBrush = new SolidBrush(Color.White);
            dayTxtBrush = new SolidBrush(Color.Black);
            dayTxtBrushDisable = new SolidBrush(Color.DimGray);
            dayHeaderTxtBrush = new SolidBrush(Color.White);
            // The month arrows reuse the header text brush, so both draw in white.
            headerSymboltBrush = dayHeaderTxtBrush;
            // Margins are doubled on high-DPI screens and are the same on both axes.
            MARGIN_X = Program.isHiDpi ? 2 : 1;
            MARGIN_Y = MARGIN_X;
        }

        // Instance resources.
        private Size DAY_RECT_SIZE;
        /// <summary>
        /// Created in the constructor from the system highlight colours and used only for the
        /// selected day.
        /// </summary>
        private SolidBrush dayRectBrushSel; 
        private SolidBrush dayTxtBrushSel;
        private static Font boldFont, font, smallFont;
        private static SolidBrush dayRectBrush, dayTxtBrush, dayTxtBrushDisable, dayHeaderTxtBrush, headerSymboltBrush;

        // Outer parameters.
        private MessOrCallList mocList;
        /// <summary>
        /// Index in mocList of the entry whose month is on show; SetMonth reads it, and
        /// SetPrevMonth and SetNextMonth move it.
        /// </summary>
        private int mocListIdx;
        /// <summary>
        /// With upperIdx, the inclusive bounds of the contiguous run of entries around mocListIdx
        /// that share its month and year, set by SetMonth.
        /// </summary>
        private int lowerIdx;
        private int upperIdx;

        // Selection variables.
        private int selectedYear;
        private int selectedMonth;
        private int selectedDay;
        /// <summary>
        /// Column (0 = Monday) and row in monthGrid of the selected day, kept in step with
        /// selectedDay by SetMonth and CheckDayForFind.
        /// </summary>
        private int selectedWeekOfMonth;
        private int selectedDayOfWeek;
        /// <summary>
        /// Row index holding the month's last day, from 3 to 5; drawing and the downward search
        /// stop at this row.
        /// </summary>
        private int lastMonthWeek;
        /// <summary>
        /// Cached by SetMonth so the key and tap handlers can decide whether a month change is
        /// possible.
        /// </summary>
        private bool prevMonthExist;
        private bool nextMonthExist;

        // Mouse click info

        struct MouseClickInfo
        {
            /// <summary>
            /// Each hit area records what a tap inside rect does; date is only meaningful for Day,
            /// while the month arrows store DateTime.MinValue.
            /// </summary>
            public enum Command { Day, MonthUp, MonthDown };
            public Rectangle rect;
            public Command command;
            public DateTime date;
            public MouseClickInfo(Rectangle rect, Command command, DateTime date)
            {
                this.rect = rect;
                this.command = command;
                this.date = date;
            }
        }

        // List of mouse hit areas.
        private List<MouseClickInfo> mouseClickInfoList = new List<MouseClickInfo>();

        // Layout
        private static int MARGIN_X;
        private static int MARGIN_Y;
        /// <summary>
        /// Top-left of the 7×8 cell block centred in the control, computed by SizeSet.
        /// </summary>
        private Point innerLocation = new Point();

        /// <summary>
        /// Once passed to Init this bitmap is disposed by End; Draw paints it only when its size
        /// matches the control exactly.
        /// </summary>
        private Bitmap backgroungBmp = null;

        // Count of SMS for every day.
        private int[] smsCount = new int[32];

        // Mounth grid.
        private int[,] monthGrid = new int[7,6];

        // Suppress warning for Dispose declaration.
        private System.ComponentModel.IContainer components;

        // A few shortcuts.
        private int SelectedDay
        {
            get { return selectedDay; }
            set { selectedDay = value; }
        }

        /// <summary>
        /// Walks backward from just before the current run to the nearest SMS entry and shows that
        /// entry's month, so months holding only non-SMS entries are skipped; nothing changes if no
        /// such entry exists.
        /// </summary>
        private void SetPrevMonth()
        {
            for (int lowIdx = lowerIdx - 1; lowIdx >= 0; lowIdx--)
            {
                if (mocList[lowIdx].IsSMS == false) continue;
                mocListIdx = lowIdx;
                SetMonth();
                return;
            }
        }

        /// <summary>
        /// Same as SetPrevMonth, but walks forward from just after the current run.
        /// </summary>
        private void SetNextMonth()
        {
            for (int higherIdx = upperIdx + 1; higherIdx < mocList.Count; higherIdx++)
            {
                if (mocList[higherIdx].IsSMS == false) continue;
                mocListIdx = higherIdx;
                SetMonth();
                return;
            }
        }

        /// <summary>
        /// True when any SMS entry lies before lowerIdx; the scan may run down to index 0.
        /// </summary>
        private bool CheckIfPrevExist()
        {
            int i = lowerIdx - 1;
            while (i >= 0)
            {
                if (mocList[i--].IsSMS) return true;
            }
            return false;
        }

        private bool CheckIfNextExist()
        {
            int i = upperIdx + 1;
            while (i < mocList.Count)
            {
                if (mocList[i++].IsSMS) return true;
            }
            return false;
        }

        /// <summary>
        /// Splits the size into 7 columns and 8 rows (month header, weekday header and up to six
        /// weeks) and centres the block. For example, 240×320 with margin 1 gives 34×40 cells, an
        /// inner block of 240×322 and innerLocation (0, -1), because integer division drops the
        /// remainder while the margins add to it.
        /// </summary>
        public void SizeSet(Size s)
        {
            int height = s.Height / 8;
            int width = s.Width / 7;
            DAY_RECT_SIZE = new Size(width, height);
            Size innerSize = new Size(DAY_RECT_SIZE.Width * 7 + MARGIN_X * 2, DAY_RECT_SIZE.Height * 8 + MARGIN_Y * 2);
            this.Size = s;
            innerLocation = new Point((s.Width - innerSize.Width) / 2, (s.Height - innerSize.Height) / 2);
            this.Location = new Point(0, 0);
        }

        public MessageCalendarCtrl()
        {
            InitializeComponent();
            this.Font = font;
            dayRectBrushSel = new SolidBrush(SystemColors.Highlight);
            dayTxtBrushSel = new SolidBrush(SystemColors.HighlightText);
        }

        /// <summary>
        /// Call this before showing the control. Clearing the tap areas means a tap before the next
        /// paint matches nothing from an earlier month.
        /// </summary>
        public void Init(MessOrCallList mocList, int mocListIdx, Bitmap bmp)
        {
            this.mocList = mocList;
            this.mocListIdx = mocListIdx;
            this.backgroungBmp = bmp;
            mouseClickInfoList.Clear();
            SetMonth();
        }

        /// <summary>
        /// Undoes Init: drops the list, hides the control, disposes the background bitmap and
        /// repaints the parent, which must be a ConversationForm or the cast throws.
        /// </summary>
        public void End()
        {
            this.mocList = null;
            this.Hide();
            // Free bmp;
            if (backgroungBmp != null)
            {
                backgroungBmp.Dispose();
                backgroungBmp = null;
            }
            ((ConversationForm)Parent).Invalidate();
        }

        /// <summary>
        /// Rebuilds all month state from mocListIdx. smsCount is indexed by day of month 1 to 31,
        /// with slot 0 unused. monthGrid is indexed [weekday column, week row], where 0 means no
        /// day. Both are cleared first.
        /// </summary>
        private void SetMonth() // Call when month rised or descend
        {
            // Reset SMS counter array.
            for (int i = 0; i < 32; i++) smsCount[i] = 0;
            // Reset grid.
            for (int j = 0; j < 7; j++)
            {
                for (int j2 = 0; j2 < 6; j2++)
                {
                    monthGrid[j, j2] = 0;
                }
            }
            MessageOrCall messOrCall;
            try
            {
                // If this read throws IndexOutOfRangeException, the method returns with counts and
                // grid cleared and the previous selection left in place.
                messOrCall = mocList[mocListIdx];
            }
            catch (IndexOutOfRangeException)
            {
                return;
            }
            SelectedDay = messOrCall.DateAndTime.Day;
            selectedYear = messOrCall.DateAndTime.Year;
            selectedMonth = messOrCall.DateAndTime.Month;
            // The scans below only extend while neighbouring entries share month and year, so
            // entries of this month that are separated from the run by another month are not
            // counted.
            upperIdx = mocListIdx; lowerIdx = mocListIdx;
            // Count SMS own DayOfMonth
            if (messOrCall.IsSMS) this.smsCount[messOrCall.DateAndTime.Day]++;
            // Find next month items.
            upperIdx++;
            while ((upperIdx < mocList.Count) && (mocList[upperIdx].DateAndTime.Month == selectedMonth) && (mocList[upperIdx].DateAndTime.Year == selectedYear))
            {
                // Count SMS own DayOfMonth
                if (mocList[upperIdx].IsSMS) this.smsCount[mocList[upperIdx].DateAndTime.Day]++;
                upperIdx++;
            }
            // The loop stops one past the last match, so stepping back makes upperIdx inclusive.
            upperIdx--;
            // Find prev month items.
            lowerIdx--;
            while ((lowerIdx >= 0) && (mocList[lowerIdx].DateAndTime.Month == selectedMonth) && (mocList[lowerIdx].DateAndTime.Year == selectedYear))
            {
                if (mocList[lowerIdx].IsSMS) this.smsCount[mocList[lowerIdx].DateAndTime.Day]++;
                lowerIdx--;
            }
            // Likewise, this step makes lowerIdx the first index of the run.
            lowerIdx++;
            // Prepare grid cells.
            int day = 1;
            DateTime date = new DateTime(selectedYear, selectedMonth, day);
            TimeSpan ts = new TimeSpan(1, 0, 0, 0);
            int week = 0;
            int dayOfWeek = (int)date.DayOfWeek;
            // DayOfWeek numbers Sunday as 0; this shift makes Monday column 0 and Sunday column 6.
            if (dayOfWeek == 0) dayOfWeek = 6; else dayOfWeek--; // Monday will be Index 0;
            // Example: a 31-day month starting on a Sunday puts day 1 at column 6 of row 0, days 2
            // to 8 in row 1, and days 30 and 31 in row 5, so lastMonthWeek ends at 5.
            while (date.Month == selectedMonth)
            {
                monthGrid[dayOfWeek, week] = day;
                if (day == SelectedDay)
                {
                    selectedDayOfWeek = dayOfWeek;
                    selectedWeekOfMonth = week;
                }
                lastMonthWeek = week;
                if (dayOfWeek == 6)
                {
                    dayOfWeek = 0;
                    week++;
                }
                else dayOfWeek++;
                day++;
                date += ts;
            }
            // Cached here for the key and mouse handlers. The arrow drawing runs its own checks.
            nextMonthExist = CheckIfNextExist();
            prevMonthExist = CheckIfPrevExist();
        }

        #region DRAW
        /// <summary>
        /// Paints one cell inset by 1 pixel. Days with SMS get bold text and register their tap
        /// area here, so a cell only becomes tappable once it has been drawn; days without SMS are
        /// grey. The selected day uses the highlight brushes whatever its count.
        /// </summary>
        private void DrawDay(Graphics gfx, Point p, bool isSelected, int smsCount, int year, int month, int day)
        {
            RectangleF rect = new RectangleF(p.X + 1, p.Y + 1, DAY_RECT_SIZE.Width - 2, DAY_RECT_SIZE.Height - 2);
            SolidBrush textBrush;
            SolidBrush backGroundBrush;
            Font font;
            // The lower third is kept for the badge; for example, a cell height of 40 gives a rect
            // height of 38 and smsAreaHeight 12, leaving 26 pixels to centre the day number in.
            int smsAreaHeight = (int)rect.Height / 3;
            if (smsCount > 0)
            {
                font = boldFont;
                this.mouseClickInfoList.Add(new MouseClickInfo(Rectangle.Round(rect), MouseClickInfo.Command.Day, new DateTime(year, month, day)));
            }
            else font = this.Font;
            if (isSelected)
            {
                textBrush = dayTxtBrushSel;
                backGroundBrush = dayRectBrushSel;
            }
            else
            {
                if (smsCount > 0)
                {
                    textBrush = dayTxtBrush;
                }
                else
                {
                    textBrush = dayTxtBrushDisable;
                }
                backGroundBrush = dayRectBrush;
            }
            FillRectangleDay(gfx, backGroundBrush, Rectangle.Round(rect));
            if (smsCount > 0)
            {
                SizeF smsTxtSize = gfx.MeasureString(smsCount.ToString(), MessageCalendarCtrl.smallFont);
                SizeF spaceSize = gfx.MeasureString("0", MessageCalendarCtrl.smallFont);
                // The badge sits in the bottom-right corner and is one "0" wider than the count
                // text, as padding.
                RectangleF smsRect = new RectangleF(rect.Right - smsTxtSize.Width - spaceSize.Width, rect.Bottom - smsTxtSize.Height, smsTxtSize.Width + spaceSize.Width, smsTxtSize.Height);
                rect.Height -= smsAreaHeight;
                gfx.DrawString(day.ToString(), font, textBrush, rect, Program.drawFormatCenter);
                using (SolidBrush badge = new SolidBrush(Color.FromArgb(200, 100, 100)))
                    gfx.FillRectangle(badge, Rectangle.Round(smsRect));
                // Nudges the count text one pixel right inside the badge.
                smsRect.X += 1;
                smsRect.Width -= 1;
                gfx.DrawString(smsCount.ToString(), MessageCalendarCtrl.smallFont, textBrush, smsRect, Program.drawFormatCenter);
            }
            else
            {
                gfx.DrawString(day.ToString(), font, textBrush, rect, Program.drawFormatCenter);
            }
        }

        /// <summary>
        /// Fills a header row with two horizontal gradients, grad1 to grad2 on the left half and
        /// grad2 to grad3 on the right, so the colours meet in the middle.
        /// </summary>
        private void DrawHeaderBackground(Graphics gfx, Point p)
        {
            Rectangle rect = new Rectangle(p.X + 1, p.Y, DAY_RECT_SIZE.Width * 7 - 1, DAY_RECT_SIZE.Height - 1);
            int dif = rect.Width / 2;
            GraphicsExtension.GradientFill(gfx, new Rectangle(rect.X, rect.Y, dif, rect.Height), SahColorScheme.sortBarGrad1, SahColorScheme.sortBarGrad2, Win32GDI.FillDirection.LeftToRight);
            GraphicsExtension.GradientFill(gfx, new Rectangle(rect.X + dif, rect.Y, rect.Width - dif - 1, rect.Height), SahColorScheme.sortBarGrad2, SahColorScheme.sortBarGrad3, Win32GDI.FillDirection.LeftToRight);
        }

        /// <summary>
        /// A DateTimeFormatInfo built with no arguments is culture-independent, so the weekday
        /// names come from the invariant culture. They start with Sunday and are rotated one place
        /// so Monday comes first, matching monthGrid's columns.
        /// </summary>
        private void DrawDayHeader(Graphics gfx, Point p)
        {
            DateTimeFormatInfo format = new DateTimeFormatInfo();
            string[] dayNames = format.ShortestDayNames;
            string day0Name = dayNames[0];
            for (int i = 0; i < 6; i++) dayNames[i] = dayNames[i + 1];
            dayNames[6] = day0Name;
            RectangleF dayOfWeekRect = new RectangleF(p.X, p.Y, DAY_RECT_SIZE.Width, DAY_RECT_SIZE.Height - 1);
            DrawHeaderBackground(gfx, p);
            for (int i = 0; i < 7; i++)
            {
                dayOfWeekRect.X = p.X + i * DAY_RECT_SIZE.Width;
                gfx.DrawString(dayNames[i], this.Font, dayHeaderTxtBrush, dayOfWeekRect, Program.drawFormatCenter);
            }
        }

        /// <summary>
        /// The "MMMM" month name follows the current culture, while the weekday row uses invariant
        /// names.
        /// </summary>
        private void DrawMonthYearHeader(Graphics gfx, Point p)
        {
            DateTime theMonth = new DateTime(selectedYear, selectedMonth, 1);
            string str = theMonth.ToString("MMMM") + " " + selectedYear.ToString();
            DrawHeaderBackground(gfx, p);
            RectangleF monthNameRect = new RectangleF(p.X, p.Y, DAY_RECT_SIZE.Width * 7, DAY_RECT_SIZE.Height - 1);
            gfx.DrawString(str, this.Font, dayHeaderTxtBrush, monthNameRect, Program.drawFormatCenter);
        }

        /// <summary>
        /// Only rows up to lastMonthWeek are drawn, and cells holding 0 are skipped, so slots
        /// before day 1 and after the last day show the background.
        /// </summary>
        private void DrawGrid(Graphics gfx, int year, int month, Point leftTop)
        {
            Point monthDayLeftTop = new Point(0, 0);
            for (int i2 = 0; i2 <= this.lastMonthWeek; i2++)
            {
                monthDayLeftTop.Y = leftTop.Y + i2 * DAY_RECT_SIZE.Height;
                for (int i = 0; i < 7; i++)
                {
                    monthDayLeftTop.X = leftTop.X + i * DAY_RECT_SIZE.Width;
                    int day = monthGrid[i, i2];
                    if (day > 0)
                    {
                        DrawDay(gfx, monthDayLeftTop, this.SelectedDay == day, smsCount[day], year, month, day);
                    }
                }
            }
        }
        #endregion
        #region KEYS
        /// <summary>
        /// Accepts a cell only if it holds a day with SMS. On success it moves the selection there
        /// as a side effect and returns the day; otherwise it returns 0 and leaves the selection
        /// unchanged.
        /// </summary>
        private int CheckDayForFind(int dayOfWeek, int weekOfMonth)
        {
            int day = monthGrid[dayOfWeek, weekOfMonth];
            if ((day > 0) && (smsCount[day] > 0))
            {
                selectedWeekOfMonth = weekOfMonth; selectedDayOfWeek = dayOfWeek; SelectedDay = day;
                return day;
            }
            return 0;
        }

        /// <summary>
        /// Searches earlier weeks, nearest first. Within each week it tries the selected column,
        /// then one step left and right, then two, and so on; from Wednesday (column 2) the order
        /// is 2, 1, 3, 0, 4, 5, 6. It returns 0 when no earlier week has an SMS day.
        /// </summary>
        private int FindDayUp(int fromWeekOfMonth)
        {
            int day;
            for (int week = fromWeekOfMonth - 1; week >= 0; week--)
            {
                if ((day = this.CheckDayForFind(this.selectedDayOfWeek, week)) > 0) return day;
                for (int i = 1; i < 7; i++)
                {
                    // Columns outside 0 to 6 are discarded, so the spread keeps going on the side
                    // that still has room.
                    int dayOfWeek = this.selectedDayOfWeek - i;
                    if ((dayOfWeek >= 0) && (dayOfWeek <= 6) && ((day = this.CheckDayForFind(dayOfWeek, week)) > 0)) return day;
                    dayOfWeek = this.selectedDayOfWeek + i;
                    if ((dayOfWeek >= 0) && (dayOfWeek <= 6) && ((day = this.CheckDayForFind(dayOfWeek, week)) > 0)) return day;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same search as FindDayUp, over the later weeks up to lastMonthWeek.
        /// </summary>
        private int FindDayDown(int fromWeekOfMonth)
        {
            int day;
            for (int week = fromWeekOfMonth + 1; week <= this.lastMonthWeek; week++)
            {
                if ((day = this.CheckDayForFind(this.selectedDayOfWeek, week)) > 0) return day;
                for (int i = 1; i < 7; i++)
                {
                    int dayOfWeek = this.selectedDayOfWeek - i;
                    if ((dayOfWeek >= 0) && (dayOfWeek <= 6) && ((day = this.CheckDayForFind(dayOfWeek, week)) > 0)) return day;
                    dayOfWeek = this.selectedDayOfWeek + i;
                    if ((dayOfWeek >= 0) && (dayOfWeek <= 6) && ((day = this.CheckDayForFind(dayOfWeek, week)) > 0)) return day;
                }
            }
            return 0;
        }
        #endregion
        #region SYMBOL
        /// <summary>
        /// Draws an upward triangle at the left of the month header when an earlier SMS exists and
        /// registers it as a tap area. With cell height 40, s is 20: the points (-20,21), (21,21)
        /// and (0,0) are shifted by p.X+30 and p.Y+10, and the tap area is 40×40 starting from the
        /// leftmost point at the header's top.
        /// </summary>
        private void DrawUpSymbol(Graphics gfx, Point p, int width)
        {
            if (CheckIfPrevExist())
            {
                int s = DAY_RECT_SIZE.Height;
                s /= 2;
                Point[] points = { new Point(-s, s + 1), new Point(s + 1, s + 1), new Point(0, 0) };
                for (int i = 0; i < points.Length; i++)
                {
                    points[i].X += p.X + (int)(s * 1.5);
                    points[i].Y += p.Y + s / 2;
                }
                gfx.FillPolygon(headerSymboltBrush, points);
                this.mouseClickInfoList.Add(new MouseClickInfo(new Rectangle(points[0].X, p.Y, s * 2, s * 2), MouseClickInfo.Command.MonthUp, DateTime.MinValue));
            }
        }

        /// <summary>
        /// Downward counterpart of DrawUpSymbol, placed at the right end of the header by measuring
        /// back from p.X + width.
        /// </summary>
        private void DrawDownSymbol(Graphics gfx, Point p, int width)
        {
            if (CheckIfNextExist())
            {
                int s = DAY_RECT_SIZE.Height;
                s /= 2;
                Point[] points = { new Point(-s, 0), new Point(0, s), new Point(s, 0) };
                for (int i = 0; i < points.Length; i++)
                {
                    points[i].X += p.X + width - (int)(s * 1.5);
                    points[i].Y += p.Y + s / 2;
                }
                gfx.FillPolygon(headerSymboltBrush, points);
                this.mouseClickInfoList.Add(new MouseClickInfo(new Rectangle(points[0].X, p.Y, s * 2, s * 2), MouseClickInfo.Command.MonthDown, DateTime.MinValue));
            }
        }
        #endregion

        /// <summary>
        /// Tap areas are cleared before drawing because each drawing step adds its own. The call
        /// order fixes the layout: month row with arrows, then the weekday row, then the weeks,
        /// each one cell high.
        /// </summary>
        private void Draw(Graphics gfxOffscreen)
        {
            if ((backgroungBmp != null) && (backgroungBmp.Width == this.Width) && (backgroungBmp.Height == this.Height))
            {
                gfxOffscreen.DrawImage(backgroungBmp, 0, 0);
            }
            else
            {
                gfxOffscreen.FillRectangle(SystemBrushes.Window, 0, 0, this.Size.Width, this.Size.Height);
            }
            Point currPoint = new Point(MARGIN_X + innerLocation.X, MARGIN_Y + innerLocation.Y);
            mouseClickInfoList.Clear();
            // Draw month name;
            DrawMonthYearHeader(gfxOffscreen, currPoint);
            // Draw "Up" and "Down" symbols
            DrawUpSymbol(gfxOffscreen, currPoint, DAY_RECT_SIZE.Width * 7);
            DrawDownSymbol(gfxOffscreen, currPoint, DAY_RECT_SIZE.Width * 7);
            currPoint.Y += DAY_RECT_SIZE.Height;
            DrawDayHeader(gfxOffscreen, currPoint);
            currPoint.Y += DAY_RECT_SIZE.Height;
            DrawGrid(gfxOffscreen, selectedYear, selectedMonth, currPoint);
        }

        /// <summary>
        /// Draws into a bitmap the size of the control and copies it to the screen in one step; if
        /// creating the bitmap or drawing into it throws, it draws straight onto the screen
        /// instead.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            try
            {
                using (Bitmap bmp = new Bitmap(this.Size.Width, this.Size.Height))
                {
                    using (Graphics offscreenGfx = Graphics.FromImage(bmp))
                    {
                        Draw(offscreenGfx);
                        pe.Graphics.DrawImage(bmp, 0, 0);
                    }
                }
            }
            catch
            {
                Draw(pe.Graphics);
            }
            base.OnPaint(pe);
        }

        /// <summary>
        /// Desktop Windows Forms takes the arrow keys for moving between controls unless the
        /// control asks for them.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            // Keys.Left through Keys.Down are the four consecutive arrow key codes.
            return (keyData >= Keys.Left && keyData <= Keys.Down) || base.IsInputKey(keyData);
        }

        /// <summary>
        /// Up and Down move to the nearest SMS day in another week and change month only when none
        /// is found. A month change selects the day of the entry it lands on. Left and Right stay
        /// within the current week and do not wrap.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Up:
                    if (FindDayUp(this.selectedWeekOfMonth) > 0)
                    {
                        this.Invalidate();
                    }
                    else
                    {
                        if (prevMonthExist)
                        {
                            this.SetPrevMonth();
                            this.Invalidate();
                        }
                    }
                    break;
                case Keys.Down:
                    if (this.FindDayDown(this.selectedWeekOfMonth) > 0)
                    {
                        this.Invalidate();
                    }
                    else
                    {
                        if (nextMonthExist)
                        {
                            this.SetNextMonth();
                            this.Invalidate();
                        }
                    }
                    break;
                case Keys.Left:
                    for (int dayOfWeek = this.selectedDayOfWeek - 1; dayOfWeek >= 0; dayOfWeek--)
                    {
                        if (this.CheckDayForFind(dayOfWeek, this.selectedWeekOfMonth) > 0)
                        {
                            this.Invalidate();
                            break;
                        }
                    }
                    break;
                case Keys.Right:
                    for (int i2 = this.selectedDayOfWeek + 1; i2 < 7; i2++)
                    {
                        if (this.CheckDayForFind(i2, this.selectedWeekOfMonth) > 0)
                        {
                            this.Invalidate();
                            break;
                        }
                    }
                    break;
                case Keys.Return:
                    if (DaySelected != null)
                    {
                        // Raises DaySelected for the current selection, then closes through the
                        // parent, which must be a ConversationForm.
                        DaySelected(new DateTime(selectedYear, selectedMonth, SelectedDay), EventArgs.Empty);
                    }
                    ((this.Parent as ConversationForm)).HideMessageCalendar();
                    break;
                case Keys.Back:
                case Keys.Escape:
                    ((this.Parent as ConversationForm)).HideMessageCalendar();
                    // Only Back and Escape mark the key as handled.
                    e.Handled = true;
                    break;
            }
            base.OnKeyDown(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Don't call base class ! It fills whole screen with default color
            // even if child control is not on top, very ugly.
        }

        /// <summary>
        /// Checks the tap areas from the last paint in order and acts on the first one containing
        /// the point. A day tap repaints that cell as selected straight onto the screen before
        /// raising DaySelected. Passing a count of 0 keeps this redraw from adding another tap
        /// area, and subtracting 1 undoes DrawDay's inset.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            foreach (MouseClickInfo clk in this.mouseClickInfoList)
            {
                if (clk.rect.Contains(e.X, e.Y))
                {
                    switch (clk.command)
                    {
                        case MouseClickInfo.Command.Day:
                            using (Graphics gfx = this.CreateGraphics())
                            {
                                this.DrawDay(gfx, new Point(clk.rect.X - 1, clk.rect.Y - 1), true, 0, clk.date.Year, clk.date.Month, clk.date.Day);
                            }
                            if (DaySelected != null)
                            {
                                DaySelected(clk.date, EventArgs.Empty);
                            }
                            ((this.Parent as ConversationForm)).HideMessageCalendar();
                            break;
                        case MouseClickInfo.Command.MonthUp:
                            if (prevMonthExist)
                            {
                                this.SetPrevMonth();
                                this.Invalidate();
                            }
                            break;
                        case MouseClickInfo.Command.MonthDown:
                            if (nextMonthExist)
                            {
                                this.SetNextMonth();
                                this.Invalidate();
                            }
                            break;
                    }
                    // Stops the search after the first matching area, so overlapping areas never
                    // fire twice.
                    break;
                }
            }
            base.OnMouseDown(e);
        }

        // Utils
        private void FillRectangleDay(Graphics gfx, SolidBrush brush, Rectangle rect)
        {
            // Shades each cell from the brush colour at the top down to a darker shade at the
            // bottom (brightness changed by -20).
            Color col = ColorSpace.ChangeBrightness(brush.Color, -20);
            GraphicsExtension.GradientFill(gfx, rect, brush.Color, col, Win32.Win32GDI.FillDirection.TopToBottom);
        }

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The control starts hidden and outside the tab order.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MessageCalendarCtrl
            // 
            this.TabStop = false;
            this.Visible = false;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
