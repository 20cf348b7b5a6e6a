/*
 * Presents four conversation settings (two text sizes and two on/off choices) and saves them. The
 * constructor fills two font-size combos and two checkboxes from GlobalOptions and records the
 * starting combo indices. When Done is pressed, the handler compares the controls with those
 * indices and with the current GlobalOptions values. If any differ, it maps the indices back to
 * point sizes, stores all four values in GlobalOptions and then writes them to the registry.
 * Cancel only closes the form.
 */
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BetterSMS
{
    /// <summary>
    /// Dialog for conversation view options. Values go into GlobalOptions and are written to the
    /// registry only when Done is pressed and something changed.
    /// </summary>
    public class ConversationOptionsView : Form
    {
        /// <summary>
        /// Dispose releases this container only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.ComboBox comboBoxFontBody;
        private System.Windows.Forms.Label label1;

        MenuItem menuItemDone;
        MenuItem menuItemCencel;
        private Label label2;
        private ComboBox comboBoxFontEditor;
        CheckBox checkBoxAutoSIP;
        CheckBox checkBoxWarnURL;
        /// <summary>
        /// Combo indices at the moment the dialog opened, compared on Done to decide whether
        /// anything changed.
        /// </summary>
        int initialBodySizeIndex, initialEditorSizeIndex;

        /// <summary>
        /// Components are disposed only on explicit disposal; base.Dispose then releases the form
        /// and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Both combos get the same four items in descending size order, and the index mappings in
        /// the constructor and Done depend on that order. The AutoSIP checkbox starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemDone = new System.Windows.Forms.MenuItem();
            this.menuItemCencel = new System.Windows.Forms.MenuItem();
            this.comboBoxFontBody = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxFontEditor = new System.Windows.Forms.ComboBox();
            this.checkBoxAutoSIP = new System.Windows.Forms.CheckBox();
            this.checkBoxWarnURL = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemDone);
            this.mainMenu1.MenuItems.Add(this.menuItemCencel);
            // 
            // menuItemDone
            // 
            this.menuItemDone.Text = "Done";
            this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
            // 
            // menuItemCencel
            // 
            this.menuItemCencel.Text = "Cancel";
            this.menuItemCencel.Click += new System.EventHandler(this.menuItemCencel_Click);
            // 
            // comboBoxFontBody
            // 
            this.comboBoxFontBody.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxFontBody.Items.Add("Largest (11)");
            this.comboBoxFontBody.Items.Add("Larger (10)");
            this.comboBoxFontBody.Items.Add("Medium (9)");
            this.comboBoxFontBody.Items.Add("Small (8)");
            this.comboBoxFontBody.Location = new System.Drawing.Point(8, 34);
            this.comboBoxFontBody.Name = "comboBoxFontBody";
            this.comboBoxFontBody.Size = new System.Drawing.Size(222, 30);
            this.comboBoxFontBody.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label1.Location = new System.Drawing.Point(8, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(222, 25);
            this.label1.Text = "Message body text size:";
            // 
            // label2
            // 
            this.label2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label2.Location = new System.Drawing.Point(8, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(222, 25);
            this.label2.Text = "Editor text size:";
            // 
            // comboBoxFontEditor
            // 
            this.comboBoxFontEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxFontEditor.Items.Add("Largest (11)");
            this.comboBoxFontEditor.Items.Add("Larger (10)");
            this.comboBoxFontEditor.Items.Add("Medium (9)");
            this.comboBoxFontEditor.Items.Add("Small (8)");
            this.comboBoxFontEditor.Location = new System.Drawing.Point(8, 95);
            this.comboBoxFontEditor.Name = "comboBoxFontEditor";
            this.comboBoxFontEditor.Size = new System.Drawing.Size(222, 30);
            this.comboBoxFontEditor.TabIndex = 2;
            // 
            // checkBoxAutoSIP
            // 
            this.checkBoxAutoSIP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxAutoSIP.Checked = true;
            this.checkBoxAutoSIP.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAutoSIP.ForeColor = System.Drawing.SystemColors.WindowText;
            this.checkBoxAutoSIP.Location = new System.Drawing.Point(8, 167);
            this.checkBoxAutoSIP.Name = "checkBoxAutoSIP";
            this.checkBoxAutoSIP.Size = new System.Drawing.Size(222, 30);
            this.checkBoxAutoSIP.TabIndex = 4;
            this.checkBoxAutoSIP.Text = "SIP auto show";
            this.checkBoxAutoSIP.Visible = false;
            // 
            // checkBoxWarnURL
            // 
            this.checkBoxWarnURL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxWarnURL.Location = new System.Drawing.Point(8, 131);
            this.checkBoxWarnURL.Name = "checkBoxWarnURL";
            this.checkBoxWarnURL.Size = new System.Drawing.Size(222, 30);
            this.checkBoxWarnURL.TabIndex = 3;
            this.checkBoxWarnURL.Text = "Warn before navigating URL";
            // 
            // ConversationOptionsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 266);
            this.Controls.Add(this.checkBoxWarnURL);
            this.Controls.Add(this.checkBoxAutoSIP);
            this.Controls.Add(this.comboBoxFontEditor);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxFontBody);
            this.Menu = this.mainMenu1;
            this.Name = "ConversationOptionsView";
            this.Text = "View options";
            this.ResumeLayout(false);

        }


        public ConversationOptionsView()
        {
            // This must run first, because setting SelectedIndex on a combo that has no items yet
            // throws.
            InitializeComponent();
            // Item order in both lists is 11, 10, 9, 8, so index = 11 - size; a size outside 8..11
            // maps to the default item.
            switch (GlobalOptions.conversBodyTxtSize)
            {
                case 11:
                    comboBoxFontBody.SelectedIndex = 0;
                    break;
                case 10:
                    comboBoxFontBody.SelectedIndex = 1;
                    break;
                case 9:
                    comboBoxFontBody.SelectedIndex = 2;
                    break;
                case 8:
                    comboBoxFontBody.SelectedIndex = 3;
                    break;
                default:
                    // Unknown body size falls back to Medium (9); the editor list below falls back
                    // to Larger (10).
                    comboBoxFontBody.SelectedIndex = 2;
                    break;
            }
            // The index is recorded after any fallback. For example, a stored size of 12 gives
            // index 2; if the user leaves it alone, nothing is written and 12 stays stored.
            initialBodySizeIndex = comboBoxFontBody.SelectedIndex;
            switch (GlobalOptions.conversEditorTxtSize)
            {
                case 11:
                    comboBoxFontEditor.SelectedIndex = 0;
                    break;
                case 10:
                    comboBoxFontEditor.SelectedIndex = 1;
                    break;
                case 9:
                    comboBoxFontEditor.SelectedIndex = 2;
                    break;
                case 8:
                    comboBoxFontEditor.SelectedIndex = 3;
                    break;
                default:
                    comboBoxFontEditor.SelectedIndex = 1;
                    break;
            }
            initialEditorSizeIndex = comboBoxFontEditor.SelectedIndex;
            // The checkbox start values are not copied. Done compares the checkboxes against
            // GlobalOptions directly.
            checkBoxWarnURL.Checked = GlobalOptions.warnURLNavigation;
            checkBoxAutoSIP.Checked = GlobalOptions.conversAutoSIP;
            // Checked and shown only after the saved value is loaded.
            checkBoxAutoSIP.Visible = true;

        }

        /// <summary>
        /// Done is the only path that changes GlobalOptions or the registry. It writes all four
        /// values together, even if only one changed.
        /// </summary>
        private void menuItemDone_Click(object sender, EventArgs e)
        {
            // Nothing is written when no control differs from its starting value, so pressing Done
            // without changes leaves the registry as it was.
            if (initialBodySizeIndex != comboBoxFontBody.SelectedIndex ||
                initialEditorSizeIndex != comboBoxFontEditor.SelectedIndex ||
                GlobalOptions.warnURLNavigation != checkBoxWarnURL.Checked ||
                GlobalOptions.conversAutoSIP != checkBoxAutoSIP.Checked)
            {
                // Index to size is the reverse of the constructor's map; for example, index 1
                // gives size 10.
                switch (comboBoxFontBody.SelectedIndex)
                {
                    case 0:
                        GlobalOptions.conversBodyTxtSize = 11;
                        break;
                    case 1:
                        GlobalOptions.conversBodyTxtSize = 10;
                        break;
                    case 2:
                        GlobalOptions.conversBodyTxtSize = 9;
                        break;
                    case 3:
                        GlobalOptions.conversBodyTxtSize = 8;
                        break;
                    // Any other index, including -1 for no selection, is saved as 9.
                    default:
                        GlobalOptions.conversBodyTxtSize = 9;
                        break;
                }
                switch (comboBoxFontEditor.SelectedIndex)
                {
                    case 0:
                        GlobalOptions.conversEditorTxtSize = 11;
                        break;
                    case 1:
                        GlobalOptions.conversEditorTxtSize = 10;
                        break;
                    case 2:
                        GlobalOptions.conversEditorTxtSize = 9;
                        break;
                    case 3:
                        GlobalOptions.conversEditorTxtSize = 8;
                        break;
                    // The fallback here is 10, which matches the constructor's default for the
                    // editor list.
                    default:
                        GlobalOptions.conversEditorTxtSize = 10;
                        break;
                }
                // These are set before the registry write, so the rest of the session sees the new
                // values whether or not saving succeeds.
                GlobalOptions.conversAutoSIP = checkBoxAutoSIP.Checked;
                GlobalOptions.warnURLNavigation = checkBoxWarnURL.Checked;
                // If the key cannot be opened, the new values stay in GlobalOptions for this
                // session but are not saved.
                RegistryKey key = GlobalOptions.HKCU_OpenToWriteToRegistry();
                if (key != null)
                {
                    // If a SetValue call throws, finally still closes the key. The exception then
                    // leaves the handler before the form is closed.
                    try
                    {
                        key.SetValue("ConversBodyTxtSize", GlobalOptions.conversBodyTxtSize, RegistryValueKind.DWord);
                        key.SetValue("ConversEditorTxtSize", GlobalOptions.conversEditorTxtSize, RegistryValueKind.DWord);
                        // Booleans are stored as DWORD 1 or 0.
                        key.SetValue("ConversAutoSIP", GlobalOptions.conversAutoSIP ? 1 : 0, RegistryValueKind.DWord);
                        key.SetValue("WarnURLNavigation", GlobalOptions.warnURLNavigation ? 1 : 0, RegistryValueKind.DWord);
                    }
                    finally
                    {
                        key.Close();
                    }
                }
            }
            // Reached both after saving and when nothing changed.
            this.Close();
        }

        private void menuItemCencel_Click(object sender, EventArgs e)
        {
            // Closes without writing anything, so any changes made in the controls are dropped.
            this.Close();
        }

    }
}
