/*
 * Edits the user options in a small dialog. The constructor copies the current GlobalOptions
 * values into the controls. Done compares each control with its GlobalOptions field, updates only
 * the ones that differ, and writes each changed value to its own named registry value under the
 * key from GlobalOptions.HKCU_OpenToWriteToRegistry. The phone-type list is enabled only while the
 * auto rotation box is ticked, both when the form opens and whenever that box changes. Cancel
 * closes the form without touching GlobalOptions or the registry.
 */
using System;
using System.Windows.Forms;
using System.Xml.Schema;

namespace BetterSMS
{
    public partial class OptionsForm : Form
    {
        /// <summary>
        /// InitializeComponent must run first, because the controls read and set below are created
        /// there.
        /// </summary>
        public OptionsForm()
        {
            InitializeComponent();

            checkBoxLeftMenuKey.Checked = GlobalOptions.homeScreenMenu;
            checkBoxShContHis.Checked = GlobalOptions.showContactHistory;

            checkBoxAutorotation.Checked = GlobalOptions.autoRotation;
            // Combo item 0 is the "please select" placeholder, so the stored OEM value is shifted
            // by one. An autoRotationOEM of -1 selects the placeholder and 0 selects "HTC", the
            // only other item; a stored value outside -1..0 would ask for an index the list does
            // not have.
            comboBoxAutorotation.SelectedIndex = GlobalOptions.autoRotationOEM + 1;

            // Setting Checked above raises CheckStateChanged only when the value actually changes,
            // so with auto rotation off the handler never runs. This sets the list's enabled state
            // in either case.
            if (checkBoxAutorotation.Checked)
            {
                comboBoxAutorotation.Enabled = true;
            }
            else
            {
                comboBoxAutorotation.Enabled = false;
            }
        }

        /// <summary>
        /// Each of the four settings is handled on its own. A setting whose control still matches
        /// GlobalOptions is neither reassigned nor written, so Done with no edits only closes the
        /// form. A value is written only when the key opens (non-null), and the key is closed in
        /// finally even if SetValue throws.
        /// </summary>
        private void menuItemDone_Click(object sender, EventArgs e)
        {
            if (GlobalOptions.homeScreenMenu != checkBoxLeftMenuKey.Checked)
            {
                GlobalOptions.homeScreenMenu = checkBoxLeftMenuKey.Checked;
                // Turning the option on only sets the flag; turning it off also removes the
                // existing notification before clearing the flag.
                if (GlobalOptions.homeScreenMenu) TodayScreenNotif.OurNotificationOn = true;
                else
                {
                    TodayScreenNotif.RemoveOurNotification();
                    TodayScreenNotif.OurNotificationOn = false;
                }
                Microsoft.Win32.RegistryKey key = GlobalOptions.HKCU_OpenToWriteToRegistry();
                if (key != null)
                {
                    try
                    {
                        key.SetValue("HomeScreenMenu", GlobalOptions.homeScreenMenu ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
                        // DialogResult becomes OK only when one of the first two settings is
                        // written to the registry; the two rotation settings below never set it.
                        this.DialogResult = DialogResult.OK;
                    }
                    finally { key.Close(); }
                }
            }

            if (checkBoxShContHis.Checked != GlobalOptions.showContactHistory)
            {
                GlobalOptions.showContactHistory = checkBoxShContHis.Checked;

                Microsoft.Win32.RegistryKey key = GlobalOptions.HKCU_OpenToWriteToRegistry();
                if (key != null)
                {
                    try
                    {
                        key.SetValue("ShowContactHistory", GlobalOptions.showContactHistory ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
                        this.DialogResult = DialogResult.OK;
                    }
                    finally { key.Close(); }
                }
            }

            //auto rotate
            if (checkBoxAutorotation.Checked != GlobalOptions.autoRotation)
            {
                // Enabling needs a chosen phone type and a passing sensor check. If either fails,
                // a message box is shown and GlobalOptions.autoRotation keeps its old value, and
                // that old value is then what gets written below.
                if (checkBoxAutorotation.Checked)
                {
                    //its enabled - we need OEM
                    if (comboBoxAutorotation.SelectedIndex == 0)
                    {
                        MessageBox.Show("Can not set autorotation - no phone type set", "Options");
                    }
                    else
                    {
                        //check if supported
                        if (GSensor.IsSensorReady((GSensor.OEMs)(comboBoxAutorotation.SelectedIndex - 1)))
                        {
                            // Reached only when GSensor.IsSensorReady accepted the OEM value
                            // SelectedIndex - 1, e.g. index 1 ("HTC") checked as OEM 0.
                            GlobalOptions.autoRotation = checkBoxAutorotation.Checked;
                        }
                        else
                        {
                            MessageBox.Show("Can not set autorotation for this phone", "Options");
                        }
                    }
                }
                else
                {
                    // Turning rotation off needs no phone type and no sensor check.
                    GlobalOptions.autoRotation = checkBoxAutorotation.Checked;
                }



                Microsoft.Win32.RegistryKey key = GlobalOptions.HKCU_OpenToWriteToRegistry();
                if (key != null)
                {
                    try
                    {
                        key.SetValue("AutoRotation", GlobalOptions.autoRotation ? 1 : 0,
                            Microsoft.Win32.RegistryValueKind.DWord);
                    }
                    finally { key.Close(); }
                }
            }

            //autorotateOEM
            if (comboBoxAutorotation.SelectedIndex != GlobalOptions.autoRotationOEM + 1)
            {
                //selected index 0 - not selected 
                GlobalOptions.autoRotationOEM = comboBoxAutorotation.SelectedIndex - 1;

                // The phone type is saved even while auto rotation is off or was just refused.
                // Choosing the placeholder stores -1.
                Microsoft.Win32.RegistryKey key = GlobalOptions.HKCU_OpenToWriteToRegistry();
                if (key != null)
                {
                    try
                    {
                        key.SetValue("AutoRotationOEM", GlobalOptions.autoRotationOEM,
                            Microsoft.Win32.RegistryValueKind.DWord);
                    }
                    finally { key.Close(); }
                }
            }


            // Close runs on every path through this handler, including after an error message box.
            this.Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The list is usable only while auto rotation is ticked. This does not change the
        /// selection, so a type picked earlier is kept.
        /// </summary>
        private void checkBoxAutorotation_CheckStateChanged(object sender, EventArgs e)
        {
            if (checkBoxAutorotation.Checked)
            {
                comboBoxAutorotation.Enabled = true;
            }
            else
            {
                comboBoxAutorotation.Enabled = false;
            }
        }
    }
}
