/*
 * Edits the conversation editor settings held in GlobalOptions. Init copies the stored values into
 * the controls and records the font-size selection. Done then writes back only what changed. Done
 * depends on Init having run first, because the size comparison uses the index that Init recorded.
 */
using System.Windows.Forms;

namespace BetterSMS.Options
{
    public partial class OptionsEditor : UserControl, IOptions
    {
        /// <summary>
        /// This is the combo index as Init left it. Done saves the text size only when the current
        /// index differs from it.
        /// </summary>
        private int initialSizeIndex;

        public OptionsEditor()
        {
            InitializeComponent();
        }

        #region IOptions Members

        public void Init()
        {
            checkBoxAutocorrect.Checked = GlobalOptions.autocorrection;
            checkBoxScrollbar.Checked = GlobalOptions.editorScrollbar;

            // The combo items run 11, 10, 9, 8, so the index is the position of the size in that
            // order. For example, size 9 maps to index 2. Any other stored size, such as 12, falls
            // back to index 1, which shows as 10.
            switch ((int)GlobalOptions.conversEditorTxtSize)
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
            // This is recorded after the fallback. An unlisted stored size such as 12 therefore
            // shows as 10 but is left unchanged unless the user picks a different entry.
            initialSizeIndex = comboBoxFontEditor.SelectedIndex;

            // The auto-SIP checkbox is hidden in the designer, but its value is still loaded here
            // and written back in Done.
            checkBoxAutoSIP.Checked = GlobalOptions.conversAutoSIP;
        }

        public void Done()
        {
            if (initialSizeIndex != comboBoxFontEditor.SelectedIndex)
            {
                // This is the inverse of the mapping in Init. An index outside 0 to 3 stores 10.
                switch (comboBoxFontEditor.SelectedIndex)
                {
                    case 0:
                        GlobalOptions.conversEditorTxtSize.Value = 11;
                        break;
                    case 1:
                        GlobalOptions.conversEditorTxtSize.Value = 10;
                        break;
                    case 2:
                        GlobalOptions.conversEditorTxtSize.Value = 9;
                        break;
                    case 3:
                        GlobalOptions.conversEditorTxtSize.Value = 8;
                        break;
                    default:
                        GlobalOptions.conversEditorTxtSize.Value = 10;
                        break;
                }

                GlobalOptions.conversEditorTxtSize.Save();
            }

            GlobalOptions.autocorrection.SaveIfDiff(checkBoxAutocorrect.Checked);
            GlobalOptions.conversAutoSIP.SaveIfDiff(checkBoxAutoSIP.Checked);
            GlobalOptions.editorScrollbar.SaveIfDiff(checkBoxScrollbar.Checked);
        }

        #endregion
    }
}
