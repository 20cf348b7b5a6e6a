/*
 * Shows the three conversation-view filter options and loads their current values from
 * GlobalOptions when the form is built. Done passes each control's value to the matching option's
 * SaveIfDiff and closes the form, while Cancel closes it without writing anything back.
 */
using System;
using System.Windows.Forms;

namespace BetterSMS
{
    public partial class ConversationFilter : Form
    {
        public ConversationFilter()
        {
            InitializeComponent();
            this.SuspendLayout();
            checkIncludeTalks.Checked = (bool)GlobalOptions.includeTalks;
            // The stored filter number is used directly as the list position, so it must match the
            // order in which the designer adds the items: all messages, only from me, only to me.
            comboBoxSMSFilter.SelectedIndex = (int)GlobalOptions.smsViewFilter;
            checkBoxWarnFilter.Checked = (bool)GlobalOptions.warnOfFilterActive;
            this.ResumeLayout(false);
        }

        private void menuItemDone_Click(object sender, EventArgs e)
        {
            GlobalOptions.includeTalks.SaveIfDiff(checkIncludeTalks.Checked);
            GlobalOptions.smsViewFilter.SaveIfDiff(comboBoxSMSFilter.SelectedIndex);
            GlobalOptions.warnOfFilterActive.SaveIfDiff(checkBoxWarnFilter.Checked);
            Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
