/*
 * A conversation list for one contact's messages and calls, built on the virtual list view. It
 * turns key presses into navigation, reply, link activation, rolling an SMS up or down, cycling
 * the view filter and a calendar request. It queues unread SMS for read processing as they are
 * selected, when focus leaves and on dispose. Overlay icons are static and shared: two filter
 * icons that fade and a constant new-SMS counter, rebuilt only when the background's brightness
 * class changes. Two timers run the fade: five seconds after a reset the filter icons fade out.
 * NotificationON must be called to follow collection changes for this contact, and Dispose turns
 * them off again.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using InTheHand.WindowsMobile.PocketOutlook;
using Microsoft.WindowsCE.Forms;

namespace BetterSMS
{
    public class ConversationCtrl : VirtualListViewCtrl
    {
        /// <summary>
        /// Waits 5000 ms after the last ResetFadedIcons, then on its tick disables itself and
        /// starts iconFadeOut.
        /// </summary>
        private Timer iconAutoHide;
        /// <summary>
        /// Ticks every 50 ms and lowers fadeAlpha by fadeStep until it reaches zero.
        /// </summary>
        private Timer iconFadeOut;
        public event EventHandler ReplySelected;
        public event EventHandler EndOfListArrowDown;
        public event EventHandler SMSSelected;
        public event EventHandler CalendarRqst;
        public event EventHandler ListInvalid;
        /// <summary>
        /// Static overlay icons are shared by every instance and are reassigned only by
        /// OverlayCreate.
        /// </summary>
        private static ConversationScreen.OnScreenFiltr onScreenFiltr;
        private static ConversationScreen.OnScreenPhoneFiltr onScreenPhoneFiltr;
        private static ConversationScreen.OnScreenNewSMS onScreenNewSMS;
        private static ConversationScreen.OnScreenSurface onScreenSurfaceConst = new ConversationScreen.OnScreenSurface();
        private static ConversationScreen.OnScreenSurface onScreenSurfaceFade = new ConversationScreen.OnScreenSurface();
        /// <summary>
        /// Current opacity of the fading surface, where 255 is fully opaque and 0 is hidden.
        /// </summary>
        private byte fadeAlpha = 255;
        /// <summary>
        /// With 85 the fade goes 255 → 170 → 85 → 0, so it ends after three ticks, about 150 ms.
        /// </summary>
        private readonly byte fadeStep = 85;
        /// <summary>
        /// Starts at -1 so the first OverlayCreate always builds the icons, because newInversion is
        /// only ever 0 or 1.
        /// </summary>
        static int inversion = -1;

        //---------------------------------------------------------------------
        static ConversationCtrl ()
        {
            // Builds the overlays before any instance exists; the subscription rebuilds them for
            // all instances when the color scheme changes.
            OverlayCreate();
            SahColorScheme.colorChangeEvent += new ColorChangeHandler(OverlayCreate);
        }

        //---------------------------------------------------------------------
        public ConversationCtrl (MyContact myContact) : base (myContact)
        {
            Font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold);
            // The auto-hide timer starts running at once, so the fade begins five seconds after
            // construction unless it is reset first.
            iconAutoHide = new Timer();
            iconAutoHide.Interval = 5000;
            iconAutoHide.Enabled = true;
            iconAutoHide.Tick += new EventHandler(IconAutoHide_Tick);
            iconFadeOut = new Timer();
            iconFadeOut.Interval = 50;
            iconFadeOut.Enabled = false;
            iconFadeOut.Tick += new EventHandler(IconFadeOut_Tick); 

            // Shows the fading icons at full alpha and restarts the five-second period.
            ResetFadedIcons();
            // Both filter icons are switched on for every new control; the new-SMS icon option is
            // left as it is.
            GlobalOptions.conversFiltrIcon.Value = true;
            GlobalOptions.conversTalksIcon.Value = true;
        }

        //---------------------------------------------------------------------
        public void NotificationON()
        {
            // The events are static, so the collection keeps this control referenced until
            // NotificationOFF runs; each call adds another handler, so two calls without
            // NotificationOFF make each handler run twice.
            MyContactCollection.MOCInserted += new MOCInsertedHandler(OnMOCInserted);
            MyContactCollection.MOCRemoved += new MOCRemovedHandler(OnMOCRemoved);
            MyContactCollection.MOCUpdated += new MOCUpdatedHandler(OnMOCUpdated);
        }

        //---------------------------------------------------------------------
        public void NotificationOFF ()
        {
            // Removing works with new delegate instances because delegates compare equal by target
            // and method.
            MyContactCollection.MOCInserted -= new MOCInsertedHandler(OnMOCInserted);
            MyContactCollection.MOCRemoved -= new MOCRemovedHandler(OnMOCRemoved);
            MyContactCollection.MOCUpdated -= new MOCUpdatedHandler(OnMOCUpdated);
        }

        //---------------------------------------------------------------------
        void OnMOCInserted (MessageOrCall moc, List<MyContact> mcList)
        {
            // Reacts only if the changed item concerns this control's contact; break means one
            // refresh per event even if the contact is listed twice.
            foreach (MyContact mc in mcList)
            {
                if (mc.Equals(myContact))
                {
                    // An insert reloads to the start position; a removal and an update each use
                    // their own refresh, and every case raises ListInvalid after refreshing.
                    RefreshToStartPosition();
                    if (ListInvalid != null)
                        ListInvalid(this, EventArgs.Empty);
                    break;
                }
            }
        }

        //---------------------------------------------------------------------
        void OnMOCRemoved (List<MyContact> mcList)
        {
            foreach (MyContact mc in mcList)
            { 
                if (mc.Equals(myContact))
                {
                    RefreshItemRemoved();
                    if (ListInvalid != null)
                        ListInvalid(this, EventArgs.Empty);
                    break;
                }
            }
        }

        //---------------------------------------------------------------------
        void OnMOCUpdated (MessageOrCall moc, List<MyContact> mcList)
        {
            foreach (MyContact mc in mcList)
            {
                if (mc.Equals(myContact))
                {
                    RefreshKeepBottomPosOfSelected();
                    if (ListInvalid != null)
                        ListInvalid(this, EventArgs.Empty);
                    break;
                }
            }
        }

        //---------------------------------------------------------------------
        void OnMLB_LinkSelectedEvent (MLBCodes command, string linkText)
        {
            // Parent must be a Form, or the cast throws; commands other than email, phone and url
            // are ignored.
            switch (command)
            {
                case MLBCodes.email:
                    Links.LinksHandler.Email((Form)Parent, linkText);
                    break;
                case MLBCodes.phone:
                    Links.LinksHandler.Phone((Form)Parent, linkText);
                    break;
                case MLBCodes.url:
                    Links.LinksHandler.URL((Form)Parent, linkText);
                    break;
            }
        }

        //---------------------------------------------------------------------
        static void OverlayCreate()
        {
            // inversion = 0: not inverted, dark colors, when conv-bk is not bright
            // inversion = 1: inverted, bright colors, when conv-bk is bright
            int newInversion = ColorManagement.ColorSpace.IsColorBright(SahColorScheme.conversBackground) ? 1 : 0; 
            // Returns early unless the brightness class flipped, so a color change that keeps the
            // same brightness reuses the existing icons.
            if (inversion == newInversion) return;
            inversion = newInversion;

            System.Reflection.Assembly ass = Program.imageHiLowAssembly;

            // fading OnScreenImages
            onScreenSurfaceFade.Clear();
            // Each surface is cleared first, so it holds only the icons built for the current
            // inversion.
            onScreenFiltr = new ConversationScreen.OnScreenFiltr(ass, inversion == 1);
            onScreenSurfaceFade.Add(onScreenFiltr);
            onScreenPhoneFiltr = new ConversationScreen.OnScreenPhoneFiltr(ass, inversion == 1);
            onScreenSurfaceFade.Add(onScreenPhoneFiltr);

            // constant OnScreenImages
            onScreenSurfaceConst.Clear();
            onScreenNewSMS = new ConversationScreen.OnScreenNewSMS(ass, inversion == 1);
            onScreenSurfaceConst.Add(onScreenNewSMS);

            // Both surfaces get the same initial alpha of 180 after every rebuild.
            onScreenSurfaceConst.InitialAlpha = 180;
            onScreenSurfaceFade.InitialAlpha = 180;
        }
        //---------------------------------------------------------------------
        // FADING  ICONS
        //---------------------------------------------------------------------
        private void ResetFadedIcons()
        {
            // Disabling both timers first stops any fade that is in progress, so the reset cannot
            // be overtaken by a late fade tick.
            iconFadeOut.Enabled = false;
            iconAutoHide.Enabled = false;
            // When disabling the iconAutoHide it stops the last timer period . . 
            // . . and re-enabling it starts a new period fresh from zero.
            // So when changing in typing quicker than that last timer period, . . 
            // . . the last program's Timer_Enabled_True will kill the previous . . 
            // . . Timer_Enabled_False of user's change and there will be NO FADING.
            iconAutoHide.Enabled = true;
            // Restores full opacity at once, so the icons reappear even if they had already faded
            // to zero.
            fadeAlpha = 255;
            onScreenSurfaceFade.CurrentAlpha = fadeAlpha;
        }
        //---------------------------------------------------------------------
        void IconFadeOut_Tick(object sender, EventArgs ea)
        {
            // Fading control
            if (fadeAlpha <= fadeStep)
            {
                // The last step clamps to zero instead of subtracting, which keeps the byte from
                // wrapping below zero, and it stops the timer.
                fadeAlpha = 0;
                iconFadeOut.Enabled = false;
            }
            else
            {
                fadeAlpha -= fadeStep;
            }
            // The new alpha goes to the fade surface only; the constant surface keeps its own
            // alpha.
            onScreenSurfaceFade.CurrentAlpha = fadeAlpha;
            //------------------------------
            using (Graphics gfx = CreateGraphics())
            {
                // Redraws at once on a fresh Graphics rather than waiting for a paint message; the
                // using block disposes it after each tick.
                FinalizeOverlayPaint(gfx, null);
            }
        }
        //---------------------------------------------------------------------
        void IconAutoHide_Tick(object sender, EventArgs ea)
        {
            // Hands over from waiting to fading; auto-hide stays off until ResetFadedIcons enables
            // it again.
            iconAutoHide.Enabled = false;
            iconFadeOut.Enabled = true;
        }

        //=====================================================================
        // FILTERING
        //=====================================================================
        private void FilterChangeToNext ()
        {
            // Cycles the filter 0 → 1 → 2 → 0, so 2 + 1 = 3 wraps back to 0; the value is saved
            // before the list is rebuilt.
            GlobalOptions.smsViewFilter.Value = ((int)GlobalOptions.smsViewFilter) + 1;
            if ((int)GlobalOptions.smsViewFilter == 3)
                GlobalOptions.smsViewFilter.Value = 0;
            GlobalOptions.smsViewFilter.Save();
            RefreshAfterFilterChange();
        }

        //---------------------------------------------------------------------
        public void RefreshAfterFilterChange()
        {
            // Deactivates the filter through the static MyContact call, then builds this contact's
            // filtered list, shows the icons again so the new filter is visible, and reloads from
            // the start.
            MyContact.DeactivateFilter();
            myContact.SetFilteredListForThis();
            ResetFadedIcons();
            RefreshToStartPosition();
        }

        //=====================================================================
        // ROLLING  UP / DOWN
        //=====================================================================
        private void RollRqst ()
        {
            // Guards against an empty list or no selection.
            if (SelectedIndex < 0 || SelectedIndex >= Items.Count)
                return;
            MessageOrCall moc = Items[SelectedIndex];
            // Only SMS items that are prepared for viewing can be rolled.
            if (moc.IsSMS && moc.IsToViewPrepared)
            {
                moc.LinksCount = -1;
                // Toggles the state: requested and rolled up unrolls it, while not requested and
                // longer than two lines rolls it up. A two-line message never changes, and a
                // request that has not taken effect yet is left alone.
                if (moc.RolledUpRqst && moc.View.RolledUp)
                {
                    // isRolledUpRqst = T . . isRolledUp = T 
                    moc.RolledUpRqst = false;
                    RefreshKeepStartPosOfSelected();
                }
                else if (!moc.RolledUpRqst && moc.View.LineCount > 2)
                {
                    // isRolledUpRqst = F . . isRolledUp = F no matter
                    moc.RolledUpRqst = true;
                    RefreshKeepStartPosOfSelected();
                }
            }
        }

        //==========================================================================
        //                         K  E  Y     D O W N
        //==========================================================================
        protected override void OnKeyDown (KeyEventArgs e)
        {
            // Every key, handled here or not, is also passed on to the base at the end.
            switch (e.KeyCode)
            {
                //......................
                case Keys.Next:
                case Keys.Down:
                    // On the last item EndOfListArrowDown is raised before the move; exceptions
                    // from the move are swallowed and the list is repainted either way.
                    if (SelectedIndex == Items.Count-1)
                { if (EndOfListArrowDown != null)
                    EndOfListArrowDown(this, EventArgs.Empty); }
                    try { MoveCursorDown(); }
                    catch { ; }
                    Refresh();
                    break;
                //......................
                case Keys.Prior:
                case Keys.Up:
                    try { MoveCursorUp(); }
                    catch { ; }
                    Refresh();
                    break;
                //......................
                case Keys.Return:
                    // Return opens the reply bar, opens a selected link, raises SMSSelected for a
                    // draft, or rolls any other SMS, in that order of precedence.
                    if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
                {   if (Items[SelectedIndex].MOCType == MessageOrCall.MOCEnum.REPLY_BAR && ReplySelected != null)
                        ReplySelected(this, EventArgs.Empty);
                    else if (Items[SelectedIndex].IsSMS) // sms/smp
                    {
                        if (linkSelected != -1)
                        {
                            LinkDescripton ld = Items[SelectedIndex].View.GetLinkInfo(linkSelected);
                            if (ld != null)
                                OnMLB_LinkSelectedEvent(ld.command, ld.text);
                        }
                        else if (Items[SelectedIndex].AppMessFolderType == AppMessType.DRAFTS)
                        { if (SMSSelected != null) SMSSelected(this, EventArgs.Empty); }
                        else
                            RollRqst();
                    }
                    }
                    break;
                //......................
                case Keys.Left:
                    // Left only raises CalendarRqst; with no subscriber nothing happens.
                    if (CalendarRqst != null) CalendarRqst(this, EventArgs.Empty);
                    break;
                //......................
                case Keys.Right:
                    // Right cycles the view filter to the next of its three values.
                    FilterChangeToNext();
                    break;
                //......................
                case Keys.End:
                    // End and Home do nothing here and are left to the base handler.
                    break;
                //......................
                case Keys.Home:
                    break;
                //......................
            }
            base.OnKeyDown(e);
        }

        //---------------------------------------------------------------------
        protected override void OnLostFocus (EventArgs e)
        {
            // The item selected when focus leaves is queued as read too, since no selection change
            // follows it.
            CheckUnread(SelectedIndex);
            Invalidate();
            base.OnLostFocus(e);
        }

        //---------------------------------------------------------------------
        protected override void OnGotFocus (EventArgs e)
        {
            Invalidate();
            base.OnGotFocus(e);
        }

        //---------------------------------------------------------------------
        protected override void OnSelectedIndexChange (int idx)
        {
            // Queues the newly selected item before the base handles the change.
            CheckUnread(idx);
            base.OnSelectedIndexChange(idx);
        }


        //---------------------------------------------------------------------
        // Dispose
        //---------------------------------------------------------------------
        protected override void Dispose (bool disposing)
        {
            // Timers and static subscriptions are released only on an explicit dispose, not from a
            // finalizer.
            if (disposing)
            {
                // dispose / kill timers
                if (iconAutoHide != null)
                {
                    iconAutoHide.Enabled = false;
                    iconAutoHide.Dispose();
                    iconAutoHide = null;
                }
                if (iconFadeOut != null)
                {
                    iconFadeOut.Enabled = false;
                    iconFadeOut.Dispose();
                    iconFadeOut = null;
                }

                // mark remaining unread MOCs read
                for (int k = myContact.folders.newCount, idx = Items.Count-1; k > 0 && idx >= 0; idx--)
                {
                    // Scans upward from the last item until newCount unread SMS have been queued
                    // or the top is reached; for example, with newCount 2 it stops at the second
                    // unread SMS found from the bottom.
                    if (CheckUnread(idx)) 
                        k--;
                }
                // Detaches from the static collection events, so this control no longer receives
                // them.
                NotificationOFF();
            }
            base.Dispose(disposing);
        }
        //---------------------------------------------------------------------
        protected override void OverlaySavePaint (Graphics gfx, Bitmap bmp)
        {
            // Visibility is read from the options on every paint, so option changes show up at the
            // next repaint.
            onScreenFiltr.Visible = (bool)GlobalOptions.conversFiltrIcon;
            onScreenPhoneFiltr.Visible = (bool)GlobalOptions.conversTalksIcon;
            onScreenNewSMS.Visible = (bool)GlobalOptions.conversNewSmsIcon && myContact.folders.newCount > 0;
            if (onScreenNewSMS.Visible)
                onScreenNewSMS.NewSmsCount = myContact.folders.newCount;
            // Layout runs before saving, so each surface saves the background under the icons'
            // final bounds.
            OverlayLayout(gfx);

            onScreenSurfaceConst.OverlaySave(bmp);
            onScreenSurfaceConst.OverlayPaint(gfx);

            onScreenSurfaceFade.OverlaySave(bmp);
            onScreenSurfaceFade.OverlayPaint(gfx);

            base.OverlaySavePaint(gfx, bmp);
        }

        //---------------------------------------------------------------------
        protected override void OverlayRestore (Bitmap bmp)
        {
            // Restores the constant surface and then the fading one, the same order in which they
            // were saved.
            onScreenSurfaceConst.OverlayRestore(bmp);
            onScreenSurfaceFade.OverlayRestore(bmp);
            base.OverlayRestore(bmp);
        }

        //---------------------------------------------------------------------
        public void OverlayLayout (Graphics gfx)
        {
            // The margin is 12.5% of the new-SMS icon width; with a width of 32 it is 4 pixels,
            // both from the top and from the scroll bar.
            int space = (int)(onScreenNewSMS.ImageInfo.Width * 0.125/*12.5%*/);
            int space2 = 0;
            // Every icon uses the new-SMS icon's size. Visible icons stack downward at the right
            // edge, and a hidden icon takes no slot; with 32×32 icons the first sits at y 4 and
            // the next at y 36.
            Rectangle rect = new Rectangle(
                    ClientSize.Width - vscrollWidth - (int)onScreenNewSMS.ImageInfo.Width - space,   // X
                    space,                                                                                                               // Y
                    (int)onScreenNewSMS.ImageInfo.Width,                                                        // width
                    (int)onScreenNewSMS.ImageInfo.Height                                                     // height
                );
            if (onScreenNewSMS.Visible)
            {
                onScreenNewSMS.Bounds = rect;
                rect.Y = rect.Bottom + space2;
            }
            if (onScreenFiltr.Visible)
            {
                onScreenFiltr.Bounds = rect;
                rect.Y = rect.Bottom + space2;
            }
            if (onScreenPhoneFiltr.Visible)
            {
                onScreenPhoneFiltr.Bounds = rect;
                rect.Y = rect.Bottom + space2;
            }
        }

        //---------------------------------------------------------------------
        bool CheckUnread (int idx)
        {
            // Returns true only when it queued the item: an unread SMS outside drafts and unsent.
            // Dispose counts on that result to count down the new messages.
            if (idx >= 0 && idx < Items.Count)
            {
                MessageOrCall moc = Items[idx];
                if (moc.IsSMS && 
                        (   moc.AppMessFolderType != AppMessType.DRAFTS && 
                            moc.AppMessFolderType != AppMessType.UNSENT &&
                            moc.Read == false)
                   )
                {
                    UnreadProcessor.Add(moc.ItemID);
                    return true;
                }
            }
            return false;
        }

        //---------------------------------------------------------------------
        public bool SelectedItem_DeleteEnabled
        {
            get
            {
                // Deleting is offered only for a prepared SMS, not for calls or other items.
                return SelectedIndex >= 0 && SelectedIndex < Items.Count && Items[SelectedIndex].IsToViewPrepared && Items[SelectedIndex].IsSMS;
            }
        }
        //---------------------------------------------------------------------
        public void DeleteSelected()
        {
            if (SelectedItem_DeleteEnabled)
            {
                try
                {
                    // Any failure, including the cast or the delete itself, is swallowed by the
                    // empty catch, and nothing is deleted or reported.
                    SmsMessage sms = (SmsMessage)Items[SelectedIndex].SysObject;
                    DialogResult answ = DialogResult.Yes;

                    if ((bool)GlobalOptions.warnMessDeleting)
                    {
                        // The preview flattens line breaks to spaces and cuts it to 160
                        // characters; a 200-character body shows its first 160 characters followed
                        // by "...".
                        string str = sms.Body;
                        str = str.Replace("\r\n", " ");
                        str = str.Replace('\n', ' ');
                        if (str.Length > 160)
                            str = str.Substring(0, 160) + "...";
                        str = Program.lang.deleteSelectedMessQM + "\n\n\"" + str + "\"";
                        // No is the default button, so confirming the dialog without choosing
                        // leaves the message in place.
                        answ = MessageBox.Show (str, "SMS at Hand", 
                                                    MessageBoxButtons.YesNo, 
                                                    MessageBoxIcon.Exclamation, 
                                                    MessageBoxDefaultButton.Button2);
                    }
                    // With the warning option off, answ stays Yes and the message is deleted
                    // without asking.
                    if (answ == DialogResult.Yes)
                       sms.Delete();
                }
                catch { ; }
            }
        }
        //---------------------------------------------------------------------
        public bool IsSelectedMessageInView
        {
            get
            {
                // Tests IsMessage rather than IsSMS, so it can hold for messages that
                // SelectedItem_DeleteEnabled refuses.
                return SelectedIndex >= 0 && SelectedIndex < Items.Count && Items[SelectedIndex].IsToViewPrepared && Items[SelectedIndex].IsMessage;
            }
        }
        //---------------------------------------------------------------------
        public MessageOrCall SelectedMessageInView
        {
            get
            {
                // Uses the same conditions as IsSelectedMessageInView and returns null whenever
                // they fail.
                if (SelectedIndex >= 0 && SelectedIndex < Items.Count && Items[SelectedIndex].IsMessage &&
                     Items[SelectedIndex].IsToViewPrepared)
                { return Items[SelectedIndex]; }
                return null;
            }
        }
        //---------------------------------------------------------------------
        public MessageOrCall SelectedMessage
        {
            get
            {
                // Returns whatever item is selected, including a call or the reply bar, or null if
                // nothing valid is selected.
                if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
                { return Items[SelectedIndex]; }
                return null;
            }
        }
    }
}
