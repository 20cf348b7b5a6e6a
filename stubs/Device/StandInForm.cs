// Stands in for the phone's own full-screen windows (contact card, message view, compose form,
// contact chooser, dialer): a plain window where Enter runs Accept and Escape closes it. As the
// phone's window manager does, it comes in front of the program's windows with the keyboard, and
// the program's window it covered is deactivated, and activated again when it closes.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Device
{
    /// <summary>
    /// A phone-sized window; controls are added docked, the Fill one first.
    /// </summary>
    internal class StandInForm : Form
    {
        const int WM_ACTIVATE = 0x0006, WA_INACTIVE = 0, WA_ACTIVE = 1;

        public MethodInvoker Accept;

        /// <summary>
        /// The window this one came in front of, when this one is not modal (a modal one's owner
        /// is activated again by ShowDialog).
        /// </summary>
        private Form behind;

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
        /// A soft key: an entry of the menu bar.
        /// </summary>
        public void SoftKey(string text, MethodInvoker click)
        {
            if (Menu == null)
                Menu = new MainMenu();
            Menu.MenuItems.Add(text, delegate { click(); });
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

        /// <summary>
        /// Comes in front once the program's code that opened it has returned, which may first
        /// close a dialog of its own: the window then in front, the last shown, is the one covered.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            BeginInvoke((MethodInvoker)delegate
            {
                if (!Modal)
                {
                    foreach (Form f in Application.OpenForms)
                        if (f != this && f.Visible)
                            behind = f;
                    if (behind != null)
                        SendActivate(behind, WA_INACTIVE);
                }
                Activate();
                SendActivate(this, WA_ACTIVE);
            });
        }

        /// <summary>
        /// The covered window is activated after the changes this window made have been raised.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (behind != null && !behind.IsDisposed)
                behind.BeginInvoke((MethodInvoker)delegate
                {
                    behind.Activate();
                    SendActivate(behind, WA_ACTIVE);
                });
        }

        /// <summary>
        /// WM_ACTIVATE, which the phone sends to a window when it gains or loses the foreground.
        /// Mono sends it only on the X window manager's report, and drops the loss of the
        /// foreground for a window disabled under a modal dialog, so that window would not be
        /// activated again.
        /// </summary>
        static void SendActivate(Form form, int state)
        {
            Native.Windows.controlWndProc.Invoke(form, new object[] { Message.Create(form.Handle, WM_ACTIVATE, (IntPtr)state, IntPtr.Zero) });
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
