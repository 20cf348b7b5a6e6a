/*
 * A search-results list on VirtualListViewCtrl that turns keys into cursor moves and events. Arrow
 * and page keys move the selection and repaint. Return on an SMS item opens the item's highlighted
 * link through LinksHandler, or raises SMSSelected when no link is highlighted. EndOfListArrowDown
 * reports a Down press on the last item, and SelectedMessageInView exposes the current prepared
 * message.
 */
using System;
using System.Windows.Forms;

namespace BetterSMS.ConversationScreen
{
    public class SearchCtrl : VirtualListViewCtrl
    {

        /// <summary>
        /// Raised by Down or Next on the last item, before the cursor move is tried.
        /// </summary>
        public event EventHandler EndOfListArrowDown;
        public event EventHandler SMSSelected;




        /// <summary>
        /// Starts hidden; the owner must set Visible to show it.
        /// </summary>
        public SearchCtrl(MyContact myContact)
            : base(myContact)
        {
            this.Visible = false;
        }




        /// <summary>
        /// Dispatches the link text by link kind; other codes do nothing. The parent must be a
        /// Form, or the cast throws.
        /// </summary>
        void OnMLB_LinkSelectedEvent(MLBCodes command, string linkText)
        {
            switch (command)
            {
                default:
                    break;
                case MLBCodes.email:
                    Links.LinksHandler.Email((Form)this.Parent, linkText);
                    break;
                case MLBCodes.phone:
                    Links.LinksHandler.Phone((Form)this.Parent, linkText);
                    break;
                case MLBCodes.url:
                    Links.LinksHandler.URL((Form)this.Parent, linkText);
                    break;
            }
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Down:
                case Keys.Next:
                    if (SelectedIndex == this.Items.Count - 1 && EndOfListArrowDown != null)
                        EndOfListArrowDown(this, EventArgs.Empty);
                    // Exceptions from the move are swallowed, and the list repaints either way.
                    try
                    {
                        this.MoveCursorDown();
                        // Update display to mark selected message.
                    }
                    catch { }
                    this.Refresh();
                    break;

                case Keys.Up:
                case Keys.Prior:
                    try
                    { this.MoveCursorUp(); }
                    catch { }
                    this.Refresh();
                    break;

                case Keys.Return:
                    if (this.SelectedIndex >= 0 && this.SelectedIndex < Items.Count && Items[SelectedIndex].IsSMS)
                    {
                        // -1 means no link is highlighted; a null link description is ignored.
                        if (linkSelected != -1)
                        {
                            LinkDescripton ldesc = Items[SelectedIndex].View.GetLinkInfo(linkSelected);
                            if (ldesc != null)
                                OnMLB_LinkSelectedEvent(ldesc.command, ldesc.text);
                        }
                        else
                        {
                            if (SMSSelected != null)
                                SMSSelected(this, EventArgs.Empty);
                        }
                    }
                    break;
            }

            // Runs for every key, whether handled above or not.
            base.OnKeyDown(e);
        }
        /// <summary>
        /// Null unless the selection is in range and is a message whose view is prepared.
        /// </summary>
        public MessageOrCall SelectedMessageInView
        {
            get
            {
                if (this.SelectedIndex >= 0 && this.SelectedIndex < this.Items.Count && Items[SelectedIndex].IsMessage && Items[SelectedIndex].IsToViewPrepared)
                {
                     return Items[SelectedIndex];
                }
                return null;
            }
        }
    }
}
