namespace BetterSMS
{
    partial class OptionsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenuDone;
        private System.Windows.Forms.CheckBox checkBoxLeftMenuKey;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItemCancel;
        private System.Windows.Forms.CheckBox checkBoxShContHis;
        private System.Windows.Forms.ComboBox comboBoxAutorotation;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox checkBoxAutorotation;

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
            this.mainMenuDone = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemCancel = new System.Windows.Forms.MenuItem();
            this.checkBoxLeftMenuKey = new System.Windows.Forms.CheckBox();
            this.checkBoxShContHis = new System.Windows.Forms.CheckBox();
            this.comboBoxAutorotation = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxAutorotation = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // mainMenuDone
            // 
            this.mainMenuDone.MenuItems.Add(this.menuItem1);
            this.mainMenuDone.MenuItems.Add(this.menuItemCancel);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Done";
            this.menuItem1.Click += new System.EventHandler(this.menuItemDone_Click);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
            // 
            // checkBoxLeftMenuKey
            // 
            this.checkBoxLeftMenuKey.Location = new System.Drawing.Point(7, 4);
            this.checkBoxLeftMenuKey.Name = "checkBoxLeftMenuKey";
            this.checkBoxLeftMenuKey.Size = new System.Drawing.Size(223, 30);
            this.checkBoxLeftMenuKey.TabIndex = 0;
            this.checkBoxLeftMenuKey.Text = "Home Screen notification";
            // 
            // checkBoxShContHis
            // 
            this.checkBoxShContHis.Location = new System.Drawing.Point(7, 40);
            this.checkBoxShContHis.Name = "checkBoxShContHis";
            this.checkBoxShContHis.Size = new System.Drawing.Size(223, 30);
            this.checkBoxShContHis.TabIndex = 1;
            this.checkBoxShContHis.Text = "Show contact history";
            // 
            // comboBoxAutorotation
            // 
            this.comboBoxAutorotation.Items.Add("please select");
            this.comboBoxAutorotation.Items.Add("HTC");
            this.comboBoxAutorotation.Location = new System.Drawing.Point(7, 152);
            this.comboBoxAutorotation.Name = "comboBoxAutorotation";
            this.comboBoxAutorotation.Size = new System.Drawing.Size(223, 30);
            this.comboBoxAutorotation.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(7, 119);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(213, 30);
            this.label2.Text = "Choose your phone type:";
            // 
            // checkBoxAutorotation
            // 
            this.checkBoxAutorotation.Location = new System.Drawing.Point(7, 76);
            this.checkBoxAutorotation.Name = "checkBoxAutorotation";
            this.checkBoxAutorotation.Size = new System.Drawing.Size(223, 30);
            this.checkBoxAutorotation.TabIndex = 2;
            this.checkBoxAutorotation.Text = "Auto rotation";
            this.checkBoxAutorotation.CheckStateChanged += new System.EventHandler(this.checkBoxAutorotation_CheckStateChanged);
            // 
            // OptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 266);
            this.Controls.Add(this.checkBoxAutorotation);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxAutorotation);
            this.Controls.Add(this.checkBoxShContHis);
            this.Controls.Add(this.checkBoxLeftMenuKey);
            this.Menu = this.mainMenuDone;
            this.Name = "OptionsForm";
            this.Text = "Options";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
