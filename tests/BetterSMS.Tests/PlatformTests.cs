using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BetterSMS;
using Gfx;
using InTheHand.WindowsMobile.PocketOutlook;
using MapiHelper;
using Win32;
using Xunit;
using Message = System.Windows.Forms.Message;

namespace BetterSMS.Tests
{
    /// <summary>
    /// The platform layer under the program: images through the imaging library, GDI drawing, the
    /// native edit window and the message store, reached as the program reaches them.
    /// </summary>
    public class PlatformTests
    {
        const int WM_KEYDOWN = 0x0100, WM_KEYUP = 0x0101, WM_CHAR = 0x0102, VK_ESCAPE = 0x1B;

        static readonly Type editorType = typeof(Utils).Assembly.GetType("BetterSMS.NewSMSTxtBox");
        static readonly MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Type msgType = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
        static readonly MethodInfo postMessage = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI")
            .GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);

        /// <summary>
        /// The globals the program sets first at its start (screen, DPI, image assemblies).
        /// </summary>
        static void InitGlobals()
        {
            Phone.InitGlobals();
            GlobalOptions.LoadFromRegistry();
        }

        static object Get(object o, string property)
        {
            return editorType.GetProperty(property).GetValue(o, null);
        }

        static void Set(object o, string property, object value)
        {
            editorType.GetProperty(property).SetValue(o, value, null);
        }

        static void On(object o, string e, EventHandler handler)
        {
            editorType.GetEvent(e).AddEventHandler(o, handler);
        }

        /// <summary>
        /// A reply editor at the bottom of a shown phone-sized form, as the conversation makes it.
        /// </summary>
        static object Editor(Form form)
        {
            form.ClientSize = new Size(240, 300);
            form.Show();
            object editor = Activator.CreateInstance(editorType, form);
            Set(editor, "Font", new Font(FontFamily.GenericSansSerif, 10));
            Set(editor, "Bounds", new Rectangle(0, 100, 240, 200));
            Set(editor, "MaxLinesToShow", 8);
            Set(editor, "Visible", true);
            return editor;
        }

        static Control Edit(object editor)
        {
            return Control.FromHandle((IntPtr)editorType.GetField("hwndEdit").GetValue(editor));
        }

        /// <summary>
        /// Characters typed into the edit window, delivered as the phone's keypad delivers them.
        /// </summary>
        static void Type(Control edit, string text)
        {
            foreach (char ch in text)
                wndProc.Invoke(edit, new object[] { Message.Create(edit.Handle, WM_CHAR, (IntPtr)ch, (IntPtr)1) });
        }

        /// <summary>
        /// A key going down or up in a window, queued as the phone queues it.
        /// </summary>
        static void Key(Control c, int msg, int vk)
        {
            postMessage.Invoke(null, new object[] { c.Handle, Enum.ToObject(msgType, msg), (IntPtr)vk, (IntPtr)1 });
        }

        [Fact]
        public void ImageOfTheResourceAssemblyHasItsSize()
        {
            ImageInfo info = Phone.Run(delegate ()
            {
                Assembly hi = Assembly.LoadFrom(Utils.GetAppPath() + @"\FenneVoHi.dll");
                IImage image;
                ImageInfo ii;
                BmpOperation.GetImage(".Dialogs.white_bkg.DialogMaskL.png", hi, out image, out ii);
                return ii;
            });
            Assert.Equal(39u, info.Width);
            Assert.Equal(39u, info.Height);
            Assert.Equal(PixelFormatID.PixelFormat32bppARGB, info.pixelFormat);
        }

