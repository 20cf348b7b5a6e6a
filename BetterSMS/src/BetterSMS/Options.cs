/*
 * Builds a Windows CE options screen: a panel holding two font-size drop-downs, one for message
 * body text and one for editor text, plus a hidden SIP auto-show check box.
 */
using Microsoft.WindowsCE.Forms;
using System.Drawing;
using System.Windows.Forms;


namespace BetterSMS {
  public class Options : Form {
    private System.ComponentModel.IContainer components;

    public Options() {
      InitializeComponent();
    }

    /// <summary>
    /// Disposes designer-held components only when called from Dispose().
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.mainMenu1 = new System.Windows.Forms.MainMenu();
      this.panel1 = new System.Windows.Forms.Panel();
      this.checkBoxAutoSIP = new System.Windows.Forms.CheckBox();
      this.comboBoxFontEditor = new System.Windows.Forms.ComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.comboBoxFontBody = new System.Windows.Forms.ComboBox();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.checkBoxAutoSIP);
      this.panel1.Controls.Add(this.comboBoxFontEditor);
      this.panel1.Controls.Add(this.label2);
      this.panel1.Controls.Add(this.label1);
      this.panel1.Controls.Add(this.comboBoxFontBody);
      this.panel1.Location = new System.Drawing.Point(0, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(240, 186);
      // 
      // checkBoxAutoSIP
      // 
      this.checkBoxAutoSIP.Checked = true;
      this.checkBoxAutoSIP.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxAutoSIP.ForeColor = System.Drawing.SystemColors.WindowText;
      this.checkBoxAutoSIP.Location = new System.Drawing.Point(9, 135);
      this.checkBoxAutoSIP.Name = "checkBoxAutoSIP";
      this.checkBoxAutoSIP.Size = new System.Drawing.Size(222, 41);
      this.checkBoxAutoSIP.TabIndex = 8;
      this.checkBoxAutoSIP.Text = "SIP auto show";
      this.checkBoxAutoSIP.Visible = false;
      // 
      // comboBoxFontEditor
      // 
      this.comboBoxFontEditor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.comboBoxFontEditor.Items.Add("Largest (11)");
      this.comboBoxFontEditor.Items.Add("Larger (10)");
      this.comboBoxFontEditor.Items.Add("Medium (9)");
      this.comboBoxFontEditor.Items.Add("Small (8)");
      this.comboBoxFontEditor.Location = new System.Drawing.Point(9, 99);
      this.comboBoxFontEditor.Name = "comboBoxFontEditor";
      this.comboBoxFontEditor.Size = new System.Drawing.Size(222, 30);
      this.comboBoxFontEditor.TabIndex = 7;
      // 
      // label2
      // 
      this.label2.ForeColor = System.Drawing.SystemColors.WindowText;
      this.label2.Location = new System.Drawing.Point(9, 71);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(222, 25);
      this.label2.Text = "Editor text size:";
      // 
      // label1
      // 
      this.label1.ForeColor = System.Drawing.SystemColors.WindowText;
      this.label1.Location = new System.Drawing.Point(9, 10);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(222, 25);
      this.label1.Text = "Message body text size:";
      // 
      // comboBoxFontBody
      // 
      this.comboBoxFontBody.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.comboBoxFontBody.Items.Add("Largest (11)");
      this.comboBoxFontBody.Items.Add("Larger (10)");
      this.comboBoxFontBody.Items.Add("Medium (9)");
      this.comboBoxFontBody.Items.Add("Small (8)");
      this.comboBoxFontBody.Location = new System.Drawing.Point(9, 38);
      this.comboBoxFontBody.Name = "comboBoxFontBody";
      this.comboBoxFontBody.Size = new System.Drawing.Size(222, 30);
      this.comboBoxFontBody.TabIndex = 6;
      // 
      // Options
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoScroll = true;
      this.ClientSize = new System.Drawing.Size(240, 266);
      this.Controls.Add(this.panel1);
      this.Menu = this.mainMenu1;
      this.Name = "Options";
      this.Text = "Options";
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }


    private MainMenu mainMenu1;
    private Panel panel1;
    private CheckBox checkBoxAutoSIP;
    private ComboBox comboBoxFontEditor;
    private Label label2;
    private Label label1;
    private ComboBox comboBoxFontBody;
  }
}
