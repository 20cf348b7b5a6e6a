/*
 * Context menu for a TextBoxEx offering undo, cut, copy, paste, clear and select all. The
 * constructor adds items in display order and wires each click to the matching Menu_ handler on
 * the same text box. OnPopup then enables or disables each item from that box's Can flags just
 * before the menu opens.
 */
using System.Windows.Forms;


namespace BetterSMS {
  internal class TextEditorMenu : ContextMenu {
    MenuItem menuItemUndo;
    MenuItem menuItemCut;
    MenuItem menuItemCopy;
    MenuItem menuItemPaste;
    MenuItem menuItemClear;
    MenuItem menuItemSepar;
    MenuItem menuItemSelectAll;
    /// <summary>
    /// The constructor subscribes handlers through this box, so a null argument fails there.
    /// </summary>
    TextBoxEx textBox;

    /// <summary>
    /// Item states are refreshed on every popup, so they follow the text box's state at the moment
    /// the menu opens rather than when the menu was built.
    /// </summary>
    protected override void OnPopup(System.EventArgs e) {
      menuItemUndo.Enabled = textBox.CanUndo;
      menuItemCut.Enabled = textBox.CanCut;
      menuItemCopy.Enabled = textBox.CanCopy;
      menuItemPaste.Enabled = textBox.CanPaste;
      menuItemClear.Enabled = textBox.CanClear;
      menuItemSelectAll.Enabled = textBox.CanSelectAll;
      base.OnPopup(e);
    }

    public TextEditorMenu(TextBoxEx textBox)
      : base() {
      this.textBox = textBox;

      this.menuItemUndo = new MenuItem();
      this.menuItemUndo.Text = "Undo";
      this.MenuItems.Add(this.menuItemUndo);
      this.menuItemUndo.Click += textBox.Menu_Undo;

      this.menuItemCut = new MenuItem();
      this.menuItemCut.Text = "Cut";
      this.MenuItems.Add(this.menuItemCut);
      this.menuItemCut.Click += textBox.Menu_Cut;

      this.menuItemCopy = new MenuItem();
      this.menuItemCopy.Text = "Copy";
      this.MenuItems.Add(this.menuItemCopy);
      this.menuItemCopy.Click += textBox.Menu_Copy;

      this.menuItemPaste = new MenuItem();
      this.menuItemPaste.Text = "Paste";
      this.MenuItems.Add(this.menuItemPaste);
      this.menuItemPaste.Click += textBox.Menu_Paste;

      this.menuItemClear = new MenuItem();
      this.menuItemClear.Text = "Clear";
      this.MenuItems.Add(this.menuItemClear);
      this.menuItemClear.Click += textBox.Menu_Clear;

      // A Text of "-" draws a separator line; it has no Click handler and OnPopup leaves it alone.
      this.menuItemSepar = new MenuItem();
      this.menuItemSepar.Text = "-";
      this.MenuItems.Add(this.menuItemSepar);

      this.menuItemSelectAll = new MenuItem();
      this.menuItemSelectAll.Text = "Select All";
      this.MenuItems.Add(this.menuItemSelectAll);
      this.menuItemSelectAll.Click += textBox.Menu_SelectAll;
    }
  }
}
