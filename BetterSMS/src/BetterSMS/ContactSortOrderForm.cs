/*
 * Dialog that preselects the stored contact sort order, using its numeric value as the combo
 * index. Done writes the selected index back and saves it, and Cancel closes without changing it.
 */
using System;

namespace BetterSMS
{
    public partial class ContactSortOrderForm
    {
        public ContactSortOrderForm()
        {
            InitializeComponent();
            this.SuspendLayout();
            comboSortOrder.SelectedIndex = (int)GlobalOptions.contactsSortOrder;
            this.ResumeLayout();
        }

        private void menuItemDone_Click(object sender, EventArgs e)
        {
            GlobalOptions.contactsSortOrder.Value = comboSortOrder.SelectedIndex;
            GlobalOptions.contactsSortOrder.Save();
            Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
