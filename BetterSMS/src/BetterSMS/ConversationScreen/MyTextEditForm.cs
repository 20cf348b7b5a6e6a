/*
 * Lets the user edit a string array through a list box and a text box. Edits go into a private
 * copy as they are typed, and only Done writes that copy back over the caller's array, in place.
 * The selected list index ties the two controls together: selecting an entry loads it into the
 * box, typing writes back to the same slot, and leaving the box refreshes the list item.
 */
using System;
using System.Windows.Forms;

namespace BetterSMS.ConversationScreen
{
    /// <summary>
    /// Edits the entries of a text list, such as My text or the emoticons. Done writes the edits
    /// into the given array, which the caller then saves; Cancel leaves it as it was.
    /// </summary>
    public class MyTextEditForm : System.Windows.Forms.Form
    {
        private MainMenu mainMenu1;
        private MenuItem menuItemDone;
        private MenuItem menuItemCancel;
        private Label labelSelect;
        private ListBox listBoxTexts;
        private Label labelEdit;
        private TextBox textBoxEdit;

        /// <summary>
        /// The caller's array. It is written only on Done and in place, so the caller's own
        /// reference sees the edits.
        /// </summary>
        string[] list;
        string[] texts;

        public MyTextEditForm(string[] list)
        {
            InitializeComponent();
            this.list = list;
            // The copy keeps typing away from the caller's array until Done.
            texts = (string[])list.Clone();
            listBoxTexts.Items.AddRange(texts);
            // Setting the index raises SelectedIndexChanged, which loads the first entry into the
            // edit box. This assumes the list holds at least one entry.
            listBoxTexts.SelectedIndex = 0;
        }

        private void listBoxTexts_SelectedIndexChanged(object sender, EventArgs e)
        {
            textBoxEdit.Text = texts[listBoxTexts.SelectedIndex];
        }

        private void textBoxEdit_TextChanged(object sender, EventArgs e)
        {
            // Each keystroke stores the whole box text in the selected slot. The list item itself
            // changes only on Leave.
            texts[listBoxTexts.SelectedIndex] = textBoxEdit.Text;
        }

        /// <summary>
        /// The list shows an edited entry once the editing box is left.
        /// </summary>
        private void textBoxEdit_Leave(object sender, EventArgs e)
        {
            int i = listBoxTexts.SelectedIndex;
            listBoxTexts.Items[i] = texts[i];
            listBoxTexts.SelectedIndex = i;
        }

        private void menuItemDone_Click(object sender, EventArgs e)
        {
            // Both arrays have the same length, since texts is a clone, so CopyTo from index 0
            // overwrites every entry of list.
            texts.CopyTo(list, 0);
            Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemDone = new System.Windows.Forms.MenuItem();
            this.menuItemCancel = new System.Windows.Forms.MenuItem();
            this.labelSelect = new System.Windows.Forms.Label();
            this.listBoxTexts = new System.Windows.Forms.ListBox();
            this.labelEdit = new System.Windows.Forms.Label();
            this.textBoxEdit = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemDone);
            this.mainMenu1.MenuItems.Add(this.menuItemCancel);
            // 
            // menuItemDone
            // 
            this.menuItemDone.Text = Program.lang.done;
            this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = Program.lang.cancel;
            this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
            // 
            // labelSelect
            // 
            this.labelSelect.Location = new System.Drawing.Point(8, 5);
            this.labelSelect.Name = "labelSelect";
            this.labelSelect.Size = new System.Drawing.Size(223, 20);
            this.labelSelect.Text = Program.lang.selectText;
            // 
            // listBoxTexts
            // 
            this.listBoxTexts.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxTexts.Location = new System.Drawing.Point(8, 27);
            this.listBoxTexts.Name = "listBoxTexts";
            this.listBoxTexts.Size = new System.Drawing.Size(223, 120);
            this.listBoxTexts.TabIndex = 0;
            this.listBoxTexts.SelectedIndexChanged += new System.EventHandler(this.listBoxTexts_SelectedIndexChanged);
            // 
            // labelEdit
            // 
            this.labelEdit.Location = new System.Drawing.Point(8, 152);
            this.labelEdit.Name = "labelEdit";
            this.labelEdit.Size = new System.Drawing.Size(223, 20);
            this.labelEdit.Text = Program.lang.editText;
            // 
            // textBoxEdit
            // 
            this.textBoxEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxEdit.Location = new System.Drawing.Point(8, 174);
            this.textBoxEdit.Name = "textBoxEdit";
            this.textBoxEdit.Size = new System.Drawing.Size(223, 23);
            this.textBoxEdit.TabIndex = 1;
            this.textBoxEdit.TextChanged += new System.EventHandler(this.textBoxEdit_TextChanged);
            this.textBoxEdit.Leave += new System.EventHandler(this.textBoxEdit_Leave);
            // 
            // MyTextEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 266);
            this.Controls.Add(this.textBoxEdit);
            this.Controls.Add(this.labelEdit);
            this.Controls.Add(this.listBoxTexts);
            this.Controls.Add(this.labelSelect);
            this.Menu = this.mainMenu1;
            this.Name = "MyTextEditForm";
            this.Text = Program.lang.edit;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
