/*
 * Dialog that exports conversation history to text or HTML files in the device's Personal folder,
 * either for one contact or for every contact. The constructor sets the talks checkbox and the
 * filter combo from GlobalOptions. menuItemExport_Click builds the file paths and passes each
 * contact, the HTML flag, the talks flag and the filter index to Archives.ExportToFile. The form
 * closes only when that call reports success.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace BetterSMS.ConversationScreen
{
	public class ArchiveForm : System.Windows.Forms.Form
	{
		private MyContactCollection myContacts;
		private MyContact myContact;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.CheckBox checkIncludeTalks;
		private System.Windows.Forms.CheckBox checkBoxAllContacts;
		private System.Windows.Forms.CheckBox checkBoxHTML;
		private System.Windows.Forms.MenuItem menuItemExport;
		private System.Windows.Forms.MenuItem menuItemCancel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboBoxSMSFilter;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public ArchiveForm(MyContactCollection myContacts, MyContact myContact)
		{
			this.myContacts = myContacts;
			this.myContact = myContact;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			checkIncludeTalks.Checked = GlobalOptions.includeTalks;
			// The enum value is used directly as the item index, so its order must match the three
			// items added in InitializeComponent: all messages, only from me, only to me.
			comboBoxSMSFilter.SelectedIndex = (int)GlobalOptions.smsViewFilter;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemExport = new System.Windows.Forms.MenuItem();
			this.menuItemCancel = new System.Windows.Forms.MenuItem();
			this.checkIncludeTalks = new System.Windows.Forms.CheckBox();
			this.checkBoxAllContacts = new System.Windows.Forms.CheckBox();
			this.checkBoxHTML = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxSMSFilter = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItemExport);
			this.mainMenu1.MenuItems.Add(this.menuItemCancel);
			// 
			// menuItemExport
			// 
			this.menuItemExport.Text = Program.lang.export;
			this.menuItemExport.Click += new System.EventHandler(this.menuItemExport_Click);
			// 
			// menuItemCancel
			// 
			this.menuItemCancel.Text = Program.lang.cancel;
			this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
			// 
			// checkIncludeTalks
			// 
			this.checkIncludeTalks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.checkIncludeTalks.ForeColor = System.Drawing.SystemColors.WindowText;
			this.checkIncludeTalks.Location = new System.Drawing.Point(6, 8);
			this.checkIncludeTalks.Name = "checkIncludeTalks";
			this.checkIncludeTalks.Size = new System.Drawing.Size(228, 20);
			this.checkIncludeTalks.TabIndex = 1;
			this.checkIncludeTalks.Text = Program.lang.talks;
			// 
			// checkBoxAllContacts
			// 
			this.checkBoxAllContacts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.checkBoxAllContacts.Location = new System.Drawing.Point(6, 80);
			this.checkBoxAllContacts.Name = "checkBoxAllContacts";
			this.checkBoxAllContacts.Size = new System.Drawing.Size(228, 20);
			this.checkBoxAllContacts.TabIndex = 3;
			this.checkBoxAllContacts.Text = Program.lang.allContacts;
			// 
			// checkBoxHTML
			// 
			this.checkBoxHTML.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.checkBoxHTML.Location = new System.Drawing.Point(6, 100);
			this.checkBoxHTML.Name = "checkBoxHTML";
			this.checkBoxHTML.Size = new System.Drawing.Size(228, 20);
			this.checkBoxHTML.TabIndex = 4;
			this.checkBoxHTML.Text = Program.lang.asHTML;
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.label2.ForeColor = System.Drawing.SystemColors.WindowText;
			this.label2.Location = new System.Drawing.Point(6, 34);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(224, 16);
			this.label2.Text = Program.lang.filter;
			// 
			// comboBoxSMSFilter
			// 
			this.comboBoxSMSFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.comboBoxSMSFilter.Items.Add(Program.lang.allMessages);
			this.comboBoxSMSFilter.Items.Add(Program.lang.onlyFromMe);
			this.comboBoxSMSFilter.Items.Add(Program.lang.onlyToMe);
			this.comboBoxSMSFilter.Location = new System.Drawing.Point(6, 52);
			this.comboBoxSMSFilter.Name = "comboBoxSMSFilter";
			this.comboBoxSMSFilter.Size = new System.Drawing.Size(228, 22);
			this.comboBoxSMSFilter.TabIndex = 2;
			// 
			// ArchiveForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(label2);
			this.Controls.Add(comboBoxSMSFilter);
			this.Controls.Add(checkBoxHTML);
			this.Controls.Add(checkBoxAllContacts);
			this.Controls.Add(checkIncludeTalks);
			this.Menu = this.mainMenu1;
			this.Name = "ArchiveForm";
			this.Text = Program.lang.export;
			this.ResumeLayout(false);
		}
		#endregion

		private void menuItemExport_Click(object sender, System.EventArgs e)
		{
			String path;
			bool result = true;
			if (checkBoxAllContacts.Checked)
			{
				String dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				// The timestamp puts dots between hour and minute because colons are not allowed
				// in Windows file names.
				dir = dir + "\\SAH Export " + DateTime.Now.ToString("yy-MM-dd HH.mm");
				try
				{
					Directory.CreateDirectory(dir);
				}
				catch (Exception ex)
				{
					MessageBox.Show(Program.lang.dirCreationFailed + ex.ToString(), Program.lang.export, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
					return;
				}
				foreach (MyContact mc in myContacts)
				{
					// Invalid file name characters are removed by splitting on them and joining
					// the pieces with "_", so a contact named Ann/Bob becomes Ann_Bob.txt.
					path = dir + "\\" + string.Join("_", mc.Name.Split(Path.GetInvalidFileNameChars())) + (checkBoxHTML.Checked ? ".htm" : ".txt");
					result = Archives.ExportToFile(mc, checkBoxHTML.Checked, checkIncludeTalks.Checked, comboBoxSMSFilter.SelectedIndex, path);
					// The first failed export stops the loop. The form then stays open with no
					// success message, and any files already written remain in the directory.
					if (!result)
						break;
				}
				if (result)
				{
					MessageBox.Show(Program.lang.historyExpToDir + dir, Program.lang.export, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
					this.Close();
				}
			}
			else
			{
				String baseDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				// A single-contact export goes straight into the Personal folder, with the
				// timestamp in the file name instead of in a directory name.
				path = baseDir + "\\" + string.Join("_", myContact.Name.Split(Path.GetInvalidFileNameChars())) + " " + DateTime.Now.ToString("yy-MM-dd HH.mm") + (checkBoxHTML.Checked ? ".htm" : ".txt");
				result = Archives.ExportToFile(myContact, checkBoxHTML.Checked, checkIncludeTalks.Checked, comboBoxSMSFilter.SelectedIndex, path);
				if (result)
				{
					MessageBox.Show(Program.lang.historyExpToFile + path, Program.lang.export, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
					this.Close();
				}
			}
		}

		private void menuItemCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
