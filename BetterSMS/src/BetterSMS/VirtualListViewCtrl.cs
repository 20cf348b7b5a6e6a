/*
 * Shows a contact's filtered list of messages and calls as a scrolling control that keeps item
 * views (laid-out items) only for the items in or near the client area. firstVisibleItem and
 * lastVisibleItem bound the range of views currently placed, and each view's LocationY is measured
 * from the client top, so it can be negative or past the bottom. Scrolling, whether from cursor
 * keys or from MoveContent_Scroll, moves those views, prepares views for items coming into sight
 * and disposes views that leave it. The Refresh methods rebuild the whole range around one anchor
 * item through CreateViewsBaseOnItem. Painting goes through an off-screen bitmap, which is shifted
 * on scroll so only the exposed strip is redrawn. ViewsValid is held false during each rebuild;
 * setting it back to true syncs the scrollbar and raises ViewsValidEventHandler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using FenneVo;

namespace BetterSMS
{
    /// <summary>
    /// Derived classes get the hooks OnSelectedIndexChange, OverlaySavePaint and OverlayRestore,
    /// and drive the list through the protected cursor, scroll and Refresh methods.
    /// </summary>
    public abstract class VirtualListViewCtrl : Control
    {
        /// <summary>
        /// Inclusive range of item indices whose views are placed on screen; both ends are changed
        /// together with the views they bound.
        /// </summary>
        protected int firstVisibleItem;
        protected int lastVisibleItem;

        /// <summary>
        /// While false, painting draws only background and ItemOfPoint finds nothing, so half-built
        /// views are never used.
        /// </summary>
        bool viewsValid = false;
        /// <summary>
        /// Setting true calls UpdateScrollBar and raises ViewsValidEventHandler, even when the
        /// value was already true; setting false only stores the flag.
        /// </summary>
        protected bool ViewsValid
        {
            get { return viewsValid; }
            set
            {
                viewsValid = value;
                if (value)
                {
                    UpdateScrollBar();
                    if (ViewsValidEventHandler != null)
                        ViewsValidEventHandler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Back buffer of clientWidth by client height, recreated on every real resize.
        /// </summary>
        Bitmap offScreenBmp;

        protected VScrollBarExt vscroll;
        /// <summary>
        /// Width of either the system scrollbar or the custom thumb; the scrollbar bounds are set
        /// in OnResize.
        /// </summary>
        protected int vscrollWidth = 0;
        int clientWidth;
        /// <summary>
        /// Height of one body-text line: the step for keyboard scrolling, and the minimum visible
        /// height for an item or link to count as visible.
        /// </summary>
        int scrollStep;

        /// <summary>
        /// -1 means no selection.
        /// </summary>
        protected int selectedIndex = -1;
        /// <summary>
        /// Starts at 0x0, so the first real resize always takes the width-changed path that creates
        /// cip.
        /// </summary>
        private Size previousClientSize = new Size(0,0);

        public MyContact myContact;
        /// <summary>
        /// Index of the highlighted link inside the selected item, -1 for none; cleared whenever
        /// the selection changes.
        /// </summary>
        protected int linkSelected = -1;

        /// <summary>
        /// While true, SelectedIndex changes do not call OnSelectedIndexChange.
        /// </summary>
        bool unreadSuppress = false;

        /// <summary>
        /// Layout parameters handed to every PrepareItemToView call; assigned only when the client
        /// width changes.
        /// </summary>
        protected ConversationItemParams cip;

        /// <summary>
        /// myContact must be set first because CreateVScrollBar and ResetListToStartPos read Items.
        /// The last item is selected here, but no view is built until a resize or refresh does it.
        /// </summary>
        protected VirtualListViewCtrl(MyContact myContact)
        {
            this.myContact = myContact;
            using (Graphics g = this.CreateGraphics())
                scrollStep = MultiLineBase.MeasureLineHeight(g, ConversationItem.fontBody);
            CreateVScrollBar();
            ResetListToStartPos();
        }

        /// <summary>
        /// Width left for items, excluding the scrollbar only when the system scrollbar is used.
        /// </summary>
        public int ClientWidth
        { get { return clientWidth; } }

        /// <summary>
        /// Read through myContact on every access; all indices in this class refer to this list.
        /// </summary>
        public MessOrCallList Items { get { return myContact.MocListFiltered; } }

        /// <summary>
        /// No range check is done here, so callers clamp the value themselves. A change clears the
        /// link highlight, calls OnSelectedIndexChange with the index being left, stores the new
        /// index and raises SelectedIndexChanged. Assigning the current value does nothing.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex != value)
                {
                    linkSelected = -1;
                    if (!unreadSuppress)
                        OnSelectedIndexChange(selectedIndex);
                    selectedIndex = value;

                    if (SelectedIndexChanged != null)
                        SelectedIndexChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Write-only version of SelectedIndex that always calls OnSelectedIndexChange, whatever
        /// unreadSuppress holds.
        /// </summary>
        private int SelectedIndexFromSB
        {
            set
            {
                if (selectedIndex != value)
                {
                    linkSelected = -1;
                    OnSelectedIndexChange(selectedIndex);
                    selectedIndex = value;

                    if (SelectedIndexChanged != null)
                        SelectedIndexChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// One scrollbar unit is one item, so Maximum is Count - 1 (which is -1 for an empty list).
        /// LargeChange starts at 1 and is later set to the number of visible items.
        /// </summary>
        void CreateVScrollBar()
        {
            vscroll = new VScrollBarExt(GlobalOptions.conversSysScrollbar);
            if (GlobalOptions.conversSysScrollbar)
            {
                vscrollWidth = Metrics.GetSystemMetrics(
                            Metrics.SystemMetrics.SM_CXVSCROLL);
            }
            else vscrollWidth = VScrollBarExt.THUMB_VIS_WIDTH;

            vscroll.Parent = this;
            vscroll.Visible = true;
            vscroll.Enabled = true;
            vscroll.SmallChange = 0;
            vscroll.LargeChange = 1;
            vscroll.Minimum = 0;
            vscroll.Maximum = Items.Count - 1;
        }

        /// <summary>
        /// Sets Maximum to Count - 1, LargeChange to the number of visible items (capped at Count)
        /// and Value to firstVisibleItem. Example: 50 items with items 10 to 14 visible give
        /// Maximum 49, LargeChange 5 and Value 10. Each property is written only when it differs.
        /// </summary>
        void UpdateScrollBar()
        {
            int count = Items.Count;
            if (vscroll.Maximum != count - 1)
                vscroll.Maximum = count - 1;
            int newLargeChange = lastVisibleItem - firstVisibleItem + 1;
            if (count > newLargeChange)
            {
                if (vscroll.LargeChange != newLargeChange)
                    vscroll.LargeChange = newLargeChange;
            }
            else if (vscroll.LargeChange != count)
                vscroll.LargeChange = count;

            if (vscroll.Value != firstVisibleItem)
                vscroll.Value = firstVisibleItem;
        }

        /// <summary>
        /// Scans only the visible views. A view matches when its top is at or above p.Y and its
        /// bottom is below it. Returns -1 if nothing matches or views are being rebuilt.
        /// </summary>
        protected int ItemOfPoint(Point p)
        {
            if (Items.Count > 0 && ViewsValid)
                for (int i = firstVisibleItem; i <= lastVisibleItem; i++)
                    if (Items[i].View.LocationY <= p.Y && Items[i].View.Bottom > p.Y)
                        return i;

            return -1;
        }

        /// <summary>
        /// A link can span several rectangles, so they are united, moved into client coordinates
        /// and clipped. Example: a union from item-relative y 100 to 130, in an item at LocationY
        /// -110, clips to client y 0 to 20; with scrollStep 16 that height of 20 counts as visible.
        /// A link with no overlap clips to an empty rectangle and returns false.
        /// </summary>
        bool IsLinkVisible(ConversationItem item, int linkAboutToSelect)
        {
            using (Graphics gfx = CreateGraphics())
            {
                List<Rectangle> recs = item.GetLinksRectangles(gfx, linkAboutToSelect);
                if (recs.Count > 0)
                {
                    Rectangle rec = recs[0];
                    for (int i = 1; i < recs.Count; i++)
                        rec = Rectangle.Union(rec, recs[i]);
                    rec.Offset(0, item.LocationY);
                    rec.Intersect(ClientRectangle);

                    if (rec.Height >= scrollStep)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true, so the caller does nothing more for this key press, when the selection is
        /// not a prepared visible item. In that case a selection outside the range is snapped to
        /// the nearest end of the range.
        /// </summary>
        bool MoveCursorSelectedSetup()
        {
            if (!SelectedInView)
            {
                if (SelectedIndex > lastVisibleItem)
                    SelectedIndex = lastVisibleItem;
                else if (SelectedIndex < firstVisibleItem)
                    SelectedIndex = firstVisibleItem;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Repeats single steps until the selection rests on a selectable item or on the last item.
        /// ViewsValid stays false meanwhile, so the scrollbar is synced once at the end.
        /// </summary>
        protected void MoveCursorDown()
        {
            if (!SelectedValid || !ViewsValid) return;

            ViewsValid = false;
            do
            {
                MoveCursorDownSub();
            }
            while (SelectedValid && SelectedIndex != Items.Count - 1 &&
                !Items[SelectedIndex].IsSelectable);
            ViewsValid = true;
        }

        /// <summary>
        /// Order of a step: move to the next visible link of the selected item; otherwise scroll
        /// the last item into view, select the next item if it is visible enough, or scroll down by
        /// scrollStep and then try selecting it.
        /// </summary>
        private void MoveCursorDownSub()
        {
            if (MoveCursorSelectedSetup()) return;
            int offset;
            int tmpOffset;
            int i;
            Graphics gfx;
            int newItemLocationY;

            if (Items[SelectedIndex].LinksCount > 0)
            {
                int linkToBeSelected = -1;
                if (linkSelected == -1) // nothing selected
                    linkToBeSelected = 0; // => select first
                else // already selected
                    if (linkSelected < Items[SelectedIndex].LinksCount - 1)
                        linkToBeSelected = linkSelected + 1; // select next
                    else
                        goto AfterLinkSelect;

                if (IsLinkVisible(Items[SelectedIndex].View, linkToBeSelected))
                {
                    linkSelected = linkToBeSelected;
                    Invalidate(Items[SelectedIndex].View.Bounds);
                    return;
                }
            }
        AfterLinkSelect:

            if (SelectedIndex == Items.Count - 1) // last index
            {
                // Height of the last item still hidden below the client bottom. Example: bottom
                // 530 in a 500-pixel client gives 30, so the move is min(30, 16) = 16.
                tmpOffset = Items[SelectedIndex].View.Bottom - ClientSize.Height;
                if (tmpOffset > 0)  // scroll to see the rest
                {
                    offset = tmpOffset < scrollStep ? tmpOffset : scrollStep;
                    // Views scrolled fully above the top are disposed, and firstVisibleItem
                    // advances past them.
                    for (i = firstVisibleItem; i <= lastVisibleItem; i++)
                    {
                        Items[i].View.MoveUp(offset);
                        if (DisposeInvisibleItemView(Items[i]))
                            firstVisibleItem++;
                    }
                }
            }
            else // not last item
            {
                // The next item counts as visible when it lies entirely in the client area or at
                // least one text line of it shows at the bottom.
                if (SelectedIndex < lastVisibleItem) // select visible item
                    if (Items[SelectedIndex + 1].View.Bottom <= ClientSize.Height ||
                        Items[SelectedIndex + 1].View.LocationY + scrollStep <=
                        ClientSize.Height)
                    {
                        SelectedIndex++;
                        return;
                    }
                // else: select invisible item below content
                // scroll, situate for creation of new items
                tmpOffset = Items[lastVisibleItem].View.Bottom - scrollStep;
                using (gfx = CreateGraphics())
                    for (i = lastVisibleItem + 1; i < Items.Count &&
                        tmpOffset < ClientSize.Height; i++) // preparation for new items creation
                    {
                        Items[i].PrepareItemToView(gfx, cip, myContact);
                        tmpOffset += Items[i].View.Height;
                        lastVisibleItem = i;
                    }

                // creation of new items
                if (ClientSize.Height > tmpOffset)
                    offset = scrollStep - ClientSize.Height + tmpOffset;
                else
                    offset = scrollStep;

                // offset is scrollStep unless the list runs out first; then it is only enough to
                // bring the last bottom to the client bottom. Example: height 300 and tmpOffset
                // 290 give 16 - 300 + 290 = 6.
                newItemLocationY = Items[firstVisibleItem].View.LocationY - offset;

                // Lays all visible views end to end from the shifted top, which also places the
                // newly prepared ones, and drops views now above the client.
                for (i = firstVisibleItem; i <= lastVisibleItem; i++)
                {
                    Items[i].View.LocationY = newItemLocationY;
                    newItemLocationY = Items[i].View.Bottom;

                    if (DisposeInvisibleItemView(Items[i]))
                        firstVisibleItem++;
                }
                // select visible item
                if (Items[SelectedIndex + 1].IsToViewPrepared)
                    if (Items[SelectedIndex + 1].View.Bottom <= ClientSize.Height ||
                        Items[SelectedIndex + 1].View.LocationY + scrollStep <=
                        ClientSize.Height)
                        SelectedIndex++;
            }
        }

        /// <summary>
        /// After the loop, a non-selectable item 0 would trap the cursor at the top, so the cursor
        /// moves down once when there is anything below it.
        /// </summary>
        protected void MoveCursorUp()
        {
            if (!SelectedValid || !ViewsValid) return;

            ViewsValid = false;
            do
            {
                MoveCursorUpSub();
            } while ((SelectedValid && SelectedIndex != 0 &&
                !Items[SelectedIndex].IsSelectable));
            ViewsValid = true;

            if (SelectedIndex == 0 && // catch the case if item 0 si not selectable
                (!Items[SelectedIndex].IsSelectable) && Items.Count > 1)
                MoveCursorDown();
        }

        /// <summary>
        /// Mirrors MoveCursorDownSub: links are walked from the last to the first, and the content
        /// scrolls down to reveal earlier items.
        /// </summary>
        private void MoveCursorUpSub()
        {
            if (MoveCursorSelectedSetup()) return;
            int offset;
            int tmpOffset;
            int i;

            if (Items[SelectedIndex].LinksCount > 0)
            {
                int linkToBeSelected = -1;
                // Coming from below, the first link reached is the item's last link.
                if (linkSelected == -1) // nothing selected
                    linkToBeSelected = Items[SelectedIndex].LinksCount - 1; // => select last
                else // already selected
                    if (linkSelected > 0)
                        linkToBeSelected = linkSelected - 1; // select previous
                    else
                        goto AfterLinkSelect;

                if (IsLinkVisible(Items[SelectedIndex].View, linkToBeSelected))
                {
                    linkSelected = linkToBeSelected;
                    Invalidate(Items[SelectedIndex].View.Bounds);
                    return;
                }
            }
        AfterLinkSelect:

            if (SelectedIndex == 0) // first index
            {
                // Item 0's top is above the client, so content moves down by at most scrollStep
                // until that top reaches 0.
                if (Items[SelectedIndex].View.LocationY < 0)
                {
                    // scroll back/down to see the beginning of content
                    offset = -Items[SelectedIndex].View.LocationY < scrollStep ?
                        -Items[SelectedIndex].View.LocationY : scrollStep;
                    // Walks bottom-up, disposing views pushed below the client and shrinking
                    // lastVisibleItem.
                    for (i = lastVisibleItem; i >= firstVisibleItem; i--)
                    {
                        Items[i].View.MoveDown(offset);
                        if (DisposeInvisibleItemView(Items[i]))
                            lastVisibleItem--;
                    }
                }
            }
            else
            {
                // not first index
                if (SelectedIndex > firstVisibleItem)
                    if (Items[SelectedIndex - 1].View.LocationY >= 0 ||
                        Items[SelectedIndex - 1].View.Bottom - scrollStep >= 0)
                    {
                        // The previous item has its top inside the client area, or at least one
                        // text line of it shows.
                        SelectedIndex--;
                        return;
                    }
                // else: select invisible item above content
                // scroll, situate for creation of new items

                tmpOffset = Items[firstVisibleItem].View.LocationY + scrollStep;

                // tmpOffset is where the top of content will be after one step down. Earlier items
                // are prepared until that space above 0 is filled.
                using (Graphics gfx = CreateGraphics())
                    for (i = firstVisibleItem - 1; i >= 0 && tmpOffset > 0; i--)
                    {
                        Items[i].PrepareItemToView(gfx, cip, myContact);
                        tmpOffset -= Items[i].View.Height;
                        firstVisibleItem = i;
                    }

                // At item 0 with a gap still above, the move shrinks so that item 0's top lands at
                // 0. Example: gap 10 and scrollStep 16 give a 6-pixel move.
                if (tmpOffset > 0)
                    offset = scrollStep - tmpOffset;
                else offset = scrollStep;

                // Relays views bottom-up from the last view's shifted bottom, placing the newly
                // prepared views above.
                int bottom = Items[lastVisibleItem].View.Bottom + offset;
                // creation of new items
                for (i = lastVisibleItem; i >= firstVisibleItem; i--)
                {
                    bottom -= Items[i].View.Height;
                    Items[i].View.LocationY = bottom;
                    if (DisposeInvisibleItemView(Items[i]))
                        lastVisibleItem--;
                }

                // Selects the previous item only if its view exists and is now visible enough.
                if (Items[SelectedIndex - 1].IsToViewPrepared)
                    if (Items[SelectedIndex - 1].View.LocationY >= 0 ||
                        Items[SelectedIndex - 1].View.Bottom - scrollStep >= 0)
                        SelectedIndex--;
            }
        }

        /// <summary>
        /// A positive offset moves content down to reveal earlier items; a negative one moves it
        /// up. Returns the distance actually moved after clamping at the list ends, which
        /// OnScrollPaint uses to shift the bitmap.
        /// </summary>
        protected int MoveContent_Scroll(int offset)
        {
            int i;
            int diff = 0;
            Graphics gfx;

            if (Items.Count == 0) return diff;

            ViewsValid = false;

            if (offset > 0)  // content moved down
            {
                // The list start is already at the top, so nothing moves.
                if (firstVisibleItem == 0 && Items[firstVisibleItem].View.LocationY == 0)
                {
                    diff = 0;
                }
                else
                {
                    for (i = firstVisibleItem; i <= lastVisibleItem; i++)
                        Items[i].View.MoveDown(offset);

                    // Fills any gap opened above by stacking earlier items upward.
                    using (gfx = CreateGraphics())
                        while (firstVisibleItem > 0 &&
                            Items[firstVisibleItem].View.LocationY > 0)
                        {
                            firstVisibleItem--;
                            Items[firstVisibleItem].PrepareItemToView(gfx, cip, myContact);
                            Items[firstVisibleItem].View.LocationY =
                                Items[firstVisibleItem + 1].View.LocationY -
                                Items[firstVisibleItem].View.Height;
                        }

                    // Pulls content back so item 0's top is not below 0. Example: offset 40 with
                    // item 0 at -25 leaves its top at 15, so correction is 15 and 25 is returned.
                    int correction = Items[firstVisibleItem].View.LocationY > 0 ?
                        Items[firstVisibleItem].View.LocationY : 0;
                    // Bottom-up, so views pushed below the client are dropped from the end of the
                    // range.
                    for (i = lastVisibleItem; i >= firstVisibleItem; i--)
                    {
                        Items[i].View.MoveUp(correction);
                        if (DisposeInvisibleItemView(Items[i]))
                            lastVisibleItem--;
                    }

                    diff = offset - correction;
                }
            }
            else if (Items.Count > 0)
            {
                // offset = negative length = scroll down
                if (Items[lastVisibleItem].View.Bottom < ClientSize.Height)
                {
                    diff = 0;
                }
                else
                {
                    // offset is negative here, so MoveDown moves the views up.
                    for (i = firstVisibleItem; i <= lastVisibleItem; i++)
                        Items[i].View.MoveDown(offset);
                    // Appends following items while their bottoms leave the client area unfilled.
                    using (gfx = CreateGraphics())
                        while (lastVisibleItem < Items.Count - 1 &&
                            Items[lastVisibleItem].View.Bottom < ClientSize.Height)
                        {
                            lastVisibleItem++;
                            Items[lastVisibleItem].PrepareItemToView(gfx, cip, myContact);
                            Items[lastVisibleItem].View.LocationY =
                                Items[lastVisibleItem - 1].View.Bottom;
                        }

                    // At the list end, pulls content down so the last bottom meets the client
                    // bottom. Example: offset -40 takes a bottom of 320 in a 300-pixel client to
                    // 280, giving correction 20 and a return value of -20.
                    int correction = ClientSize.Height - Items[lastVisibleItem].View.Bottom;
                    correction = correction > 0 ? correction : 0;
                    for (i = firstVisibleItem; i <= lastVisibleItem; i++)
                    {
                        Items[i].View.MoveDown(correction);
                        if (DisposeInvisibleItemView(Items[i]))
                            firstVisibleItem++;
                    }

                    diff = offset + correction;
                }
            }

            ViewsValid = true;
            return diff;
        }

        /// <summary>
        /// Called with the index being left, before selectedIndex takes its new value.
        /// </summary>
        protected virtual void OnSelectedIndexChange(int idx) { /* virtual call */ }

        /// <summary>
        /// With tryUp the cursor first moves up, and moves down only if moving up left the
        /// selection unchanged.
        /// </summary>
        void DaySeperatorEscape(bool tryUp)
        {
            if (SelectedValid && !Items[SelectedIndex].IsSelectable)
            {
                int tmp = SelectedIndex;
                if (tryUp)
                {
                    MoveCursorUp();
                    if (tmp == SelectedIndex)
                        MoveCursorDown();
                }
                else
                    MoveCursorDown();
            }
        }

        void ReplyBarEscape()
        {
            // Moves the selection off a reply-bar item.
            if (SelectedValid && Items[SelectedIndex].MOCType == MessageOrCall.SMSReplyBar)
                MoveCursorUp();
        }

        /// <summary>
        /// Fills the clip area with the background, then draws each prepared visible view that
        /// meets it. The item highlight appears only when the control has focus, but the selected
        /// link index is passed either way.
        /// </summary>
        private void PaintCreateBackscreenImage(Graphics offScreenGraphics,
                                                Rectangle clipRgn)
        {
            if (clipRgn.Height == 0) return;
            using (SolidBrush background = new SolidBrush(SahColorScheme.conversBackground))
                offScreenGraphics.FillRectangle(background, clipRgn);

            if (Items.Count != 0 && ViewsValid)
            {
                MessageOrCall moc;
                Rectangle mocClientRec;
                for (int i = firstVisibleItem; i <= lastVisibleItem; i++)
                {
                    moc = Items[i];
                    if (moc.IsToViewPrepared)
                    {
                        mocClientRec = new Rectangle(0, moc.View.LocationY,
                            clientWidth, moc.View.Height);

                        if (mocClientRec.IntersectsWith(clipRgn))
                            moc.View.Draw(offScreenGraphics, i == SelectedIndex && Focused,
                                i == SelectedIndex ? linkSelected : -1);
                    }
                }
            }
        }

        /// <summary>
        /// Used after MoveContent_Scroll. Shifts the existing buffer image by offset, redraws only
        /// the exposed strip and sends the result to the screen. Example: offset 20 copies rows 0
        /// to H-20 down to 20 to H and repaints rows 0 to 20. An offset of 0 gives an empty strip,
        /// which is not repainted.
        /// </summary>
        public void OnScrollPaint(int offset)
        {
            using (Graphics offScreenGraphics = Graphics.FromImage(offScreenBmp))
            {
                Rectangle source, target, clipRgn;
                if (offset > 0)     // content moved down
                {
                    source = new Rectangle(0, 0, clientWidth, ClientSize.Height - offset);
                    target = new Rectangle(0, offset, clientWidth, ClientSize.Height - offset);
                    clipRgn = new Rectangle(0, 0, clientWidth, offset);
                }
                else                // content moved up
                {
                    source = new Rectangle(0, -offset, clientWidth, ClientSize.Height + offset);
                    target = new Rectangle(0, 0, clientWidth, ClientSize.Height + offset);
                    clipRgn = new Rectangle(0, ClientSize.Height + offset, clientWidth, -offset);
                }

                // The shift must happen before the strip is painted, or the new pixels would be
                // moved too.
                offScreenGraphics.DrawImage(offScreenBmp, target, source, GraphicsUnit.Pixel);

                PaintCreateBackscreenImage(offScreenGraphics, clipRgn);

                // Outside a paint event, so a Graphics for the control is created for the screen
                // copy.
                using (Graphics gfx = CreateGraphics())
                    FinalizeOverlayPaint(gfx, offScreenGraphics);
            }
        }

        /// <summary>
        /// Paints the overlay into the buffer, copies the buffer to screen, then restores the
        /// pixels under the overlay. The buffer is left holding only list content, which the
        /// shifting in OnScrollPaint depends on. When gfxOff is null a temporary Graphics on the
        /// buffer is used.
        /// </summary>
        protected void FinalizeOverlayPaint(Graphics gfxDisplay, Graphics gfxOff)
        {
            if (gfxOff != null)
                OverlaySavePaint(gfxOff, offScreenBmp);
            else
                using (gfxOff = Graphics.FromImage(offScreenBmp))
                    OverlaySavePaint(gfxOff, offScreenBmp);

            gfxDisplay.DrawImage(offScreenBmp, 0, 0);

            OverlayRestore(offScreenBmp);
        }

        /// <summary>
        /// With the system scrollbar set in GlobalOptions, nothing is saved or drawn over the
        /// buffer here.
        /// </summary>
        protected virtual void OverlaySavePaint(Graphics gfx, Bitmap bmp)
        {
            if (!GlobalOptions.conversSysScrollbar)
            {
                vscroll.OverlaySave(bmp, vscroll.Bounds);
                vscroll.OverlayPaint(gfx);
            }
        }

        protected virtual void OverlayRestore(Bitmap bmp)
        {
            if (!GlobalOptions.conversSysScrollbar)
                vscroll.OverlayRestore(bmp);
        }

        /// <summary>
        /// Rebuilds the whole buffer regardless of the invalidated region, then presents it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            using (Graphics offScreenGraphics = Graphics.FromImage(offScreenBmp))
            {
                PaintCreateBackscreenImage(offScreenGraphics,
                    new Rectangle(0, 0, ClientWidth, ClientSize.Height));

                FinalizeOverlayPaint(pe.Graphics, offScreenGraphics);
            }

            base.OnPaint(pe);
        }

        /// <summary>
        /// Desktop Windows Forms takes the arrow keys for moving between controls unless the
        /// control asks for them.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            // Left through Down are consecutive Keys values, so the range covers all four arrow
            // keys.
            return (keyData >= Keys.Left && keyData <= Keys.Down) || base.IsInputKey(keyData);
        }

        /// <summary>
        /// Left empty because OnPaint covers the whole area from the buffer; erasing first would
        /// only cause flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnResize(EventArgs e)
        {
            // Rebuilds only when the client size really changed. Mono already sizes the window
            // (1x1) when the constructor creates it, before the scrollbar exists.
            if(vscroll == null || Items == null || previousClientSize==ClientSize)
            {
                base.OnResize(e);
                return;
            }

            ViewsValid = false; // prevent items from showing

            // The custom scrollbar is drawn over the content, so only the system one narrows the
            // item area; for the custom one, rightDist gives items a right margin instead.
            clientWidth = ClientSize.Width -
                (GlobalOptions.conversSysScrollbar ? vscrollWidth : 0);
            vscroll.Bounds = new Rectangle(ClientSize.Width - vscrollWidth,
                0, vscrollWidth, ClientSize.Height);

            if (offScreenBmp != null)
                offScreenBmp.Dispose();
            // The new buffer starts blank, so it no longer matches the old screen image.
            offScreenBmp = new Bitmap(ClientWidth, ClientSize.Height);
            
            // A width change reflows the items and alters their heights, so cip is rebuilt and the
            // views are regenerated. A height-only change keeps the bottom of the last visible
            // item.
            if (ClientSize.Width != previousClientSize.Width)
            {
                int rightDist = GlobalOptions.conversSysScrollbar ? 0 : vscrollWidth;
    
                cip = new ConversationItemParams(rightDist, clientWidth);
    
                RegenerateOnSizeChange(); // items width ajustement
            }
            else RefreshKeepLastVisible(); // keep the listview bottom in the place

            // Updated only after the rebuild, because RegenerateOnSizeChange and
            // RefreshKeepLastVisible measure from the old height.
            previousClientSize = ClientSize;


            ViewsValid = true;

            base.OnResize(e);
        }

        /// <summary>
        /// Selects the last item without calling OnSelectedIndexChange. firstVisibleItem is left
        /// unchanged. On an empty list both indices become -1.
        /// </summary>
        private void ResetListToStartPos()
        {
            unreadSuppress = true;
            lastVisibleItem = Items.Count - 1;
            SelectedIndex = Items.Count - 1;
            unreadSuppress = false;
        }

        /// <summary>
        /// Returns true for a view that was never prepared, or for one lying wholly below or above
        /// the client; that view is disposed. Callers use true to shrink the visible range at that
        /// end.
        /// </summary>
        bool DisposeInvisibleItemView(MessageOrCall moc)
        {
            if (!moc.IsToViewPrepared)
                return true;

            if (moc.View.LocationY >= ClientSize.Height ||
                moc.View.Bottom <= 0)
            {
                moc.ItemViewDispose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Releases the views of the current visible range only; the range indices keep their
        /// values.
        /// </summary>
        void DisposeVisibleViews()
        {
            for (int i = firstVisibleItem; i <= lastVisibleItem; i++)
                Items[i].ItemViewDispose();
        }

        /// <summary>
        /// Releases the views outside the visible range.
        /// </summary>
        void DisposeInisibleViews()
        {
            for (int i = 0; i < firstVisibleItem; i++)
                Items[i].ItemViewDispose();
            for (int i = lastVisibleItem + 1; i < Items.Count; i++)
                Items[i].ItemViewDispose();
        }

        /// <summary>
        /// Releases the view of every item in the list.
        /// </summary>
        public void DisposeAllViews()
        {
            foreach (MessageOrCall moc in Items)
                moc.ItemViewDispose();
        }

        // the cench of this all: items views creation
        private void CreateViewsBaseOnItem(int item, int offset,
            bool isItemTopRef, bool isClientTopRef)
        {
            // Places the anchor item so its top (isItemTopRef) or bottom lies offset pixels from
            // the client top (isClientTopRef) or bottom. Earlier items are then stacked above it
            // until the top is filled, later ones below it until the bottom is filled, and any gap
            // left under the list end is closed by scrolling down.
            int i;
            Graphics gfx;

            using (gfx = CreateGraphics())
            {
                Items[item].PrepareItemToView(gfx, cip, myContact);

                // Turns a distance from the bottom into a y coordinate; for example 0 becomes
                // ClientSize.Height.
                if (!isClientTopRef)
                    offset = ClientSize.Height - offset;

                // 2 - creation 
                Items[item].View.LocationY = isItemTopRef ? offset : //top
                                                                //bottom
                                                offset - Items[item].View.Height;

                // 2.1 - bottom(above)
                int tmpOffset = Items[item].View.LocationY;
                // Stops after the first item that reaches 0 or above, so i + 1 is the topmost
                // prepared item.
                for (i = item - 1; i >= 0 && tmpOffset > 0; i--)
                {
                    Items[i].PrepareItemToView(gfx, cip, myContact);
                    tmpOffset -= Items[i].View.Height;
                    Items[i].View.LocationY = tmpOffset;
                }
                firstVisibleItem = i + 1;
                // 2.1 - top(bellow)
                lastVisibleItem = item;

                // lastVisibleItem is set to the anchor first, so this shift covers exactly the
                // views prepared so far.
                CorrectCreatedItemPos_ToTop();

                tmpOffset = Items[item].View.Bottom;
                for (i = item + 1; i < Items.Count && tmpOffset < ClientSize.Height; i++)
                {
                    Items[i].PrepareItemToView(gfx, cip, myContact);
                    Items[i].View.LocationY = tmpOffset;
                    tmpOffset += Items[i].View.Height;
                }
                lastVisibleItem = i - 1;
            }

            // The list ended above the client bottom, so content moves down to meet it, clamped at
            // item 0. Example: a last bottom of 260 in a 300-pixel client moves the content 40.
            int tmp = ClientSize.Height - Items[lastVisibleItem].View.Bottom;
            if (tmp > 0)
                MoveContent_Scroll(tmp);
        }

        /// <summary>
        /// If item 0 is placed below the client top, every view moves up so the list starts at 0.
        /// </summary>
        private void CorrectCreatedItemPos_ToTop()
        {
            int tmpOffset = Items[firstVisibleItem].View.LocationY;
            if (firstVisibleItem == 0 && tmpOffset > 0)
                for (int i = firstVisibleItem; i <= lastVisibleItem; i++)
                    Items[i].View.MoveUp(tmpOffset);
        }

        /// <summary>
        /// True when SelectedIndex indexes into Items; -1 and stale indices fail.
        /// </summary>
        private bool SelectedValid
        {
            get { return SelectedIndex >= 0 && SelectedIndex < Items.Count; }
        }

        private bool SelectedInViewRange
        {
            get { return SelectedIndex >= firstVisibleItem && SelectedIndex <= lastVisibleItem; }
        }

        /// <summary>
        /// Also requires a prepared view, so callers can read the selected item's View.
        /// </summary>
        private bool SelectedInView
        {
            get
            {
                return SelectedIndex >= firstVisibleItem &&
                    SelectedIndex <= lastVisibleItem &&
                    Items[SelectedIndex].IsToViewPrepared;
            }
        }

        /// <summary>
        /// Checks only the index, not whether that item has a prepared view.
        /// </summary>
        private bool LastVisibleValid
        {
            get
            {
                return lastVisibleItem >= 0 && lastVisibleItem < Items.Count;
            }
        }

        /// <summary>
        /// Keeps the selected item's top where it was, clamped to 0 so a partly hidden item is
        /// shown from its top.
        /// </summary>
        protected void RefreshKeepStartPosOfSelected()
        {
            if (SelectedValid && SelectedInView)
            {
                int offset = Items[SelectedIndex].View.LocationY;
                if (offset < 0)
                    offset = 0;

                ViewsValid = false;

                DisposeVisibleViews();

                CreateViewsBaseOnItem(SelectedIndex, offset, true, true);

                ViewsValid = true;
                Invalidate();
            }
            else // selected item not valid
                RefreshKeepLastVisible();
        }

        /// <summary>
        /// Keeps the last visible item's overhang below the old bottom. Example: old height 300 and
        /// bottom 330 give offset -30, so its bottom is placed 30 below the new bottom. A last item
        /// ending above the bottom gives 0, which aligns it to the bottom.
        /// </summary>
        protected void RefreshKeepLastVisible()
        {
            if (LastVisibleValid)
            {
                int offset = 0;
                if (Items[lastVisibleItem].IsToViewPrepared)
                    offset = previousClientSize.Height - Items[lastVisibleItem].View.Bottom;
                if (offset > 0)
                    offset = 0;

                ViewsValid = false;

                DisposeVisibleViews();

                CreateViewsBaseOnItem(lastVisibleItem, offset, false, false);

                ViewsValid = true;
                Invalidate();
            }
            else // no valid last visible item
                RefreshToStartPosition();
        }

        /// <summary>
        /// Keeps the selected item's bottom at the same distance from the client top.
        /// </summary>
        protected void RefreshKeepBottomPosOfSelected()
        {
            if (SelectedValid && SelectedInView)
            {
                int offset = Items[SelectedIndex].View.Bottom;

                ViewsValid = false;

                DisposeVisibleViews();

                CreateViewsBaseOnItem(SelectedIndex, offset, false, true);

                ViewsValid = true;
                Invalidate();
            }
            else // selected item not valid
                RefreshKeepLastVisible();
        }

        /// <summary>
        /// Selects the last item and builds views upward from the client bottom.
        /// </summary>
        public void RefreshToStartPosition()
        {
            ViewsValid = false;

            ResetListToStartPos();
            if (Items.Count != 0)
            {
                DisposeAllViews();
                CreateViewsBaseOnItem(lastVisibleItem, 0, false, false);
            }
            ViewsValid = true;
            Invalidate();
        }

        /// <summary>
        /// Selects the item found for the date and builds views with its top at the client top.
        /// </summary>
        public void RefreshToDate(DateTime dt)
        {
            if (Items.Count != 0)
            {
                DisposeVisibleViews();

                int newSelectedItem;
                // Finds the first item on the given date, then from there the first SMS or INTERDAY
                // item; with no match the last item is selected.
                for (newSelectedItem = 0; newSelectedItem < Items.Count &&
                    Items[newSelectedItem].DateAndTime.Date != dt.Date; newSelectedItem++);
                for (; newSelectedItem < Items.Count &&
                    !Items[newSelectedItem].IsSMS &&
                    Items[newSelectedItem].MOCType != MessageOrCall.MOCEnum.INTERDAY; newSelectedItem++);

                ViewsValid = false;
                // No match selects the last item.
                if (newSelectedItem == Items.Count)
                    SelectedIndex = Items.Count - 1;
                else
                    SelectedIndex = newSelectedItem;

                CreateViewsBaseOnItem(SelectedIndex, 0, true, true);
                ViewsValid = true;
                // Moves down off a non-selectable item that the date search may have found.
                DaySeperatorEscape(false);
                Invalidate();
            }
            else // no items
                RefreshToStartPosition();
        }

        /// <summary>
        /// Rebuilds after items are removed. A selection past the end is clamped to the new last
        /// item and marked for no step back; otherwise the selection steps back one after the
        /// rebuild.
        /// </summary>
        protected void RefreshItemRemoved()
        {
            int offset;
            bool remakeVisibles = false;

            ViewsValid = false;

            if (SelectedIndex >= Items.Count)
            {
                SelectedIndex = Items.Count - 1;
                remakeVisibles = true;
            }

            if (SelectedValid && SelectedInView)
            {
                if (Items[SelectedIndex].IsToViewPrepared)
                    offset = Items[SelectedIndex].View.LocationY; // top ref
                else if (SelectedIndex > 0 && Items[SelectedIndex - 1].IsToViewPrepared)
                    offset = Items[SelectedIndex - 1].View.Bottom; // bottom ref
                else offset = 0; // top ref
                // Anchors at the client top at least, so the rebuilt selected item starts fully in
                // view.
                if (offset < 0)
                    offset = 0;

                // Disposes every item's view, not only the visible range, before rebuilding.
                DisposeAllViews();

                CreateViewsBaseOnItem(SelectedIndex, offset, true, true);

                if (SelectedIndex > firstVisibleItem && !remakeVisibles)
                    SelectedIndex--;

                ViewsValid = true;
                // Moves the cursor up, or down if that fails, when the selected item is not
                // selectable.
                DaySeperatorEscape(true); // if first visible item is MOCDateTime
                ReplyBarEscape(); 
                Invalidate();
            }
            else // selected item not valid
                RefreshKeepLastVisible();
        }

        /// <summary>
        /// Empty list: only the selection is reset. If the list end was within the old client area,
        /// views are rebuilt bottom-aligned. Otherwise the point of the selected item at the old
        /// center is kept at the new center, scaled to its new height. Example: old height 400
        /// (center 200), item top 150 and bottom 350 give toTop 50 and toBottom 150; a new item
        /// height of 100 gives offset 25, so its top goes 25 above the new center.
        /// </summary>
        void RegenerateOnSizeChange()
        {
            if (Items.Count == 0)
            {
                ResetListToStartPos();
                return;
            }

            if (SelectedValid && SelectedInView &&
                LastVisibleValid && Items[lastVisibleItem].IsToViewPrepared)
            {
                int offset = previousClientSize.Height - Items[lastVisibleItem].View.Bottom;

                ViewsValid = false;

                if (offset >= 0)
                {
                    DisposeVisibleViews();
                    CreateViewsBaseOnItem(lastVisibleItem, 0, false, false);
                }
                else
                {
                    int y = previousClientSize.Height / 2;

                    int toTop = y - Items[SelectedIndex].View.LocationY;
                    int toBottom = Items[SelectedIndex].View.Bottom - y;

                    DisposeVisibleViews();

                    using (Graphics gfx = CreateGraphics())
                        Items[SelectedIndex].PrepareItemToView(gfx, cip, myContact);

                    offset = Math.Abs(toTop) * Items[SelectedIndex].View.Height / (Math.Abs(toBottom) + Math.Abs(toTop));
                    if (toTop < 0) offset *= -1;

                    CreateViewsBaseOnItem(SelectedIndex, ClientSize.Height / 2 - offset, true, true);
                }
                ViewsValid = true;
            }
            else
                RefreshKeepLastVisible();
        }

        /// <summary>
        /// Scrolls one step when the end of the list is shown but overhangs the bottom. Otherwise
        /// it scrolls an item already in view, other than the first, up to the top, and for an item
        /// out of view it rebuilds with that item at the top. Asking for the current first visible
        /// item does nothing.
        /// </summary>
        public void RefreshOnFirstVisibleAndScroll(int item)
        {
            if (lastVisibleItem == Items.Count - 1 &&
                Items[lastVisibleItem].IsToViewPrepared &&
                Items[lastVisibleItem].View.Bottom > ClientSize.Height)
            {
                int tmpOffset = MoveContent_Scroll(-scrollStep);
                OnScrollPaint(tmpOffset);
            }
            else if (item > firstVisibleItem &&
                item <= lastVisibleItem)
            {
                int offset = MoveContent_Scroll(-Items[item].View.LocationY);
                OnScrollPaint(offset);
            }
            else if (item != firstVisibleItem)
            {
                ViewsValid = false;
                DisposeVisibleViews();
                CreateViewsBaseOnItem(item, 0, true, true);

                ViewsValid = true;
                Refresh();
            }
        }

        public int MinHeightView
        {
            // Two text lines less one pixel; with scrollStep 16 this is 31.
            get { return scrollStep * 2 - 1; }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases every item view and the back buffer, which are not owned by the control's
            // child collection.
            if (disposing)
            {
                DisposeAllViews();
                if (offScreenBmp != null)
                {
                    offScreenBmp.Dispose();
                    offScreenBmp = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Raised after each change of SelectedIndex.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Raised whenever ViewsValid is set to true.
        /// </summary>
        public event EventHandler ViewsValidEventHandler;
    }
}
