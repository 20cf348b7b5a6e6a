/*
 * A settings page that shows conversation options in a text-size combo and a column of checkboxes,
 * each tied to a GlobalOptions value. Init must run before Done: Init copies every stored value
 * into its control and records the combo's starting index, and the user then edits the controls.
 * Done reads them back, writing the text size with Value and Save only when the index moved, and
 * passing each checkbox state to SaveIfDiff on its option.
 */
using Microsoft.WindowsCE.Forms;
using System.Windows.Forms;
using System.Drawing;

namespace BetterSMS.Options
{
    /// <summary>
    /// Settings page for conversation views. Init loads stored values into the controls and Done
    /// writes them back.
    /// </summary>
    public class OptionsConversation:UserControl,IOptions
    {
        /// <summary>
        /// Combo index chosen in Init, so Done rewrites the text size only if the user picked a
        /// different entry.
        /// </summary>
        int initialSizeIndex;

        private System.ComponentModel.IContainer components;
        private Label label1;
        private ComboBox comboBoxFontBody;
        private CheckBox checkBoxWarnURL;
        private CheckBox checkBoxEmoticons;
        private CheckBox checkBoxSysScrollbar;
        private CheckBox checkBoxCalendarIcon;
        private CheckBox checkBoxFilterIcon;
        private CheckBox checkBoxIncludeTalks;
        private CheckBox checkBoxNewSMS;

        public OptionsConversation()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // Combo items run from largest to smallest: index 0 is 11 and index 3 is 8. This
            // switch, the one in Done and the item list must stay in step.
            switch ((int)GlobalOptions.conversBodyTxtSize)
            {
                case 11: comboBoxFontBody.SelectedIndex = 0; break;
                case 10: comboBoxFontBody.SelectedIndex = 1; break;
                case 9: comboBoxFontBody.SelectedIndex = 2; break;
                case 8: comboBoxFontBody.SelectedIndex = 3; break;
                // Any other stored size shows as Medium (9). For example, a stored 12 shows index
                // 2 and is kept unless the user picks another entry.
                default: comboBoxFontBody.SelectedIndex = 2; break;

            }
            // Recorded after the switch, so it holds the index actually shown, including the
            // fallback 2. For example, a stored 11 records 0, and a stored 12 records 2.
            initialSizeIndex = comboBoxFontBody.SelectedIndex;

            checkBoxWarnURL.Checked = (bool)GlobalOptions.warnURLNavigation;
            checkBoxEmoticons.Checked = (bool)GlobalOptions.showGraphEmos;

            checkBoxSysScrollbar.Checked = (bool)GlobalOptions.conversSysScrollbar;
            // The user can't change this box here, but Done still passes its loaded value back.
            checkBoxSysScrollbar.Enabled = false;

            checkBoxCalendarIcon.Checked = (bool)GlobalOptions.conversCalendarIcon;
            checkBoxFilterIcon.Checked   = (bool)GlobalOptions.conversFiltrIcon;
            checkBoxIncludeTalks.Checked = (bool)GlobalOptions.conversTalksIcon;
            checkBoxNewSMS.Checked       = (bool)GlobalOptions.conversNewSmsIcon;

            // These boxes are hidden but still loaded, so Done hands back their stored values
            // untouched by the user.
            checkBoxCalendarIcon.Visible = false;
            checkBoxFilterIcon.Visible   = false;
            checkBoxIncludeTalks.Visible = false;
        }

