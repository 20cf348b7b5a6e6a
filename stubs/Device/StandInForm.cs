// Stands in for the phone's own full-screen windows (contact card, message view, compose form,
// contact chooser): a plain window where Enter runs Accept and Escape closes it.
using System.Drawing;
using System.Windows.Forms;

namespace Device
{
    /// <summary>
    /// A phone-sized window; controls are added docked, the Fill one first.
    /// </summary>
    internal class StandInForm : Form
    {
        public MethodInvoker Accept;

        public StandInForm(string title)
        {
            Text = title;
            ClientSize = new Size(240, 300);
            StartPosition = FormStartPosition.CenterParent;
        }

        public T Add<T>(T control, DockStyle dock) where T : Control
        {
            control.Dock = dock;
            Controls.Add(control);
            return control;
        }

        /// <summary>
        /// A window showing text, closed by Enter or Escape.
        /// </summary>
        public static StandInForm TextWindow(string title, string text)
        {
            StandInForm form = new StandInForm(title);
            TextBox box = form.Add(new TextBox(), DockStyle.Fill);
            box.Multiline = true;
            box.ReadOnly = true;
            box.ScrollBars = ScrollBars.Vertical;
            box.Text = text;
            form.Accept = form.Close;
            return form;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            if (keyData == Keys.Enter && Accept != null)
            {
                Accept();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
