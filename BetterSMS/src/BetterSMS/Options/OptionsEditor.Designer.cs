namespace BetterSMS.Options
{
    partial class OptionsEditor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.checkBoxAutocorrect = new System.Windows.Forms.CheckBox();
            this.checkBoxAutoSIP = new System.Windows.Forms.CheckBox();
            this.comboBoxFontEditor = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxScrollbar = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxAutocorrect
            // 
            this.checkBoxAutocorrect.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxAutocorrect.ForeColor = System.Drawing.SystemColors.WindowText;
            this.checkBoxAutocorrect.Location = new System.Drawing.Point(6, 60);
            this.checkBoxAutocorrect.Name = "checkBoxAutocorrect";
            this.checkBoxAutocorrect.Size = new System.Drawing.Size(228, 20);
            this.checkBoxAutocorrect.TabIndex = 2;
            this.checkBoxAutocorrect.Text = Program.lang.autoCorrectCapitals;
            // 
            // checkBoxAutoSIP
            // 
            this.checkBoxAutoSIP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxAutoSIP.ForeColor = System.Drawing.SystemColors.WindowText;
            this.checkBoxAutoSIP.Location = new System.Drawing.Point(6, 100);
            this.checkBoxAutoSIP.Name = "checkBoxAutoSIP";
            this.checkBoxAutoSIP.Size = new System.Drawing.Size(228, 20);
            this.checkBoxAutoSIP.TabIndex = 4;
            this.checkBoxAutoSIP.Text = Program.lang.sipAutoshow;
            this.checkBoxAutoSIP.Visible = false;
            // 
            // comboBoxFontEditor
            // 
            this.comboBoxFontEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxFontEditor.Items.Add("Largest (11)");
            this.comboBoxFontEditor.Items.Add("Larger (10)");
            this.comboBoxFontEditor.Items.Add("Medium (9)");
            this.comboBoxFontEditor.Items.Add("Small (8)");
            this.comboBoxFontEditor.Location = new System.Drawing.Point(6, 26);
            this.comboBoxFontEditor.Name = "comboBoxFontEditor";
            this.comboBoxFontEditor.Size = new System.Drawing.Size(228, 22);
            this.comboBoxFontEditor.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label2.Location = new System.Drawing.Point(6, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(228, 18);
            this.label2.Text = Program.lang.editorTextSize;
            // 
            // checkBoxScrollbar
            // 
            this.checkBoxScrollbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxScrollbar.Location = new System.Drawing.Point(6, 80);
            this.checkBoxScrollbar.Name = "checkBoxScrollbar";
            this.checkBoxScrollbar.Size = new System.Drawing.Size(228, 20);
            this.checkBoxScrollbar.TabIndex = 3;
            this.checkBoxScrollbar.Text = Program.lang.showScrollBar;
            // 
            // OptionsEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.checkBoxScrollbar);
            this.Controls.Add(this.checkBoxAutoSIP);
            this.Controls.Add(this.comboBoxFontEditor);
            this.Controls.Add(this.checkBoxAutocorrect);
            this.Controls.Add(this.label2);
            this.Name = "OptionsEditor";
            this.Size = new System.Drawing.Size(240, 129);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxAutocorrect;
        private System.Windows.Forms.CheckBox checkBoxAutoSIP;
        private System.Windows.Forms.ComboBox comboBoxFontEditor;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox checkBoxScrollbar;
    }
}
