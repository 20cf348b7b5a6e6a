using System.Windows.Forms;

namespace BetterSMS
{
  partial class MainContactForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private MainMenu mainMenu1;  
    
    private MenuItem menuItem2;
    private MenuItem menuItemConversation;
    private MenuItem menuItem3;
    private MenuItem menuItem12;
    private MenuItem menuItemExit;
    private MenuItem menuItemClearEmpty;
    private MenuItem menuItemLM;
    private MenuItem menuItemNew;
    private MenuItem menuItemAbout;
    private MenuItem menuItemOptions;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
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
      this.menuItemLM = new System.Windows.Forms.MenuItem();
      this.menuItem2 = new System.Windows.Forms.MenuItem();
      this.menuItemConversation = new System.Windows.Forms.MenuItem();
      this.menuItemNew = new System.Windows.Forms.MenuItem();
      this.menuItem3 = new System.Windows.Forms.MenuItem();
      this.menuItemClearEmpty = new System.Windows.Forms.MenuItem();
      this.menuItem12 = new System.Windows.Forms.MenuItem();
      this.menuItemOptions = new System.Windows.Forms.MenuItem();
      this.menuItemAbout = new System.Windows.Forms.MenuItem();
      this.menuItemExit = new System.Windows.Forms.MenuItem();
      this.SuspendLayout();
      // 
      // mainMenu1
      // 
      this.mainMenu1.MenuItems.Add(this.menuItemLM);
      this.mainMenu1.MenuItems.Add(this.menuItem2);
      // 
      // menuItemLM
      // 
      this.menuItemLM.Enabled = true;
      this.menuItemLM.Text = "Call";
      this.menuItemLM.Click += new System.EventHandler(this.menuItemLM_Click);
      // 
      // menuItem2
      // 
      this.menuItem2.MenuItems.Add(this.menuItemConversation);
      this.menuItem2.MenuItems.Add(this.menuItemNew);
      this.menuItem2.MenuItems.Add(this.menuItem3);
      this.menuItem2.MenuItems.Add(this.menuItemClearEmpty);
      this.menuItem2.MenuItems.Add(this.menuItem12);
      this.menuItem2.MenuItems.Add(this.menuItemOptions);
      this.menuItem2.MenuItems.Add(this.menuItemAbout);
      this.menuItem2.MenuItems.Add(this.menuItemExit);
      this.menuItem2.Text = "Menu";
      this.menuItem2.Popup += new System.EventHandler(this.menuItem2_Popup);
      // 
      // menuItemConversation
      // 
      this.menuItemConversation.Text = "Conversation";
      this.menuItemConversation.Click += new System.EventHandler(this.menuItemConversation_Click);
      // 
      // menuItemNew
      // 
      this.menuItemNew.Text = "To New Contact";
      this.menuItemNew.Click += new System.EventHandler(this.menuItemNew_Click);
      // 
      // menuItem3
      // 
      this.menuItem3.Text = "-";
      // 
      // menuItemClearEmpty
      // 
      this.menuItemClearEmpty.Text = "Clear Empty Contacts";
      this.menuItemClearEmpty.Click += new System.EventHandler(this.menuItemClearEmpty_Click);
      // 
      // menuItem12
      // 
      this.menuItem12.Text = "-";
      // 
      // menuItemOptions
      // 
      this.menuItemOptions.Text = "Options...";
      this.menuItemOptions.Click += new System.EventHandler(this.menuItemOptions_Click);
      // 
      // menuItemAbout
      // 
      this.menuItemAbout.Text = "About";
      this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
      // 
      // menuItemExit
      // 
      this.menuItemExit.Text = "Exit";
      this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
      // 
      // MainContactForm
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.ClientSize = new System.Drawing.Size(240, 266);
      this.ForeColor = System.Drawing.SystemColors.WindowText;
      this.KeyPreview = true;
      this.Menu = this.mainMenu1;
      this.Name = "MainContactForm";
      this.Text = "SMS at Hand";
      this.Closed += new System.EventHandler(this.OnClose);
      this.ResumeLayout(false);
    }
    #endregion
  }
}
