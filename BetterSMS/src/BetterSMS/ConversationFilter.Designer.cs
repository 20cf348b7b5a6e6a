namespace BetterSMS
{
    partial class ConversationFilter
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemDone = new System.Windows.Forms.MenuItem();
            this.menuItemCancel = new System.Windows.Forms.MenuItem();
            this.checkIncludeTalks = new System.Windows.Forms.CheckBox();
            this.comboBoxSMSFilter = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxWarnFilter = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemDone);
            this.mainMenu1.MenuItems.Add(this.menuItemCancel);
            // 
            // menuItemDone
            // 
            this.menuItemDone.Text = "Done";
            this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
            // 
            // checkIncludeTalks
            // 
            this.checkIncludeTalks.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkIncludeTalks.ForeColor = System.Drawing.SystemColors.WindowText;
            this.checkIncludeTalks.Location = new System.Drawing.Point(6, 8);
            this.checkIncludeTalks.Name = "checkIncludeTalks";
            this.checkIncludeTalks.Size = new System.Drawing.Size(224, 20);
            this.checkIncludeTalks.TabIndex = 0;
            this.checkIncludeTalks.Text = Program.lang.talks;
            // 
            // comboBoxSMSFilter
            // 
            this.comboBoxSMSFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSMSFilter.Items.Add(Program.lang.allMessages);
            this.comboBoxSMSFilter.Items.Add(Program.lang.onlyFromMe);
            this.comboBoxSMSFilter.Items.Add(Program.lang.onlyToMe);
            this.comboBoxSMSFilter.Location = new System.Drawing.Point(6, 52);
            this.comboBoxSMSFilter.Name = "comboBoxSMSFilter";
            this.comboBoxSMSFilter.Size = new System.Drawing.Size(226, 22);
            this.comboBoxSMSFilter.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label1.Location = new System.Drawing.Point(8, 34);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(224, 18);
            this.label1.Text = Program.lang.filter;
            // 
            // checkBoxWarnFilter
            // 
            this.checkBoxWarnFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxWarnFilter.Checked = true;
            this.checkBoxWarnFilter.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxWarnFilter.ForeColor = System.Drawing.SystemColors.WindowText;
            this.checkBoxWarnFilter.Location = new System.Drawing.Point(6, 80);
            this.checkBoxWarnFilter.Name = "checkBoxWarnFilter";
            this.checkBoxWarnFilter.Size = new System.Drawing.Size(224, 20);
            this.checkBoxWarnFilter.TabIndex = 3;
            this.checkBoxWarnFilter.Text = Program.lang.warnOfFilter;
            // 
            // ConversationFilter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 266);
            this.Controls.Add(this.checkBoxWarnFilter);
            this.Controls.Add(this.comboBoxSMSFilter);
            this.Controls.Add(this.checkIncludeTalks);
            this.Controls.Add(this.label1);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.Menu = this.mainMenu1;
            this.Name = "ConversationFilter";
            this.Text = Program.lang.filter;
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.CheckBox checkIncludeTalks;
        private System.Windows.Forms.MenuItem menuItemDone;
        private System.Windows.Forms.MenuItem menuItemCancel;
        private System.Windows.Forms.ComboBox comboBoxSMSFilter;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBoxWarnFilter;
    }
}
