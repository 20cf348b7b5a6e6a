/*
 * Two-step picker: it first lists the given languages numbered from 1, then replaces them with
 * black and white background choices. Digit keys, Enter and the OK item all go through Result,
 * which acts on currOperation. The language step saves the chosen code, reloads the strings unless
 * the first entry was picked, and switches to the background step. The background step saves the
 * colour scheme and sets DialogResult to Yes, while Exit just closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BetterSMS.MainScreen
{
	public class LangSelectSmForm : Form
	{
		enum CurrOperation
		{
			language,
			background
		}

		CurrOperation currOperation;
		
		private System.ComponentModel.IContainer components;
		private ListView listView1;
		private ColumnHeader columnHeader1;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label label1;

		public LangSelectSmForm(string[,] languages)
		{
			InitializeComponent();

			for (int i = 0; i < languages.GetLength(0); i++)
			{
				listView1.Items.Add(new ListViewItem((i + 1).ToString() + " " + languages[i, 0]));
			}

			// Needs at least one row in languages; with none, Items[0] throws.
			listView1.Items[0].Selected = true;
			listView1.Items[0].Focused = true;
			listView1.Focus();

			currOperation = CurrOperation.language;
		}

		void LoadBackgrounds()
		{
			currOperation = CurrOperation.background;

			label1.Text = Program.lang.chooseStartColors;
			label1.Visible = true;

			listView1.Items.Clear();
			listView1.Items.Add(new ListViewItem("1 " + Program.lang.blackBackground));
			listView1.Items.Add(new ListViewItem("2 " + Program.lang.whiteBackground));

			listView1.Items[0].Selected = true;
			listView1.Items[0].Focused = true;

			DoResize();
			listView1.Focus();
		}

		void DoResize()
		{
			// Returns early while the list has not been created yet.
			if (listView1 == null)
				return;

			if (currOperation == CurrOperation.language)
			{
				listView1.Bounds = this.ClientRectangle;
				columnHeader1.Width = listView1.ClientSize.Width;
			}
			else
			{
				// The list sits 6 pixels below the label: with label1.Bottom at 56 and a client
				// height of 266, it starts at y 62 and is 204 high.
				listView1.Bounds = new Rectangle(0, label1.Bottom + 6, this.ClientRectangle.Width, this.ClientRectangle.Height - label1.Bottom - 6);
				columnHeader1.Width = listView1.ClientSize.Width;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			DoResize();
			base.OnResize(e);
		}

		private void listView1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Only D1 and D2 are mapped, so with more than two languages the others can be chosen
			// only by selection with Enter or OK.
			if (e.KeyCode >= Keys.D1 && e.KeyCode <= Keys.D2)
			{
				// D1 gives index 0 and D2 index 1; pressing 2 calls Result(1).
				Result((int) e.KeyCode - (int) Keys.D1);
			}
			else if (e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				if (listView1.SelectedIndices.Count > 0)
					Result(listView1.SelectedIndices[0]);
			}
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			if (listView1.SelectedIndices.Count > 0)
				Result(listView1.SelectedIndices[0]);
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			Close();
		}

		void Result(int result)
		{
			switch (currOperation)
			{
				case CurrOperation.language:
														                
					// The stored value comes from column 1 of LocalString.languages, while the
					// list shows column 0 of the array given to the constructor.
					GlobalOptions.language.SaveIfDiff(LocalString.languages[result, 1]);
					// Strings are reloaded only when the saved value differs from the first table
					// entry, and the previous cursor is restored afterwards.
					if ((string) GlobalOptions.language != LocalString.languages[0, 1])
					{
						System.Windows.Forms.Cursor cc = System.Windows.Forms.Cursor.Current;
						System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
						Program.lang = LocalString.Load();
						System.Windows.Forms.Cursor.Current = cc;
					}

					LoadBackgrounds();
					break;

				case CurrOperation.background:
					// Index 0 stores default_black and any other index stores default_white.
					GlobalOptions.colorScheme.SaveIfDiff(result == 0 ? "default_black" : "default_white");

					// On a modal form, setting DialogResult closes it and returns Yes to the
					// caller.
					this.DialogResult = DialogResult.Yes;

					break;
			
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout for a 240 by 266 client area; DoResize recomputes the list bounds on
		/// each resize.
		/// </summary>
		private void InitializeComponent()
		{
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.listView1.Columns.Add(this.columnHeader1);
			this.listView1.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Regular);
			this.listView1.FullRowSelect = true;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listView1.Location = new System.Drawing.Point(0, 49);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(240, 217);
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView1_KeyDown);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "ColumnHeader";
			this.columnHeader1.Width = 230;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "OK";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "Exit";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// label1
			// 
			this.label1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.label1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(6, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(231, 50);
			this.label1.Text = "label1";
			this.label1.Visible = false;
			// 
			// LangSelectSmForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 266);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.listView1);
			this.Menu = this.mainMenu1;
			this.Name = "LangSelectSmForm";
			this.Text = "SMS at Hand";
			this.ResumeLayout(false);

		}
	}
}
