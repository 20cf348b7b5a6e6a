// Stands in for the phone's window manager: the window functions of coredll.dll, reached through
// stubs/native/win.c. A window is the Windows Forms control behind its handle, the native "edit"
// window a multiline TextBox; a window procedure set with SetWindowLong(GWL_WNDPROC) gets the
// messages the stand-in routes to it, and passing them on to the procedure it replaced gives the
// control's own handling.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Device.Native
{
    /// <summary>
    /// The window functions, on the program's controls.
    /// </summary>
    public static class Windows
    {
        const int WM_SIZE = 0x0005, WM_SETFOCUS = 0x0007, WM_KILLFOCUS = 0x0008, WM_PAINT = 0x000F,
            WM_KEYDOWN = 0x0100, WM_KEYUP = 0x0101, WM_CHAR = 0x0102, WM_COMMAND = 0x0111,
            WM_CTLCOLOREDIT = 0x0133, WM_HOTKEY = 0x0312, EN_CHANGE = 0x0300;
        const int WM_SETFONT = 0x0030, EM_GETSEL = 0x00B0, EM_SETSEL = 0x00B1, EM_LINESCROLL = 0x00B6,
            EM_GETLINECOUNT = 0x00BA, EM_REPLACESEL = 0x00C2, EM_LIMITTEXT = 0x00C5, EM_LINEFROMCHAR = 0x00C9,
            EM_GETFIRSTVISIBLELINE = 0x00CE;
        const int WS_VISIBLE = 0x10000000, WS_BORDER = 0x00800000, WS_VSCROLL = 0x00200000,
            ES_MULTILINE = 0x0004, ES_WANTRETURN = 0x1000;
        const int GWL_WNDPROC = -4, SW_HIDE = 0, VK_ESCAPE = 0x1B, MOD_KEYUP = 0x1000, KEYEVENTF_KEYUP = 2;

        delegate int WndProc(IntPtr hWnd, uint msg, uint wParam, int lParam);
        delegate IntPtr CreateWindowExFn(int exStyle, [MarshalAs(UnmanagedType.LPWStr)] string className,
            [MarshalAs(UnmanagedType.LPWStr)] string windowName, int style, int x, int y, int width, int height,
            IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);
        delegate bool HwndFn(IntPtr hWnd);
        delegate IntPtr SendMessageFn(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        delegate bool ShowWindowFn(IntPtr hWnd, int cmd);
        delegate bool SetWindowPosFn(IntPtr hWnd, IntPtr after, int x, int y, int cx, int cy, uint flags);
        delegate int GetTextLengthFn(IntPtr hWnd);
        delegate int GetTextFn(IntPtr hWnd, IntPtr buffer, int maxCount);
        delegate bool SetTextFn(IntPtr hWnd, [MarshalAs(UnmanagedType.LPWStr)] string text);
        delegate IntPtr SetFocusFn(IntPtr hWnd);
        delegate IntPtr GetWindowFn();
        delegate uint ThreadProcessIdFn(IntPtr hWnd, IntPtr processId);
        delegate IntPtr SetWindowLongFn(IntPtr hWnd, int index, IntPtr newLong);
        delegate void KeybdEventFn(byte vk, byte scan, uint flags, UIntPtr extraInfo);

        /// <summary>
        /// In the order of the table in win.c; kept here so the function pointers stay valid.
        /// </summary>
        static readonly Delegate[] exports =
        {
            new CreateWindowExFn(CreateWindowEx), new HwndFn(DestroyWindow), new SendMessageFn(SendMessage),
            new ShowWindowFn(ShowWindow), new SetWindowPosFn(SetWindowPos), new GetTextLengthFn(GetWindowTextLength),
            new GetTextFn(GetWindowText), new SetTextFn(SetWindowText), new SetFocusFn(SetFocus), new GetWindowFn(GetFocus),
            new HwndFn(SetForegroundWindow), new GetWindowFn(GetForegroundWindow),
            new ThreadProcessIdFn(GetWindowThreadProcessId), new SetWindowLongFn(SetWindowLong), new KeybdEventFn(KeybdEvent)
        };

        public static void Register(IntPtr table)
        {
            for (int i = 0; i < exports.Length; i++)
                Marshal.WriteIntPtr(table, i * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(exports[i]));
        }

        [DllImport("libdevice.so")]
        static extern int CallWindowProc(IntPtr proc, IntPtr hWnd, uint msg, uint wParam, int lParam);

        /// <summary>
        /// The window procedures the program set, by window.
        /// </summary>
        static readonly Dictionary<IntPtr, IntPtr> procs = new Dictionary<IntPtr, IntPtr>();

        /// <summary>
        /// The procedure a window has before the program sets one: the control's own handling.
        /// </summary>
        static readonly WndProc defaultProc = DefaultProc;
        static readonly IntPtr defaultProcPtr = Marshal.GetFunctionPointerForDelegate(defaultProc);

        /// <summary>
        /// The messages being routed, innermost last, with the control's own handling of each.
        /// </summary>
        static readonly List<Routed> routing = new List<Routed>();

        internal static readonly MethodInfo controlWndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

        static bool backKeyRouted;

        /// <summary>
        /// Hands a message to the window's procedure. handle is the control's own handling, run
        /// when the procedure passes the message on, or at once if the window has no procedure.
        /// </summary>
        internal static int Route(IntPtr hWnd, int msg, int wParam, int lParam, Func<int> handle)
        {
            IntPtr proc;
            if (!procs.TryGetValue(hWnd, out proc))
                return handle();
            routing.Add(new Routed { hWnd = hWnd, msg = msg, handle = handle });
            try
            {
                return CallWindowProc(proc, hWnd, (uint)msg, (uint)wParam, lParam);
            }
            finally
            {
                routing.RemoveAt(routing.Count - 1);
            }
        }

        static int DefaultProc(IntPtr hWnd, uint msg, uint wParam, int lParam)
        {
            for (int i = routing.Count - 1; i >= 0; i--)
                if (routing[i].hWnd == hWnd && routing[i].msg == (int)msg)
                    return routing[i].handle();
            return 0;
        }

        class Routed
        {
            public IntPtr hWnd;
            public int msg;
            public Func<int> handle;
        }

        static IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style, int x, int y,
            int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param)
        {
            if (string.Compare(className, "edit", true) != 0)
                return IntPtr.Zero;
            EditWindow edit = new EditWindow((int)menu);
            edit.Multiline = (style & ES_MULTILINE) != 0;
            edit.AcceptsReturn = (style & ES_WANTRETURN) != 0;
            edit.ScrollBars = (style & WS_VSCROLL) != 0 ? ScrollBars.Vertical : ScrollBars.None;
            edit.BorderStyle = (style & WS_BORDER) != 0 ? BorderStyle.FixedSingle : BorderStyle.None;
            edit.Visible = (style & WS_VISIBLE) != 0;
            edit.Bounds = new Rectangle(x, y, width, height);
            edit.Text = windowName;
            // A new child window is at the bottom of its siblings.
            edit.Parent = Control.FromHandle(parent);
            return edit.Handle;
        }

        static bool DestroyWindow(IntPtr hWnd)
        {
            Control c = Control.FromHandle(hWnd);
            if (c == null)
                return false;
            procs.Remove(hWnd);
            c.Dispose();
            return true;
        }

        static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            TextBox edit = Control.FromHandle(hWnd) as TextBox;
            if (edit == null)
                return IntPtr.Zero;
            int w = (int)(long)wParam, l = (int)(long)lParam, length = edit.TextLength;
            switch (msg)
            {
                case WM_SETFONT:
                    edit.Font = FontOf(wParam);
                    break;
                case EM_LIMITTEXT:
                    edit.MaxLength = w;
                    break;
                case EM_GETSEL:
                    int start = edit.SelectionStart, end = start + edit.SelectionLength;
                    if (wParam != IntPtr.Zero)
                        Marshal.WriteInt32(wParam, start);
                    if (lParam != IntPtr.Zero)
                        Marshal.WriteInt32(lParam, end);
                    return (IntPtr)(end << 16 | start);
                case EM_SETSEL:
                    if (w < 0)
                        edit.SelectionLength = 0;
                    else
                    {
                        w = Math.Min(w, length);
                        l = l < 0 ? length : Math.Min(l, length);
                        edit.Select(Math.Min(w, l), Math.Abs(l - w));
                    }
                    break;
                case EM_REPLACESEL:
                    edit.SelectedText = Marshal.PtrToStringUni(lParam);
                    break;
                case EM_GETLINECOUNT:
                    return (IntPtr)(LineOf(edit, length) + 1);
                case EM_LINEFROMCHAR:
                    return (IntPtr)LineOf(edit, w < 0 ? edit.SelectionStart : w);
                case EM_GETFIRSTVISIBLELINE:
                    return (IntPtr)FirstVisibleLine(edit);
                case EM_LINESCROLL:
                    ScrollTo(edit, FirstVisibleLine(edit) + l);
                    return (IntPtr)1;
            }
            return IntPtr.Zero;
        }

        [DllImport("gdiplus")]
        static extern int GdipGetFamily(IntPtr font, out IntPtr family);

        [DllImport("gdiplus", CharSet = CharSet.Unicode)]
        static extern int GdipGetFamilyName(IntPtr family, StringBuilder name, int language);

        [DllImport("gdiplus")]
        static extern int GdipDeleteFontFamily(IntPtr family);

        [DllImport("gdiplus")]
        static extern int GdipGetFontSize(IntPtr font, out float size);

        [DllImport("gdiplus")]
        static extern int GdipGetFontStyle(IntPtr font, out FontStyle style);

        [DllImport("gdiplus")]
        static extern int GdipGetFontUnit(IntPtr font, out GraphicsUnit unit);

        /// <summary>
        /// The font behind an HFONT, which is a GDI+ font here (Font.ToHfont).
        /// </summary>
        static Font FontOf(IntPtr hfont)
        {
            IntPtr family;
            StringBuilder name = new StringBuilder(32);
            float size;
            FontStyle style;
            GraphicsUnit unit;
            GdipGetFamily(hfont, out family);
            GdipGetFamilyName(family, name, 0);
            GdipDeleteFontFamily(family);
            GdipGetFontSize(hfont, out size);
            GdipGetFontStyle(hfont, out style);
            GdipGetFontUnit(hfont, out unit);
            return new Font(name.ToString(), size, style, unit);
        }

        /// <summary>
        /// The line, counted from 0 (Mono's TextBox counts from 1), of a character.
        /// </summary>
        static int LineOf(TextBox edit, int index)
        {
            return edit.GetLineFromCharIndex(index) - edit.GetLineFromCharIndex(0);
        }

        static int FirstVisibleLine(TextBox edit)
        {
            return LineOf(edit, Math.Max(edit.GetCharIndexFromPosition(new Point(1, 1)), 0));
        }

        /// <summary>
        /// Scrolls the line to the top, as far as the text goes, by scrolling the caret into view
        /// at the end and then at the line; the selection is kept.
        /// </summary>
        static void ScrollTo(TextBox edit, int line)
        {
            int start = edit.SelectionStart, length = edit.SelectionLength;
            edit.Select(edit.TextLength, 0);
            edit.ScrollToCaret();
            int first = edit.GetFirstCharIndexFromLine(Math.Max(line, 0));
            edit.Select(first < 0 ? edit.TextLength : first, 0);
            edit.ScrollToCaret();
            edit.Select(start, length);
        }

        static bool ShowWindow(IntPtr hWnd, int cmd)
        {
            Control c = Control.FromHandle(hWnd);
            bool wasVisible = c.Visible;
            c.Visible = cmd != SW_HIDE;
            return wasVisible;
        }

        static bool SetWindowPos(IntPtr hWnd, IntPtr after, int x, int y, int cx, int cy, uint flags)
        {
            Control.FromHandle(hWnd).SetBounds(x, y, cx, cy);
            return true;
        }

        static int GetWindowTextLength(IntPtr hWnd)
        {
            return Control.FromHandle(hWnd).Text.Length;
        }

        static int GetWindowText(IntPtr hWnd, IntPtr buffer, int maxCount)
        {
            string text = Control.FromHandle(hWnd).Text;
            int n = Math.Min(text.Length, maxCount - 1);
            Marshal.Copy(text.ToCharArray(0, n), 0, buffer, n);
            Marshal.WriteInt16(buffer, n * 2, 0);
            return n;
        }

        static bool SetWindowText(IntPtr hWnd, string text)
        {
            Control c = Control.FromHandle(hWnd);
            EditWindow edit = c as EditWindow;
            // A multiline edit does not report text set this way with EN_CHANGE.
            if (edit != null)
                edit.settingText = true;
            c.Text = text;
            if (edit != null)
            {
                // As the phone's edit control: the caret at the start, nothing selected.
                edit.Select(0, 0);
                edit.settingText = false;
            }
            return true;
        }

        static IntPtr SetFocus(IntPtr hWnd)
        {
            IntPtr previous = GetFocus();
            Control.FromHandle(hWnd).Focus();
            return previous;
        }

        static IntPtr GetFocus()
        {
            foreach (Form form in Application.OpenForms)
            {
                Control focused = Focused(form);
                if (focused != null)
                    return focused.Handle;
            }
            return IntPtr.Zero;
        }

        static Control Focused(Control c)
        {
            if (c.Focused)
                return c;
            foreach (Control child in c.Controls)
            {
                Control focused = Focused(child);
                if (focused != null)
                    return focused;
            }
            return null;
        }

        /// <summary>
        /// The lowest bit set asks for the window's owned windows too; a form brings them along.
        /// Without a window manager to activate it, the form takes the focus itself.
        /// </summary>
        static bool SetForegroundWindow(IntPtr hWnd)
        {
            Form form = (Control.FromHandle(hWnd) ?? Control.FromHandle((IntPtr)((long)hWnd & ~1L))) as Form;
            if (form == null)
                return false;
            form.Activate();
            if (!form.ContainsFocus)
                form.Focus();
            return true;
        }

        /// <summary>
        /// The form that has the focus.
        /// </summary>
        static IntPtr GetForegroundWindow()
        {
            Control focused = Control.FromHandle(GetFocus());
            return focused == null ? IntPtr.Zero : focused.TopLevelControl.Handle;
        }

        static uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr processId)
        {
            Control c = Control.FromHandle(hWnd);
            if (processId != IntPtr.Zero)
                Marshal.WriteInt32(processId, c == null ? 0 : Process.GetCurrentProcess().Id);
            return c == null ? 0 : (uint)Environment.CurrentManagedThreadId;
        }

        static IntPtr SetWindowLong(IntPtr hWnd, int index, IntPtr newLong)
        {
            if (index != GWL_WNDPROC || Control.FromHandle(hWnd) == null)
                return IntPtr.Zero;
            IntPtr previous;
            if (!procs.TryGetValue(hWnd, out previous))
                previous = defaultProcPtr;
            if (newLong == defaultProcPtr)
                procs.Remove(hWnd);
            else
                procs[hWnd] = newLong;
            if (!backKeyRouted && Control.FromHandle(hWnd) is Form)
            {
                Application.AddMessageFilter(new BackKey());
                backKeyRouted = true;
            }
            return previous;
        }

        /// <summary>
        /// Puts a key into the input of the focused control, after the message being handled.
        /// </summary>
        static void KeybdEvent(byte vk, byte scan, uint flags, UIntPtr extraInfo)
        {
            Control c = Control.FromHandle(GetFocus());
            if (c == null)
                return;
            bool up = (flags & KEYEVENTF_KEYUP) != 0;
            c.BeginInvoke((MethodInvoker)delegate
            {
                Key(c, up ? WM_KEYUP : WM_KEYDOWN, vk);
                // Back, Enter and Space also type their character.
                if (!up && (vk == (byte)Keys.Back || vk == (byte)Keys.Enter || vk == (byte)Keys.Space))
                    Key(c, WM_CHAR, vk);
            });
        }

        static void Key(Control c, int msg, int code)
        {
            Message m = Message.Create(c.Handle, msg, (IntPtr)code, (IntPtr)1);
            if (!c.PreProcessMessage(ref m))
                controlWndProc.Invoke(c, new object[] { m });
        }

        /// <summary>
        /// The phone's Back key, Escape here, comes to a form with its own window procedure as
        /// WM_HOTKEY (the key in the high word, MOD_KEYUP on release); if the procedure passes it
        /// on, the key goes its usual way. While the form's menu is open the key is the menu's. A
        /// press is one window's: a release whose key went down elsewhere (in a window or menu
        /// that closed on it) is dropped.
        /// </summary>
        class BackKey : IMessageFilter
        {
            static readonly PropertyInfo menuTracker = typeof(Control).GetProperty("ActiveTracker", BindingFlags.Instance | BindingFlags.NonPublic);
            IntPtr pressedIn;

            public bool PreFilterMessage(ref Message m)
            {
                if ((m.Msg != WM_KEYDOWN && m.Msg != WM_KEYUP) || (int)(long)m.WParam != VK_ESCAPE)
                    return false;
                Control c = Control.FromHandle(m.HWnd);
                Form form = c == null ? null : c.FindForm();
                IntPtr window = form == null || menuTracker.GetValue(form, null) != null ? IntPtr.Zero : form.Handle;
                if (m.Msg == WM_KEYDOWN)
                    pressedIn = window;
                else if (window != pressedIn)
                    return true;
                if (!procs.ContainsKey(window))
                    return false;
                bool passedOn = false;
                Route(window, WM_HOTKEY, 0, VK_ESCAPE << 16 | (m.Msg == WM_KEYUP ? MOD_KEYUP : 0), () => { passedOn = true; return 0; });
                return !passedOn;
            }
        }

        /// <summary>
        /// The native multiline edit window.
        /// </summary>
        class EditWindow : TextBox
        {
            static readonly int[] routed = { WM_SIZE, WM_SETFOCUS, WM_KILLFOCUS, WM_PAINT, WM_KEYDOWN, WM_KEYUP, WM_CHAR };
            readonly int id;
            internal bool settingText;

            public EditWindow(int id)
            {
                this.id = id;
            }

            protected override void WndProc(ref Message m)
            {
                if (Array.IndexOf(routed, m.Msg) < 0)
                {
                    base.WndProc(ref m);
                    return;
                }
                if (m.Msg == WM_SETFOCUS || m.Msg == WM_KILLFOCUS)
                {
                    // The phone tells a window of a focus change once the focus has moved, so
                    // GetFocus already answers the new focus.
                    base.WndProc(ref m);
                    Route(Handle, m.Msg, (int)(long)m.WParam, (int)(long)m.LParam, () => 0);
                    return;
                }
                if (m.Msg == WM_PAINT)
                    ColourFromParent();
                Message msg = m;
                m.Result = (IntPtr)Route(Handle, m.Msg, (int)(long)m.WParam, (int)(long)m.LParam, () =>
                {
                    base.WndProc(ref msg);
                    return (int)(long)msg.Result;
                });
            }

            /// <summary>
            /// Asks the parent for the colours with WM_CTLCOLOREDIT: the DC's text colour and the
            /// brush it returns; by default the system's.
            /// </summary>
            void ColourFromParent()
            {
                IntPtr dc = Gdi.CreateDC();
                Gdi.SetTextColor(dc, Gdi.ColorRef(SystemColors.WindowText));
                int brush = Route(Parent.Handle, WM_CTLCOLOREDIT, (int)dc, (int)Handle, () => 0);
                ForeColor = Gdi.Color(Gdi.SetTextColor(dc, 0));
                BackColor = Gdi.BrushColor((IntPtr)brush, SystemColors.Window);
                Gdi.DeleteDC(dc);
            }

            protected override void OnTextChanged(EventArgs e)
            {
                base.OnTextChanged(e);
                if (!settingText && Parent != null)
                    Route(Parent.Handle, WM_COMMAND, EN_CHANGE << 16 | id, (int)Handle, () => 0);
            }
        }
    }
}