        [Fact]
        public void GradientRunsFromOneColourToTheOther()
        {
            Bitmap across = new Bitmap(100, 10), down = new Bitmap(10, 100);
            Phone.Run(delegate ()
            {
                InitGlobals();
                using (Graphics g = Graphics.FromImage(across))
                    Assert.True(g.GradientFill(new Rectangle(0, 0, 100, 10), Color.Red, Color.Blue, Win32GDI.FillDirection.LeftToRight));
                using (Graphics g = Graphics.FromImage(down))
                    Assert.True(g.GradientFill(new Rectangle(0, 0, 10, 100), Color.Red, Color.Blue, Win32GDI.FillDirection.TopToBottom));
            });
            foreach (Color[] line in new[]
            {
                new[] { across.GetPixel(0, 5), across.GetPixel(50, 5), across.GetPixel(99, 5), across.GetPixel(0, 9) },
                new[] { down.GetPixel(5, 0), down.GetPixel(5, 50), down.GetPixel(5, 99), down.GetPixel(9, 0) }
            })
            {
                Assert.True(line[0].R > 245 && line[0].B < 10, "starts red: " + line[0]);
                Assert.True(Math.Abs(line[1].R - line[1].B) < 10 && line[1].R > 100, "halfway: " + line[1]);
                Assert.True(line[2].B > 245 && line[2].R < 10, "ends blue: " + line[2]);
                // Across the gradient's direction the colour stays.
                Assert.Equal(line[0], line[3]);
            }
        }

        [Fact]
        public void EditorTakesTextAndCountsItsLines()
        {
            Form form = new Form();
            try
            {
                Phone.Run(delegate ()
                {
                    InitGlobals();
                    object editor = Editor(form);
                    Set(editor, "Text", "Are we\r\nstill on\r\nfor Saturday?");
                    Assert.Equal("Are we\r\nstill on\r\nfor Saturday?", Get(editor, "Text"));
                    Assert.Equal(3, Get(editor, "ActualLinesCount"));
                    // A line longer than the window wraps into more lines.
                    Set(editor, "Text", new string('x', 20) + " " + new string('y', 200));
                    Assert.True((int)Get(editor, "ActualLinesCount") > 1);
                });
            }
            finally
            {
                Phone.Run(form.Dispose);
            }
        }

        [Fact]
        public void SentMessageShowsUnderItsRecipient()
        {
            Phone.Data("<contact id=\"1\" fileAs=\"Nowak, Anna\"><property name=\"MobileTelephoneNumber\">+48 601 234 567</property></contact>");
            MyContactCollection list = Phone.Run(delegate ()
            {
                MyContactCollection l = Phone.Session();
                l.NotifiactionON();
                Assert.True(Mapi.SendSMSMR(new[] { "+48601234567", "Nowak, Anna" }, 1, "", "See you at 7", false));
                return l;
            });
            try
            {
                // Created in the Outbox, then moved to Sent Items.
                Assert.True(Phone.WaitFor(() => Sent(list, "Nowak, Anna", "See you at 7")));
            }
            finally
            {
                Phone.Run(list.NotifiactionOFF);
            }
        }

        /// <summary>
        /// A form of the program's kind, telling what its window procedure hears.
        /// </summary>
        class Host : BaseForm2
        {
            public readonly List<string> heard = new List<string>();

            protected override void OnCommand(IntPtr hWnd, uint wparam, int lparam)
            {
                heard.Add("command " + (wparam >> 16).ToString("X") + " from " + lparam);
            }

            /// <summary>
            /// Colours the editor as the conversation does: white on a dark red brush.
            /// </summary>
            protected override int OnCTLCOLOREDIT(IntPtr hWnd, uint msg, uint wparam, int lparam)
            {
                Win32Window.SetTextColor((IntPtr)(long)wparam, 0xFFFFFF);
                return Win32GDI.CreateSolidBrush(0x000080);
            }

            protected override void OnBackKeyPress(object sender, KeyPressEventArgsEx e)
            {
                heard.Add("back");
            }

            protected override void OnBackKeyPressUp(object sender, KeyPressEventArgsEx e)
            {
                heard.Add("back up");
            }
        }

