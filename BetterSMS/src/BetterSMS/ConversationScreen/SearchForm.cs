using System;
using System.Windows.Forms;
using InTheHand.WindowsMobile.PocketOutlook;

namespace BetterSMS.ConversationScreen
{
    /// <summary>
    /// Searches the text of all of a contact's messages, whatever the SMS filter, and lists the
    /// ones found in a SearchCtrl. Choosing one closes the form with it in mocSelected, which
    /// stays null otherwise.
    /// </summary>
    public class SearchForm : System.Windows.Forms.Form
    {
        public MessageOrCall mocSelected;

        private MainMenu mainMenu1;
        private MenuItem menuItemSearch;
        private MenuItem menuItemCancel;
        private SearchCtrl searchCtrl;
        private Label labelResult;
        private Label labelPattern;
        private TextBox textBoxPattern;

        MyContact myContact;
        /// <summary>
        /// Holds the messages found as its filtered list, which is what the SearchCtrl shows.
        /// </summary>
        MyContact found;

        public SearchForm(Form owner, MyContact myContact)
        {
            this.Owner = owner;
            this.myContact = myContact;
            found = new MyContact(myContact.Name, "", null);
            found.MocListFiltered = new MessOrCallList();
            // The list makes its window in its constructor, to measure text. Mono puts a hidden
            // control's window into its form only if the form's window already exists.
            CreateHandle();
            InitializeComponent();
            ActiveControl = textBoxPattern;
        }

        /// <summary>
        /// Finds the messages whose text holds the pattern, ignoring case, and shows them with the
        /// newest selected.
        /// </summary>
        void Search()
        {
            string pattern = textBoxPattern.Text;
            if (pattern == "")
            {
                labelResult.Text = Program.lang.searchTxtEmpty;
                return;
            }

            searchCtrl.DisposeAllViews();
            found.MocListFiltered.Clear();
            int messages = 0;
            foreach (MessageOrCall moc in myContact.MocList)
                if (moc.IsSMS)
                {
                    messages++;
                    SmsMessage sms = moc.SysObject as SmsMessage ?? new SmsMessage(moc.ItemID);
                    if (sms.Body.IndexOf(pattern, StringComparison.CurrentCultureIgnoreCase) >= 0)
                        found.MocListFiltered.Add(moc);
                }
            if (messages == 0)
            {
                labelResult.Text = Program.lang.noMessToSearch;
                return;
            }

            int count = found.MocListFiltered.Count;
            found.MocListFiltered.UpdateDaySeperators();
            labelResult.Text = String.Format(Program.lang.searchResult, count);
            searchCtrl.Visible = count > 0;
            searchCtrl.RefreshToStartPosition();
            if (count > 0)
                searchCtrl.Focus();
        }

        private void searchCtrl_SMSSelected(object sender, EventArgs e)
        {
            mocSelected = searchCtrl.SelectedMessageInView;
            Close();
        }

        private void searchCtrl_EndOfListArrowDown(object sender, EventArgs e)
        {
            textBoxPattern.Focus();
        }

        /// <summary>
        /// The left soft key searches from the pattern box and picks the selected message from the
        /// list.
        /// </summary>
        private void searchCtrl_GotFocus(object sender, EventArgs e)
        {
            menuItemSearch.Text = Program.lang.select;
        }

        private void textBoxPattern_GotFocus(object sender, EventArgs e)
        {
            menuItemSearch.Text = Program.lang.search;
        }

        private void textBoxPattern_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                Search();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Up && searchCtrl.Visible)
                searchCtrl.Focus();
        }

        private void menuItemSearch_Click(object sender, EventArgs e)
        {
            if (searchCtrl.Focused)
                searchCtrl_SMSSelected(sender, e);
            else
                Search();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemSearch = new System.Windows.Forms.MenuItem();
            this.menuItemCancel = new System.Windows.Forms.MenuItem();
            this.searchCtrl = new BetterSMS.ConversationScreen.SearchCtrl(found);
            this.labelResult = new System.Windows.Forms.Label();
            this.labelPattern = new System.Windows.Forms.Label();
            this.textBoxPattern = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemSearch);
            this.mainMenu1.MenuItems.Add(this.menuItemCancel);
            // 
            // menuItemSearch
            // 
            this.menuItemSearch.Text = Program.lang.search;
            this.menuItemSearch.Click += new System.EventHandler(this.menuItemSearch_Click);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = Program.lang.cancel;
            this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
            // 
            // searchCtrl
            // 
            this.searchCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.searchCtrl.SMSSelected += new System.EventHandler(this.searchCtrl_SMSSelected);
            this.searchCtrl.EndOfListArrowDown += new System.EventHandler(this.searchCtrl_EndOfListArrowDown);
            this.searchCtrl.GotFocus += new System.EventHandler(this.searchCtrl_GotFocus);
            // 
            // labelResult
            // 
            this.labelResult.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelResult.Size = new System.Drawing.Size(240, 20);
            // 
            // labelPattern
            // 
            this.labelPattern.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelPattern.Size = new System.Drawing.Size(240, 20);
            this.labelPattern.Text = Program.lang.enterSearchPattern;
            // 
            // textBoxPattern
            // 
            this.textBoxPattern.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.textBoxPattern.TabIndex = 0;
            this.textBoxPattern.GotFocus += new System.EventHandler(this.textBoxPattern_GotFocus);
            this.textBoxPattern.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxPattern_KeyDown);
            // 
            // SearchForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 266);
            // The pattern box is docked first, so it takes the bottom edge and the list the rest.
            this.Controls.Add(this.searchCtrl);
            this.Controls.Add(this.labelResult);
            this.Controls.Add(this.labelPattern);
            this.Controls.Add(this.textBoxPattern);
            this.Menu = this.mainMenu1;
            this.Name = "SearchForm";
            this.Text = Program.lang.search;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
