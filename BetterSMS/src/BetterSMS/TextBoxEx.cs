/*
 * Extends TextBox with Can… properties that test the current selection or the clipboard, and with
 * handlers that have the (object, EventArgs) event signature. Each handler runs its edit only when
 * the matching property is true, and otherwise does nothing.
 */
using System;
using System.Windows.Forms;

namespace BetterSMS
{
    public class TextBoxEx : TextBox
    {
        public bool CanPaste
        {
            // Tests for the Text format, while Menu_Paste reads the StringFormat data.
            get { return Clipboard.GetDataObject().GetDataPresent(DataFormats.Text); }
        }
        public bool CanCopy
        {
            get { return this.SelectionLength > 0; }
        }
        public bool CanCut
        {
            get { return this.SelectedText.Length > 0; }
        }
        public bool CanClear
        {
            get { return this.CanCut; }
        }
        public bool CanSelectAll
        {
            // False once everything is selected, and false for empty text, since 0 > 0 fails.
            get { return this.Text.Length > this.SelectionLength; }
        }
        public void Menu_SelectAll(object sender, EventArgs e)
        {
            if (this.CanSelectAll)
            {
                this.SelectionStart = 0;
                this.SelectionLength = this.Text.Length;
            }
        }
        public void Menu_Clear(object sender, EventArgs e)
        {
            if (this.CanClear)
            {
                // Assigning an empty string deletes the selection without touching the clipboard.
                this.SelectedText = "";
            }
        }
        public void Menu_Copy(object sender, EventArgs e)
        {
            if (this.CanCopy)
            {
                Clipboard.SetDataObject(this.SelectedText);
            }
        }
        public void Menu_Cut(object sender, EventArgs e)
        {
            if (this.CanCut)
            {
                // Copies before deleting, because the selection is gone once SelectedText is set.
                Clipboard.SetDataObject(this.SelectedText);
                this.SelectedText = "";
            }
        }
        public void Menu_Paste(object sender, EventArgs e)
        {
            if (this.CanPaste)
            {
                // Replaces the selection, or inserts at the caret when the selection is empty.
                this.SelectedText = (string)Clipboard.GetDataObject().GetData(DataFormats.StringFormat);
            }
        }
        public void Menu_Undo(object sender, EventArgs e)
        {
            if (this.CanUndo)
            {
                this.Undo();
            }
        }
    }
}