        /// <summary>
        /// Needs Init to have run first; otherwise initialSizeIndex keeps its field default of 0,
        /// and any other selected index would overwrite the stored size.
        /// </summary>
        public void Done()
        {
            // Compares indexes, not sizes, so an unlisted stored size is not overwritten just by
            // opening the page.
            if (initialSizeIndex != comboBoxFontBody.SelectedIndex)
            {
                // Maps the combo index back to a size, as the reverse of Init's switch. For
                // example, picking "Larger (10)" gives index 1, which stores 10 and then saves.
                switch (comboBoxFontBody.SelectedIndex)
                {
                    case 0: GlobalOptions.conversBodyTxtSize.Value = 11; break;
                    case 1: GlobalOptions.conversBodyTxtSize.Value = 10; break;
                    case 2: GlobalOptions.conversBodyTxtSize.Value = 9; break;
                    case 3: GlobalOptions.conversBodyTxtSize.Value = 8; break;
                    default: GlobalOptions.conversBodyTxtSize.Value = 9; break;
                }
                GlobalOptions.conversBodyTxtSize.Save();
            }

            // Every checkbox goes through SaveIfDiff, including the disabled and hidden ones,
            // which still carry the values Init loaded.
            GlobalOptions.warnURLNavigation.SaveIfDiff(checkBoxWarnURL.Checked);
            GlobalOptions.showGraphEmos.SaveIfDiff(checkBoxEmoticons.Checked);

            GlobalOptions.conversSysScrollbar.SaveIfDiff(checkBoxSysScrollbar.Checked);

            GlobalOptions.conversCalendarIcon.SaveIfDiff(checkBoxCalendarIcon.Checked);
            GlobalOptions.conversFiltrIcon.SaveIfDiff(checkBoxFilterIcon.Checked);
            GlobalOptions.conversTalksIcon.SaveIfDiff(checkBoxIncludeTalks.Checked);
            GlobalOptions.conversNewSmsIcon.SaveIfDiff(checkBoxNewSMS.Checked);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places controls at fixed pixel points for a 96 DPI design, which AutoScaleMode.Dpi
        /// scales on other screens. The checkboxes stack 20 px apart from y 54, and TabIndex
        /// follows that vertical order. Label and checkbox texts come from Program.lang, but the
        /// combo's four items are fixed strings whose order Init and Done depend on.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.comboBoxFontBody = new ComboBox();
            this.checkBoxWarnURL = new CheckBox();
            this.checkBoxEmoticons = new CheckBox();
            this.checkBoxSysScrollbar = new CheckBox();
            this.checkBoxCalendarIcon = new CheckBox();
            this.checkBoxFilterIcon = new CheckBox();
            this.checkBoxIncludeTalks = new CheckBox();
            this.checkBoxNewSMS = new CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label1.ForeColor = SystemColors.WindowText;
            this.label1.Location = new Point(6, 8);
            this.label1.Name = "label1";
            this.label1.Size = new Size(226, 18);
            this.label1.Text = Program.lang.messBodyTextSize;
            // 
            // comboBoxFontBody
            // 
            this.comboBoxFontBody.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBoxFontBody.Items.Add("Largest (11)");
            this.comboBoxFontBody.Items.Add("Larger (10)");
            this.comboBoxFontBody.Items.Add("Medium (9)");
            this.comboBoxFontBody.Items.Add("Small (8)");
            this.comboBoxFontBody.Location = new Point(6, 26);
            this.comboBoxFontBody.Name = "comboBoxFontBody";
            this.comboBoxFontBody.Size = new Size(226, 22);
            this.comboBoxFontBody.TabIndex = 1;
            // 
            // checkBoxWarnURL
            // 
            this.checkBoxWarnURL.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.checkBoxWarnURL.Location = new Point(6, 74);
            this.checkBoxWarnURL.Name = "checkBoxWarnURL";
            this.checkBoxWarnURL.Size = new Size(228, 20);
            this.checkBoxWarnURL.TabIndex = 3;
            this.checkBoxWarnURL.Text = Program.lang.warnBeforeNavig;
            // 
            // checkBoxEmoticons
            // 
            this.checkBoxEmoticons.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.checkBoxEmoticons.Location = new Point(6, 54);
            this.checkBoxEmoticons.Name = "checkBoxEmoticons";
            this.checkBoxEmoticons.Size = new Size(228, 20);
            this.checkBoxEmoticons.TabIndex = 2;
            this.checkBoxEmoticons.Text = Program.lang.graphEmoticons;
            // 
            // checkBoxSysScrollbar
            // 
            this.checkBoxSysScrollbar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.checkBoxSysScrollbar.Location = new Point(6, 94);
            this.checkBoxSysScrollbar.Name = "checkBoxSysScrollbar";
            this.checkBoxSysScrollbar.Size = new Size(226, 20);
            this.checkBoxSysScrollbar.TabIndex = 4;
            this.checkBoxSysScrollbar.Text = Program.lang.showSystemScrollBar;
            // 
            // checkBoxCalendarIcon
            // 
            this.checkBoxCalendarIcon.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.checkBoxCalendarIcon.Location = new Point(6, 134);
            this.checkBoxCalendarIcon.Name = "checkBoxCalendarIcon";
            this.checkBoxCalendarIcon.Size = new Size(226, 20);
            this.checkBoxCalendarIcon.TabIndex = 6;
            this.checkBoxCalendarIcon.Text = Program.lang.showCalendIcon;
            // 
            // checkBoxFilterIcon
            // 
            this.checkBoxFilterIcon.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.checkBoxFilterIcon.Location = new Point(6, 154);
            this.checkBoxFilterIcon.Name = "checkBoxFilterIcon";
            this.checkBoxFilterIcon.Size = new Size(226, 20);
            this.checkBoxFilterIcon.TabIndex = 7;
            this.checkBoxFilterIcon.Text = Program.lang.showFilterIcon;
            // 
            // checkBoxIncludeTalks
            // 
            this.checkBoxIncludeTalks.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.checkBoxIncludeTalks.Location = new Point(6, 174);
            this.checkBoxIncludeTalks.Name = "checkBoxIncludeTalks";
            this.checkBoxIncludeTalks.Size = new Size(226, 20);
            this.checkBoxIncludeTalks.TabIndex = 8;
            this.checkBoxIncludeTalks.Text = Program.lang.showTalkIcon;
            // 
            // checkBoxNewSMS
            // 
            this.checkBoxNewSMS.Location = new Point(6, 114);
            this.checkBoxNewSMS.Name = "checkBoxNewSMS";
            this.checkBoxNewSMS.Size = new Size(226, 20);
            this.checkBoxNewSMS.TabIndex = 5;
            this.checkBoxNewSMS.Text = Program.lang.showNewSmsIcon;
            // 
            // OptionsConversation
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.checkBoxNewSMS);
            this.Controls.Add(this.checkBoxIncludeTalks);
            this.Controls.Add(this.checkBoxFilterIcon);
            this.Controls.Add(this.checkBoxCalendarIcon);
            this.Controls.Add(this.checkBoxSysScrollbar);
            this.Controls.Add(this.checkBoxEmoticons);
            this.Controls.Add(this.checkBoxWarnURL);
            this.Controls.Add(this.comboBoxFontBody);
            this.Controls.Add(this.label1);
            this.Name = "OptionsConversation";
            this.Size = new Size(240, 201);
            this.ResumeLayout(false);
        }
    }
}