        [Fact]
        public void EditorHearsOfItsFocusAndTypingAsThePhoneTellsIt()
        {
            Host form = new Host();
            try
            {
                Phone.Run(delegate ()
                {
                    InitGlobals();
                    GlobalOptions.autocorrection.Value = true;
                    object editor = Editor(form);
                    bool? focusedWhenGot = null, focusedWhenLost = null;
                    On(editor, "GotFocus", delegate { focusedWhenGot = (bool)Get(editor, "Focused"); });
                    On(editor, "LostFocus", delegate { focusedWhenLost = (bool)Get(editor, "Focused"); });
                    editorType.GetMethod("Focus").Invoke(editor, null);
                    // The conversation's soft key turns to Send when told the editor has the focus.
                    Assert.True(focusedWhenGot);

                    // Typed characters pass the editor's procedure, which corrects the text.
                    Type(Edit(editor), "hi there. ");
                    Assert.Equal("Hi there. ", Get(editor, "Text"));
                    // The form hears of every change with the edit window's handle.
                    Assert.Contains("command 300 from " + Edit(editor).Handle, form.heard);

                    // Before it paints, the edit window takes the form's colours.
                    Edit(editor).Refresh();
                    Assert.Equal(Color.FromArgb(128, 0, 0), Edit(editor).BackColor);
                    Assert.Equal(Color.FromArgb(255, 255, 255), Edit(editor).ForeColor);

                    form.Focus();
                    Assert.False(focusedWhenLost);
                });
            }
            finally
            {
                Phone.Run(form.Dispose);
            }
        }

        [Fact]
        public void BackKeyReachesTheFormItWasPressedIn()
        {
            Host form = new Host();
            Form other = new Form();
            other.KeyPreview = true;
            other.KeyDown += delegate (object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Escape) other.Close(); };
            Func<bool> shown = Phone.Post(delegate () { form.ShowDialog(); });
            try
            {
                Assert.True(Phone.WaitFor(() => form.Visible));
                Phone.Run(delegate () { Key(form, WM_KEYDOWN, VK_ESCAPE); Key(form, WM_KEYUP, VK_ESCAPE); });
                Assert.True(Phone.WaitFor(() => form.heard.Count == 2));
                Assert.Equal(new[] { "back", "back up" }, form.heard);

                // A window over it that closes on the key going down.
                Func<bool> otherShown = Phone.Post(delegate () { other.ShowDialog(); });
                Assert.True(Phone.WaitFor(() => other.Visible));
                Phone.Run(() => Key(other, WM_KEYDOWN, VK_ESCAPE));
                Assert.True(Phone.WaitFor(otherShown));
                Phone.Run(() => Key(form, WM_KEYUP, VK_ESCAPE));
                Phone.Run(() => Key(form, WM_KEYDOWN, VK_ESCAPE));
                Assert.True(Phone.WaitFor(() => form.heard.Count >= 3));
                Assert.Equal(new[] { "back", "back up", "back" }, form.heard);
            }
            finally
            {
                Phone.Run(other.Dispose);
                Phone.Run(form.Close);
                Phone.WaitFor(shown);
                Phone.Run(form.Dispose);
            }
        }

        [Fact]
        public void CalendarBackgroundIsTheFormDimmedEvenPastTheScreenEdge()
        {
            Form form = new Form();
            try
            {
                Bitmap bmp = Phone.Run(delegate ()
                {
                    InitGlobals();
                    form.BackColor = Color.Red;
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = Point.Empty;
                    form.Show();
                    form.Size = Screen.PrimaryScreen.Bounds.Size + new Size(100, 100);
                    form.Refresh();
                    // As the conversation takes it: the calendar draws it only when it has the
                    // calendar's size, the form's client area.
                    Bitmap b = BmpOperation.CreateBmpFromWindow(form);
                    BmpOperation.FillRectangleBlend(b, 0, 0, b.Width, b.Height, Color.Black, 128);
                    return b;
                });
                Assert.Equal(form.ClientSize, bmp.Size);
                Screen screen = Screen.PrimaryScreen;
                foreach (Point p in new[] { new Point(0, 0), new Point(bmp.Width / 2, bmp.Height / 4), new Point(screen.Bounds.Width / 2, screen.Bounds.Height - 40) })
                    Assert.True(Math.Abs(bmp.GetPixel(p.X, p.Y).R - 127) <= 2 && bmp.GetPixel(p.X, p.Y).G == 0, "half red at " + p + ": " + bmp.GetPixel(p.X, p.Y));
            }
            finally
            {
                Phone.Run(form.Dispose);
            }
        }

        /// <summary>
        /// Whether the list shows the SMS as sent, under the contact.
        /// </summary>
        static bool Sent(MyContactCollection list, string name, string body)
        {
            MyContact mc = list.Find(c => c.Name == name);
            return mc != null && mc.MocList.Exists(moc => moc.SysFolderType == SysMessFolderType.SENT && new SmsMessage(moc.ItemID).Body == body);
        }
    }
}
