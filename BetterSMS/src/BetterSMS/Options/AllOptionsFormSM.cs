using System;
using System.Drawing;
using System.Windows.Forms;

namespace BetterSMS.Options
{
    /// <summary>
    /// All the options pages, one under another under their titles. Every page is initialised on
    /// opening; Done saves every page, Cancel saves nothing.
    /// </summary>
    public class AllOptionsFormSM : Form
    {
        private MainMenu mainMenu1;
        private MenuItem menuItemDone;
        private MenuItem menuItemCancel;

        private IOptions[] pages;

        public AllOptionsFormSM()
        {
            InitializeComponent();

            pages = new IOptions[] { new OptionsMain(), new OptionsContact(), new OptionsMessage(), new OptionsConversation(), new OptionsEditor() };
            string[] titles = { Program.lang.mainOptions, Program.lang.contactsOptions, Program.lang.messagesOptions, Program.lang.conversOptions, Program.lang.smsEditorOptions };

            int y = 0;
            for (int i = 0; i < pages.Length; i++)
            {
                Label title = new Label();
                title.Font = new Font("Tahoma", 9F, FontStyle.Bold);
                title.Text = titles[i];
                title.Bounds = new Rectangle(0, y, ClientSize.Width, 20);
                title.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                Controls.Add(title);
                y = title.Bottom;

                UserControl page = (UserControl)pages[i];
                page.Location = new Point(0, y);
                page.Width = ClientSize.Width;
                page.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                Controls.Add(page);
                y = page.Bottom;

                pages[i].Init();
            }
        }

        private void menuItemDone_Click(object sender, EventArgs e)
        {
            foreach (IOptions page in pages)
                page.Done();
            DialogResult = DialogResult.OK;
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.menuItemDone = new MenuItem();
            this.menuItemCancel = new MenuItem();
            this.SuspendLayout();
            // mainMenu1
            this.mainMenu1.MenuItems.Add(this.menuItemDone);
            this.mainMenu1.MenuItems.Add(this.menuItemCancel);
            // menuItemDone
            this.menuItemDone.Text = Program.lang.done;
            this.menuItemDone.Click += new EventHandler(this.menuItemDone_Click);
            // menuItemCancel
            this.menuItemCancel.Text = Program.lang.cancel;
            this.menuItemCancel.Click += new EventHandler(this.menuItemCancel_Click);
            // AllOptionsFormSM
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(240, 266);
            this.Menu = this.mainMenu1;
            this.Name = "AllOptionsFormSM";
            this.Text = Program.lang.options;
            this.ResumeLayout(false);
        }
    }
}
