namespace BetterSMS.Options
{
    partial class OptionsMessage
    {
        /// <summary> 
        /// Variable nécessaire au concepteur.
        /// </summary> 
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.CheckBox checkBoxHomeScreenNotif;
        private System.Windows.Forms.CheckBox checkBoxSlpash;

        private System.Windows.Forms.CheckBox checkBoxWarnDeleting;
        private System.Windows.Forms.CheckBox checkBoxUseUnicode;


        private System.Windows.Forms.CheckBox checkBoxSentNotif;
        private System.Windows.Forms.CheckBox checkBoxWarnFilter;

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Composant Windows Form

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxHomeScreenNotif = new System.Windows.Forms.CheckBox();
            this.checkBoxSlpash = new System.Windows.Forms.CheckBox();
            this.checkBoxWarnDeleting = new System.Windows.Forms.CheckBox();
            this.checkBoxUseUnicode = new System.Windows.Forms.CheckBox();
            this.checkBoxSentNotif = new System.Windows.Forms.CheckBox();
            this.checkBoxWarnFilter = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxHomeScreenNotif
            // 
            this.checkBoxHomeScreenNotif.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.checkBoxHomeScreenNotif.Location = new System.Drawing.Point(6, 28);
            this.checkBoxHomeScreenNotif.Name = "checkBoxHomeScreenNotif";
            this.checkBoxHomeScreenNotif.Size = new System.Drawing.Size(228, 20);
            this.checkBoxHomeScreenNotif.TabIndex = 2;
            this.checkBoxHomeScreenNotif.Text = Program.lang.homeScreenMenuNotif;
            // 
            // checkBoxSlpash
            // 
            this.checkBoxSlpash.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.checkBoxSlpash.Location = new System.Drawing.Point(6, 48);
            this.checkBoxSlpash.Name = "checkBoxSlpash";
            this.checkBoxSlpash.Size = new System.Drawing.Size(228, 20);
            this.checkBoxSlpash.TabIndex = 3;
            this.checkBoxSlpash.Text = Program.lang.homeScreenSplashNotif;
            // 
            // checkBoxWarnDeleting
            // 
            this.checkBoxWarnDeleting.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.checkBoxWarnDeleting.Location = new System.Drawing.Point(6, 88);
            this.checkBoxWarnDeleting.Name = "checkBoxWarnDeleting";
            this.checkBoxWarnDeleting.Size = new System.Drawing.Size(228, 20);
            this.checkBoxWarnDeleting.TabIndex = 5;
            this.checkBoxWarnDeleting.Text = Program.lang.warnWhenDeleting;
            // 
            // checkBoxWarnFilter
            // 
            this.checkBoxWarnFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                       | System.Windows.Forms.AnchorStyles.Right));
            this.checkBoxWarnFilter.Location = new System.Drawing.Point(6, 108);
            this.checkBoxWarnFilter.Name = "checkBoxWarnDeleting";
            this.checkBoxWarnFilter.Size = new System.Drawing.Size(228, 20);
            this.checkBoxWarnFilter.TabIndex = 6;
            this.checkBoxWarnFilter.Text = Program.lang.warnOfFilter;
            // 
            // checkBoxUseUnicode
            // 
            this.checkBoxUseUnicode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.checkBoxUseUnicode.ForeColor = System.Drawing.SystemColors.WindowText;
            this.checkBoxUseUnicode.Location = new System.Drawing.Point(6, 68);
            this.checkBoxUseUnicode.Name = "checkBoxUseUnicode";
            this.checkBoxUseUnicode.Size = new System.Drawing.Size(228, 20);
            this.checkBoxUseUnicode.TabIndex = 4;
            this.checkBoxUseUnicode.Text = Program.lang.useUnicode;
            // 
            // checkBoxSentNotif
            // 
            this.checkBoxSentNotif.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.checkBoxSentNotif.ForeColor = System.Drawing.SystemColors.WindowText;
            this.checkBoxSentNotif.Location = new System.Drawing.Point(6, 8);
            this.checkBoxSentNotif.Name = "checkBoxSentNotif";
            this.checkBoxSentNotif.Size = new System.Drawing.Size(228, 20);
            this.checkBoxSentNotif.TabIndex = 1;
            this.checkBoxSentNotif.Text = Program.lang.showSentNotifiation;

            // 
            // OptionsMessage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.checkBoxSlpash);
            this.Controls.Add(this.checkBoxHomeScreenNotif);
            this.Controls.Add(this.checkBoxWarnDeleting);
            this.Controls.Add(this.checkBoxWarnFilter);
            this.Controls.Add(this.checkBoxUseUnicode);
            this.Controls.Add(this.checkBoxSentNotif);
            this.Name = "OptionsMessage";
            this.Size = new System.Drawing.Size(240, 137);
            this.ResumeLayout(false);

        }

        #endregion


    }
}
