/*
 * A settings page for three options: start at boot, interface language, and auto rotation with a
 * phone type. It writes back only what the user changed. Init must run before Done, because it
 * fills both combos, reads GlobalOptions and stores in autostart whether the startup shortcut
 * exists. Done compares each control with GlobalOptions or with that stored flag, then saves a
 * setting, creates or deletes the shortcut, starts or tears down the sensor, or reloads
 * Program.lang. Init, AddAutostart and RemoveAutoStart build the same shortcut path: the shell's
 * Startup folder, a backslash, APP_TITLE and ".lnk".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Win32;
using Microsoft.WindowsCE.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using buttons = System.Windows.Forms.MessageBoxButtons;
using Sensors;

namespace BetterSMS.Options
{
    public class OptionsMain : UserControl, IOptions
    {
        #region Controls
        private IContainer components;
        private CheckBox checkBoxAutorotation;
        private ComboBox comboBoxAutorotation;
        private CheckBox checkBoxAutostart;
        private ComboBox comboLang;
        private Label LabelLang;
        #endregion

        /// <summary>
        /// Stays -1 when the stored language matches no table row, which leaves the combo with no
        /// selection; Done then keeps the stored language.
        /// </summary>
        private int langIndex = -1;

        #region ctor
        public OptionsMain()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.checkBoxAutorotation = new CheckBox();
            this.comboBoxAutorotation = new ComboBox();
            this.checkBoxAutostart = new CheckBox();
            this.comboLang = new ComboBox();
            this.LabelLang = new Label();
            this.SuspendLayout();
            // checkBoxAutorotation
            this.checkBoxAutorotation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.checkBoxAutorotation.Location = new Point(6, 84);
            this.checkBoxAutorotation.Name = "checkBoxAutorotation";
            this.checkBoxAutorotation.Size = new Size(228, 20);
            this.checkBoxAutorotation.TabIndex = 5;
            this.checkBoxAutorotation.Text = "Auto rotation";
            this.checkBoxAutorotation.CheckStateChanged += new EventHandler(this.checkBoxAutorotation_CheckStateChanged);
            // comboBoxAutorotation
            this.comboBoxAutorotation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBoxAutorotation.Location = new Point(6, 106);
            this.comboBoxAutorotation.Name = "comboBoxAutorotation";
            this.comboBoxAutorotation.Size = new Size(228, 22);
            this.comboBoxAutorotation.TabIndex = 6;
            // checkBoxAutostart
            this.checkBoxAutostart.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.checkBoxAutostart.Location = new Point(6, 8);
            this.checkBoxAutostart.Name = "checkBoxAutostart";
            this.checkBoxAutostart.Size = new Size(228, 20);
            this.checkBoxAutostart.TabIndex = 1;
            this.checkBoxAutostart.Text = "Start at boot";
            // comboLang
            this.comboLang.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboLang.Location = new Point(6, 54);
            this.comboLang.Name = "comboLang";
            this.comboLang.Size = new Size(228, 22);
            this.comboLang.TabIndex = 4;
            // LabelLang
            this.LabelLang.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.LabelLang.Location = new Point(6, 34);
            this.LabelLang.Name = "LabelLang";
            this.LabelLang.Size = new Size(228, 18);
            this.LabelLang.Text = "Language:";
            // OptionsMain
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.LabelLang);
            this.Controls.Add(this.comboLang);
            this.Controls.Add(this.checkBoxAutostart);
            this.Controls.Add(this.comboBoxAutorotation);
            this.Controls.Add(this.checkBoxAutorotation);
            this.Name = "OptionsMain";
            this.Size = new Size(240, 185);
            this.ResumeLayout(false);
        }
        #endregion

        #region IOptions
        /// <summary>
        /// Init options
        /// </summary>
        public void Init()
        {
            //lang
            checkBoxAutorotation.Text = Program.lang.autoRotation;
            checkBoxAutostart.Text = Program.lang.startAtBoot;
            LabelLang.Text = Program.lang.languageChoice + ":";

            comboBoxAutorotation.BeginUpdate();
            comboBoxAutorotation.Items.Clear();
            comboBoxAutorotation.Items.Add(Program.lang.choosePhoneType);
            comboBoxAutorotation.Items.Add("HTC");
            comboBoxAutorotation.Items.Add("HTC2");
            comboBoxAutorotation.EndUpdate();

            comboLang.BeginUpdate();
            comboLang.Items.Clear();
            // Column 0 of each languages row is the name shown in the combo, and column 1 is the
            // code compared with GlobalOptions.language, so combo index i maps to row i.
            for (int i = 0; i < LocalString.languages.GetLength(0); i++)
            {
                comboLang.Items.Add(LocalString.languages[i, 0]);
                if ((string)GlobalOptions.language == LocalString.languages[i, 1])
                    langIndex = i;
            }
            comboLang.SelectedIndex = langIndex;
            comboLang.EndUpdate();

            checkBoxAutorotation.Checked = (bool)GlobalOptions.autoRotation;
            // The combo's first row is the phone-type prompt, so its index is the stored value
            // plus one: stored -1 selects the prompt, stored 0 selects "HTC" and stored 1 selects
            // "HTC2".
            comboBoxAutorotation.SelectedIndex = (int)GlobalOptions.autoRotationOEM + 1;
            if (checkBoxAutorotation.Checked)
                comboBoxAutorotation.Enabled = true;
            else
                comboBoxAutorotation.Enabled = false;

            // autostart records the shortcut state seen here; Done compares the checkbox with it
            // rather than with the disk, to tell whether the user toggled the box.
            string startUpFolder = GetFolderPath(Environment.SpecialFolder.Startup);
            string Link = startUpFolder + "\\" + Program.APP_TITLE + ".lnk";

            autostart = File.Exists(Link);
            checkBoxAutostart.Checked = autostart;
        }

        public void Done()
        {
            // The phone type is saved even when auto rotation stays off, and choosing the prompt
            // (index 0) stores -1.
            if (comboBoxAutorotation.SelectedIndex != (int)GlobalOptions.autoRotationOEM + 1)
            {
                GlobalOptions.autoRotationOEM.Value = comboBoxAutorotation.SelectedIndex - 1;
                GlobalOptions.autoRotationOEM.Save();
            }

            if (checkBoxAutorotation.Checked != (bool)GlobalOptions.autoRotation)
            {
                if (checkBoxAutorotation.Checked)
                {
                    // Turning rotation on needs a chosen phone type and a true result from
                    // GSensor.CreateSensor. If either is missing, a message is shown, the stored
                    // flag is left unchanged and the Save below still runs.
                    if (comboBoxAutorotation.SelectedIndex == 0)
                        MessageBox.Show(Program.lang.canNotSetAutoRot, "Options");
                    else
                        if (GSensor.CreateSensor())
                            GlobalOptions.autoRotation.Value = checkBoxAutorotation.Checked;
                        else
                            MessageBox.Show(Program.lang.canNotSetAutoRot2, "Options");

                }
                else
                {
                    // Turning rotation off stores false before the sensor is removed and disposed.
                    GlobalOptions.autoRotation.Value = checkBoxAutorotation.Checked;
                    GSensor.Remove();
                    GSensor.DisposeSensor();
                }
                GlobalOptions.autoRotation.Save();
            }

            if (autostart != checkBoxAutostart.Checked)
            {
                if (checkBoxAutostart.Checked)
                    AddAutostart();
                else
                    RemoveAutoStart();
            }

            if (comboLang.SelectedIndex != -1 && LocalString.languages[comboLang.SelectedIndex, 1] != (string)GlobalOptions.language)
            {
                // Column 1 holds the code that is stored. Program.lang is reloaded before the
                // message, so the message text comes from the freshly loaded strings.
                GlobalOptions.language.SaveIfDiff(LocalString.languages[comboLang.SelectedIndex, 1]);
                Program.lang = LocalString.Load();
                MessageBox.Show(Program.lang.restartToEffect, "SMS at Hand");
            }
        }

        /// <summary>
        /// Does nothing when the shortcut already exists. Otherwise it points a new shortcut at the
        /// running assembly, quoted so a path with spaces stays one target, and shows a message if
        /// the shell call returns false.
        /// </summary>
        public static void AddAutostart()
        {
            string startUpFolder = GetFolderPath(Environment.SpecialFolder.Startup);
            string Link = startUpFolder + "\\" + Program.APP_TITLE + ".lnk";

            bool shortcutExists = File.Exists(Link);
            if (shortcutExists)
                return;

            string path = Assembly.GetExecutingAssembly().Location;

            if (!Aygshell.SHCreateShortcut(Link, "\"" + path + "\""))
            {
                MessageBox.Show(Program.lang.unableNotSetAutoRot);
            }
        }

        [DllImport("coredll.dll")]
        static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, int nFolder, bool fCreate);

        /// <summary>
        /// The phone's folder, as its shell gives it (Mono has no Startup or Start Menu folder).
        /// </summary>
        public static string GetFolderPath(Environment.SpecialFolder folder)
        {
            // 260 is the Windows MAX_PATH length. The SpecialFolder value is passed as the shell
            // folder ID, and fCreate false leaves a missing folder uncreated.
            StringBuilder path = new StringBuilder(260);
            SHGetSpecialFolderPath(IntPtr.Zero, path, (int)folder, false);
            return path.ToString();
        }

        /// <summary>
        /// Any exception from the existence check or the delete is caught and shown as a message,
        /// so Done goes on to the language step.
        /// </summary>
        public static void RemoveAutoStart()
        {
            string startUpFolder = GetFolderPath(Environment.SpecialFolder.Startup);
            string Link = startUpFolder + "\\" + Program.APP_TITLE + ".lnk";

            try
            {
                if (File.Exists(Link))
                    File.Delete(Link);
            }
            catch
            {
                MessageBox.Show(Program.lang.unableToResetBoot);
            }
        }
        #endregion

        #region Private variable
        bool autostart;
        #endregion

        #region Controls methods
        /// <summary>
        /// Keeps the phone-type combo usable only while auto rotation is checked, the same rule
        /// Init applies after loading.
        /// </summary>
        private void checkBoxAutorotation_CheckStateChanged(object sender, EventArgs e)
        {
            if (checkBoxAutorotation.Checked)
                comboBoxAutorotation.Enabled = true;
            else
                comboBoxAutorotation.Enabled = false;
        }
        #endregion
    }
}
