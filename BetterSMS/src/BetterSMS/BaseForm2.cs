/*
 * Replaces the form's native window procedure with a managed one as soon as the handle exists and
 * restores the previous procedure when the handle is destroyed. The managed WndProc picks out
 * hot-key, setting-change, edit-colour and command messages and hands them to virtual hooks that
 * subclasses override. Every message, including the handled ones that the hooks let through, then
 * goes on to the saved original procedure. Attach must run before any message can reach WndProc,
 * because the forwarding call uses _oldWndProc.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Win32;
using System.Drawing.Imaging;

namespace BetterSMS
{
    public class BaseForm2 : Form
    {
        protected const int VK_ESCAPE = 0x1B;
        /// <summary>
        /// Both VK_TBACK and VK_ESCAPE are 27 (0x1B); MOD_KEYUP is the 0x1000 flag in a WM_HOTKEY
        /// modifier word that marks a key release.
        /// </summary>
        protected const int WM_HOTKEY = 0x0312;
        protected const int VK_TBACK = 27;
        protected const int MOD_KEYUP = 4096;

        IntPtr _oldWndProc = IntPtr.Zero;
        IntPtr _hwnd = IntPtr.Zero;
        /// <summary>
        /// Kept in a field so the delegate stays reachable for as long as native code holds the
        /// function pointer made from it; a delegate held only in a local could be collected while
        /// the window still calls it.
        /// </summary>
        Win32Window.WndProc _newWndProc = null;

        /// <summary>
        /// Do the message handler subclassing of the real message handler
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            _newWndProc = new Win32Window.WndProc(this.WndProc);

            // Subclassing happens before base.OnHandleCreated, so messages sent during the rest of
            // handle setup already pass through WndProc.
            Attach();
            base.OnHandleCreated(e);
        }


        private void Attach()
        {
            _hwnd = Handle;

            // SetWindowLong returns the procedure it replaced, and that value is what every
            // unhandled message is later forwarded to; a zero result is treated as failure.
            _oldWndProc =
                Win32Window.SetWindowLong(_hwnd, (int)SetWindowLongParam.GWL_WNDPROC,
                                          Marshal.GetFunctionPointerForDelegate(_newWndProc));

            if (_oldWndProc == IntPtr.Zero)
                throw new Win32Exception();
        }

        /// <summary>
        /// Unsubclass me
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            Detach();
            base.OnHandleDestroyed(e);
        }

        private void Detach()
        {
            // Puts back the procedure saved by Attach; this relies on Attach having run for the
            // same handle.
            IntPtr previousWndProc =
                Win32Window.SetWindowLong(_hwnd, (int)SetWindowLongParam.GWL_WNDPROC, _oldWndProc);

            if (previousWndProc == IntPtr.Zero)
                throw new Win32Exception();
        }


        //For easier override;

        //Back button:
        protected virtual void OnBackKeyPress(object sender, KeyPressEventArgsEx e)
        {
        }
        protected virtual void OnBackKeyPressUp(object sender, KeyPressEventArgsEx e)
        {
        }
        protected virtual void OnSettingChange(IntPtr hWnd, uint msg, uint wparam, int lparam)
        {
        }
        protected virtual void OnCommand(IntPtr hWnd, uint wparam, int lparam)
        {
        }
        protected virtual int OnCTLCOLOREDIT(IntPtr hWnd, uint msg, uint wparam, int lparam)
        {
            return 0;
        }


        /// <summary>
        /// The callback function that gets the window messages.
        /// </summary>
        protected int WndProc(IntPtr hWnd, uint msg, uint wparam, int lparam)
        {
            const int VK_BACK = 8;
            bool handled = false;
            int vk, mod;
            int ret;
            KeyPressEventArgsEx e;

            switch (msg)
            {
                case WM_HOTKEY:
                    // In WM_HOTKEY the high word of lparam carries the virtual key and the low
                    // word carries the modifier flags.
                    vk = Utils.GetHiWord(lparam);
                    mod = Utils.GetLoWord(lparam);
                    e = new KeyPressEventArgsEx((char)vk);

                    if ((mod & MOD_KEYUP) != 0)
                        OnBackKeyPressUp(this, e);
                    else
                        OnBackKeyPress(this, e);

                    handled = e.Handled;

                    // When a handler consumes the Back key (27) and asks for it, a Backspace (8)
                    // is synthesized instead: a key-up on release, a silent key-down otherwise.
                    if (handled && vk == VK_TBACK && e.repressVK_BACK)
                    {
                        if ((mod & MOD_KEYUP) != 0)
                            Win32Key.keybd_event(VK_BACK, 0, Win32Key.KEYEVENTF_KEYUP, UIntPtr.Zero);
                        else
                            Win32Key.keybd_event(VK_BACK, 0, Win32Key.KEYEVENTF_SILENT, UIntPtr.Zero);
                    }

                    // A handled hot key is answered with 0 and never reaches the original
                    // procedure.
                    if (handled) return 0;

                    break;
                case Win32Window.WM_SETTINGCHANGE:
                    OnSettingChange(hWnd, msg, wparam, lparam);
                    break;
                case Win32Window.WM_CTLCOLOREDIT:
                    ret = OnCTLCOLOREDIT(hWnd, msg, wparam, lparam);
                    // A non-zero hook result is returned as the message result; zero lets the
                    // original procedure choose the edit colours.
                    if (ret != 0) return ret;
                    break;
                case Win32Window.WM_COMMAND:
                    OnCommand(hWnd, wparam, lparam);
                    break;
            }

            return Win32Window.CallWindowProc(_oldWndProc, hWnd, msg, wparam, lparam);
        }
    }
}
