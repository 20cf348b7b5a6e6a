using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using InTheHand.WindowsMobile.PocketOutlook;

namespace BetterSMS.Options
{
	/// <summary>
	/// Contact options page with no controls. Init and Done are empty and exist only to satisfy
	/// IOptions.
	/// </summary>
	public class OptionsContact : System.Windows.Forms.UserControl, IOptions
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// OptionsContact
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Name = "OptionsContact";
			this.Size = new System.Drawing.Size(240, 137);
			this.ResumeLayout(false);
		}
		#endregion

		public OptionsContact()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
		}

		#region IOptions Members

		public void Init()
		{
		}

		public void Done()
		{
		}

		#endregion
	}
}
