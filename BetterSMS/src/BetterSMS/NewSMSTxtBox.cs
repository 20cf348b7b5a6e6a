/*
 * Wraps a native multiline edit window created on a parent form, with a managed status label under
 * it that shows the SMS character status. The edit window's procedure is replaced by WndProc,
 * which forwards every message to the original procedure. Around focus, key, character, paint,
 * size and IME messages it also raises events, runs autocorrection and calls UpdateHeight.
 * UpdateHeight resizes the box from its line count, growing upward from a fixed bottom edge, and
 * the Bounds setter splits that rectangle between the edit window and the label. Font must be set
 * before any sizing, since both line heights come from it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using Win32;
using Message = Win32.Message;

namespace BetterSMS
{
    class NewSMSTxtBox : IDisposable
    {
        public event EventHandler LinesCountChange;
        public event EventHandler AboutToLoseFocus;
        public event EventHandler LostFocus;
        public event EventHandler GotFocus;
        public event EventHandler VisibleChange;

        private const int WS_CHILD = 0x40000000;
        private const int WS_VSCROLL = 0x00200000;
        private const int WS_TABSTOP = 0x00010000;
        private const int ES_MULTILINE = 0x0004;
        private const int ES_AUTOVSCROLL = 0x0040;
        private const int ES_WANTRETURN = 0x1000;
        private const int EM_SETRECT = 0x00B3;
        private const int EM_LIMITTEXT = 0x00C5;
        private const int EM_GETFIRSTVISIBLELINE = 0x00CE;

        public IntPtr hwndEdit;
        /// <summary>
        /// Pixel height of one editor line, measured in the Font setter; it stays zero until a font
        /// is assigned.
        /// </summary>
        int lineHeight;
        private int lineHeightStatus;
        /// <summary>
        /// Starts at -1 so the first UpdateHeight call always sees a change and sizes the box.
        /// </summary>
        private int linesShown = -1;
        private int maxLinesToShow = 1;
        Rectangle bounds;
        /// <summary>
        /// True while an IME composition is in progress, so WM_CHAR does not trigger autocorrection
        /// mid-composition; cleared on key down and at the end of composition.
        /// </summary>
        bool imeComposition;
        Form parent;

        IntPtr oldWndProc = IntPtr.Zero;
        /// <summary>
        /// Held in a field so the delegate stays reachable while native code holds its function
        /// pointer; otherwise the garbage collector could free it.
        /// </summary>
        Win32Window.WndProc newWndProc = null;

        private Label statusOfTxt;
        private bool isUnicodeSet = true;
        /// <summary>
        /// Pixels reserved around the text area, used both for the formatting rectangle in WM_SIZE
        /// and in the height formulas.
        /// </summary>
        private readonly int SPACE_FOR_BORDER = 2;
        /// <summary>
        /// GDI brush handle shared by all instances and rebuilt on every color scheme change; zero
        /// means none has been created yet.
        /// </summary>
        public static int bkgBrush = 0;
        public static int bkgBrushColor;
        public static int textColor;

        static NewSMSTxtBox() // static constructor
        {
            InitPaints();
            
		    SahColorScheme.colorChangeEvent += new ColorChangeHandler(InitPaints);
        }

        private static void InitPaints()
        {
            // The previous brush is deleted before a new one is made, so each scheme change does
            // not leak a GDI object.
            if (bkgBrush != 0)
            {
                Win32GDI.DeleteObject((IntPtr)bkgBrush);
            }
            // Packs the color as 0x00BBGGRR, the Win32 COLORREF order; e.g. R=255, G=128, B=0
            // gives 0x0080FF.
            bkgBrushColor = (SahColorScheme.editorBkg.B << 16) + (SahColorScheme.editorBkg.G << 8) + (int)SahColorScheme.editorBkg.R;
            bkgBrush = Win32GDI.CreateSolidBrush(bkgBrushColor);
            textColor = (SahColorScheme.editorText.B << 16) + (SahColorScheme.editorText.G << 8) + (int)SahColorScheme.editorText.R;
        }

        public NewSMSTxtBox(Form parent) : base()
        {
            this.parent = parent; 
            // Position and size here are placeholders replaced later by the Bounds setter. The
            // scrollbar option is read only at creation.
            hwndEdit = Win32Window.CreateWindowEx(
                0, "edit", "NewSMSTxtBox",
                ((bool)GlobalOptions.editorScrollbar ? WS_VSCROLL : 0) | WS_TABSTOP | WS_CHILD |
                ES_MULTILINE | ES_AUTOVSCROLL | ES_WANTRETURN,
                10, 10, 50, 50, parent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero
               );

            if(hwndEdit == IntPtr.Zero)
            {
                throw new ApplicationException("New SMS Text Box Creation Failed");
            }

            // Caps the edit control at 0xFFF, that is 4095, characters.
            Win32Window.SendMessage(hwndEdit, EM_LIMITTEXT, 0xFFF, 0);

            // The label stays hidden until Visible is set to true, and its rectangle comes from
            // the Bounds setter.
            statusOfTxt = new Label();
            statusOfTxt.Visible = false;
            statusOfTxt.Parent = parent;
            statusOfTxt.ForeColor = SahColorScheme.editorStatusText;
            statusOfTxt.BackColor = SahColorScheme.editorStatusBkg;
            statusOfTxt.Text = "";
            menuNames = new string[] {Program.lang.undo, Program.lang.cut, Program.lang.copy, Program.lang.paste, Program.lang.clear, Program.lang.selAll};
            // Subclassing comes last, once hwndEdit is known to be valid and the label exists,
            // because WndProc reaches the label through UpdateHeight and Bounds.
            SetHook(); 
        }

        public void Dispose()
        {
            // The original procedure is restored before the window is destroyed, so destruction
            // messages go to the edit control's own procedure rather than to this object's
            // delegate.
            Unhook();
            Win32Window.DestroyWindow(hwndEdit);
        }
        
        public bool Visible
        {
            set
            {
                if(value == true)
                {
                    // Rereads the encoding option and colors on each show, so UpdateStatusTxt
                    // counts characters with the current setting.
                    isUnicodeSet = GlobalOptions.IsUnicodeSetForSMS();
                    statusOfTxt.ForeColor = SahColorScheme.editorStatusText;
                    statusOfTxt.BackColor = SahColorScheme.editorStatusBkg;
                    UpdateStatusTxt();
                    Win32Window.ShowWindow(hwndEdit, (int)Win32Window.ShowW.SW_SHOW);
                }
                else
                {
                    Win32Window.ShowWindow(hwndEdit, (int)Win32Window.ShowW.SW_HIDE);
                }
                statusOfTxt.Visible = value;
                if (VisibleChange != null)
                    VisibleChange(this,EventArgs.Empty);
            }
            // Reports the label's visibility, which the setter keeps in step with the edit window.
            get { return statusOfTxt.Visible; }
        }


        public Rectangle Bounds
        {
            get
            {
                return bounds;
            }
            set
            {
                // The label takes lineHeightStatus pixels at the bottom and the edit window gets
                // the rest; e.g. height 80 with a 16 px status puts the label at Bottom-16 and
                // leaves the edit window 64 px.
                bounds = value;
                //adjust status
                statusOfTxt.Bounds = new Rectangle(value.X, value.Bottom - lineHeightStatus, value.Width, lineHeightStatus);
                Win32Window.SetWindowPos(hwndEdit, IntPtr.Zero, value.X, value.Y, value.Width, value.Height-statusOfTxt.Bounds.Height, SWP.NOZORDER);      
            }
        }

        private string[] menuNames;

        public string Text
        {
            get
            {
                return Win32Window.GetWindowText(hwndEdit);
            }
            set
            {
                Win32Window.SetWindowText(hwndEdit, value);
            }
        }

        public int CursorPos
        {
            // EM_SETSEL with equal start and end places the caret without a selection.
            set { Win32Window.SendMessage(hwndEdit, (int)Message.EM_SETSEL, value, value); }
            get
            {
                int a = 0;
                int b = 0;
                // EM_GETSEL fills the selection start and end, and only the start is returned;
                // with no selection it is the caret position.
                Win32Window.SendMessage(hwndEdit, (int)Message.EM_GETSEL, ref a, ref b);
                return a;
            }
        }

        public int ScrollPos
        {
            // EM_LINESCROLL scrolls by a relative number of lines, while the getter returns the
            // zero-based index of the first visible line.
            set { Win32Window.SendMessage(hwndEdit, (int)Message.EM_LINESCROLL, 0, value); }
            get { return (int)Win32Window.SendMessage(hwndEdit, EM_GETFIRSTVISIBLELINE, 0, 0); }
        }

        public void Focus()
        {
            Win32Window.SetFocus(hwndEdit);
        }

        public Font Font
        {
            set 
            {
                // The status label uses the same face and style, one point smaller.
                statusOfTxt.Font = new Font(value.Name, value.Size - 1, value.Style);
                Win32Window.SendMessage(hwndEdit, (int)Message.WM_SETFONT, value.ToHfont(), 0);

                using(Graphics g = parent.CreateGraphics())
                {
                    // The height of "A" in each font is taken as the line height for the formulas
                    // in UpdateHeight and LinesForHeight.
                    lineHeight = (int)g.MeasureString("A", value).Height;
                    lineHeightStatus = (int)g.MeasureString("A", statusOfTxt.Font).Height;
                }
            }
        }

        public bool Focused
        {
            get 
            {
                // True only when the native edit window itself has keyboard focus, not the parent
                // form.
                return (Win32Window.GetFocus() == hwndEdit);
            }
        }

        public void InserText(string text)
        {
            // wParam 1 makes the replacement undoable; the text replaces the current selection or
            // is inserted at the caret.
            Win32Window.SendMessage(hwndEdit, (int)Edit.EM_REPLACESEL, 1, text);
        }

        public int ActualLinesCount
        {
            get 
            {
                // Counts lines as the control wraps them, so a long wrapped paragraph counts as
                // several lines; empty text still counts as one line.
                return (int)Win32Window.SendMessage(hwndEdit, (int)Message.EM_GETLINECOUNT, IntPtr.Zero, 0);
            }
        }

        public int LinesShown
        {
            get { return linesShown; }
        }

        /// <summary>
        /// Uses the line count capped at MaxLinesToShow. When that differs from linesShown, or
        /// boundaryHasChanged is true, it resizes the box, keeping the bottom edge, and returns
        /// true. LinesCountChange fires only for content-driven changes, not for caller-driven
        /// boundary changes.
        /// </summary>
        public bool UpdateHeight(bool boundaryHasChanged)
        {
            int newLines = ActualLinesCount;
            if (newLines > MaxLinesToShow)
                newLines = MaxLinesToShow;
            if (newLines != linesShown || boundaryHasChanged)
            {
                linesShown = newLines;
                // E.g. 3 lines of 20 px with a 16 px status line: 60 + 2 + 2 + 16 = 80 px.
                int h = (linesShown*lineHeight) + SPACE_FOR_BORDER + SPACE_FOR_BORDER + lineHeightStatus;
                // The top moves up as the height grows, so the box expands upward from a fixed
                // bottom.
                Bounds = new Rectangle(Bounds.X, Bounds.Bottom - h, Bounds.Width, h);
                if (LinesCountChange != null && !boundaryHasChanged)
                    LinesCountChange(this, null);
                return true;
            }
            return false;
        }

        public void LinesForHeight(int maxHeight, out int linesCount, out int resHeight)
        {
            int spaceForStatus = SPACE_FOR_BORDER + SPACE_FOR_BORDER + lineHeightStatus;
            linesCount = ((maxHeight - spaceForStatus) / lineHeight);
            resHeight = linesCount * lineHeight + spaceForStatus;
        }

        public int MaxLinesToShow
        {
            get
            {
                return maxLinesToShow;
            }
            set
            {
                maxLinesToShow = value;
            }
        }
        public int LineHeight
        {
            get
            {
                return lineHeight;
            }
        }

        private int CurrentLineNo()
        {
            // EM_LINEFROMCHAR with -1 returns the zero-based line holding the caret, or the start
            // of the selection.
            return (int)Win32Window.SendMessage(hwndEdit, (int)Message.EM_LINEFROMCHAR, -1, 0);
        }

        public void UpdateStatusTxt()
        {
            // Rebuilt from the whole window text on each call; within this class only the Visible
            // setter calls it.
            statusOfTxt.Text = Utils.CharsOfSmsStatus(Text, isUnicodeSet);
        }

        /// <summary>
        /// Runs TextCorrection.FirstCapitalLetter at the caret. Only when that reports a change is
        /// the text rewritten, the caret restored and the view scrolled so the caret line stays
        /// visible.
        /// </summary>
        void Autocorrection()
        {
            string theText = Text;
            int cursorPosition = CursorPos;
            int scrollPos = ScrollPos;
            if(TextCorrection.FirstCapitalLetter(ref theText, cursorPosition))
            {
                Text = theText;
                CursorPos = cursorPosition;
                int toScroll = CurrentLineNo() - LinesShown + 1 - scrollPos;
                if (toScroll > 0)
                    ScrollPos = scrollPos + toScroll;
                else
                    ScrollPos = scrollPos;
            }
        }


        /// <summary>
        /// Subclasses the edit window; WndProc forwards messages through oldWndProc, which this
        /// call fills in.
        /// </summary>
        private void SetHook()
        {
            newWndProc = new Win32Window.WndProc(this.WndProc);

            // Set the new window procedure (WndProc)
            if (hwndEdit == IntPtr.Zero)
                throw new InvalidOperationException(
                    "Handle for control has not been created");

            // The previous procedure is kept so every message can be forwarded
            // to it and restored on Unhook.
            oldWndProc = Win32Window.SetWindowLong(hwndEdit, (int)SetWindowLongParam.GWL_WNDPROC, Marshal.GetFunctionPointerForDelegate(newWndProc));
        }

        public void Unhook()
        {
            // Remove the hook by restoring the previous Window Procedure (WndProc)
            if (hwndEdit == IntPtr.Zero)
                throw new InvalidOperationException(
                    "Handle for control has not been created");
            // Puts back the procedure saved by SetHook; after this WndProc gets no messages and
            // none of the events fire.
            Win32Window.SetWindowLong(hwndEdit, (int)SetWindowLongParam.GWL_WNDPROC, oldWndProc);
        }

        /// <summary>
        /// The new Window Procedure (WndProc)
        /// </summary>
        int WndProc(IntPtr hWnd, uint msg, uint wParam, int lParam)
        {
            int res = 0;
            switch 	(msg)
            {
                // The low word of lParam is the new width and the high word the height. Default
                // handling runs first, then the formatting rectangle is inset by SPACE_FOR_BORDER
                // at the left, top and bottom.
                case 0x0005: // WM_SIZE
                    int height = (lParam >> 16);
                    res = Win32Window.CallWindowProc(oldWndProc, hWnd, msg, wParam, lParam);
                    Win32GDI.RECT rect = new Win32GDI.RECT(SPACE_FOR_BORDER, SPACE_FOR_BORDER, (lParam & 0xFFFF), height - SPACE_FOR_BORDER);
                    Win32Window.SendMessage(hWnd, EM_SETRECT, 0, ref rect);
                    break;
                case 0x0007: // WM_SETFOCUS
                    // The event is raised before the edit control processes the focus change;
                    // WM_KILLFOCUS below follows the same order.
                    if (GotFocus != null)
                        GotFocus(this, EventArgs.Empty);
                    res = Win32Window.CallWindowProc(oldWndProc, hWnd, msg, wParam, lParam);
                    break;
                case 0x0008: // WM_KILLFOCUS
                    if (LostFocus != null)
                        LostFocus(this, EventArgs.Empty);
                    res = Win32Window.CallWindowProc(oldWndProc, hWnd, msg, wParam, lParam);
                    break;
                case 0x000F: // WM_PAINT
                    // Height is rechecked on every paint, so text changes that arrive without key
                    // messages still resize the box before drawing.
                    UpdateHeight(false);
                    res = Win32Window.CallWindowProc(oldWndProc, hWnd, msg, wParam, lParam);
                    break;
                case 0x0100: // WM_KEYDOWN
                    imeComposition = false;
                    // The line is read before forwarding. If the caret was on the first line, Up
                    // cannot move within the box, so AboutToLoseFocus lets the owner move focus
                    // elsewhere.
                    if (wParam == (uint)Keys.Up) // VK_UP
                    {
                        int currLine = CurrentLineNo();
                    res = Win32Window.CallWindowProc(oldWndProc, hWnd, msg, wParam, lParam);
                        if (currLine == 0)
                            if (AboutToLoseFocus != null)
                                AboutToLoseFocus(this, EventArgs.Empty);
                    }
                    else
                    {
                        res = Win32Window.CallWindowProc(oldWndProc, hWnd, msg, wParam, lParam);
                        UpdateHeight(false);
                    }
                    break;
                case 0x0101: // WM_KEYUP:
                    res = Win32Window.CallWindowProc(oldWndProc, hWnd, msg, wParam, lParam);
                    UpdateHeight(false);
                    break;
                case 0x0102: // WM_CHAR:
                    res = Win32Window.CallWindowProc(oldWndProc, hWnd, msg, wParam, lParam);
                    // The character is already inserted by the original procedure. Autocorrection
                    // then runs only after a non-letter, non-digit character such as a space or
                    // full stop, and never during an IME composition.
                    if ((bool)GlobalOptions.autocorrection && !imeComposition && !char.IsLetterOrDigit((char)wParam))
                        Autocorrection();
                    UpdateHeight(false);
                    break;
                case 0x010F://WM_IME_COMPOSITION
                    imeComposition = true;
                    res = Win32Window.CallWindowProc(oldWndProc, hWnd, msg, wParam, lParam);
                    break;
                case 0x010E:// WM_IME_ENDCOMPOSITION
                    // At the end of a composition, autocorrection runs before the original
                    // procedure handles the message, and the flag is then cleared.
                    if ((bool)GlobalOptions.autocorrection)
                        Autocorrection();
                    imeComposition = false;
                    res = Win32Window.CallWindowProc(oldWndProc, hWnd, msg, wParam, lParam);
                    break;
                default:
                    res = Win32Window.CallWindowProc(oldWndProc, hWnd, msg, wParam, lParam);
                    break;
            }
            return res;
        }
    }
}
