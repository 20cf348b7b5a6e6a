/*
 * Draws a bar of three image buttons into an off-screen bitmap, copies it to the screen, and
 * reports the tapped button through SortBarEvent. The constructor picks normal or high-DPI PNG
 * resources and reads each button's bitmap size. InitBitmaps, called from OnResize, creates the
 * back buffer and button rectangles that OnPaint and the mouse handlers rely on. Mouse down
 * captures a button, mouse move and mouse up keep its pressed look in step, and a click on the
 * captured button makes it the only active one. The colors are static, shared by every instance,
 * and derived from GlobalOptions.baseHue.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Xml.Schema;

namespace BetterSMS
{
    public class SortBarCtrl : System.Windows.Forms.Control
    {
        //constants
        private const int BMP_STATES = 4;
        /// <summary>
        /// Number of buttons. The num_suffix and buttons arrays and every loop over buttons are
        /// sized by this value.
        /// </summary>
        private const int BMP_NUM = 3;

        /// <summary>
        /// Resource name suffix for each button state, indexed by SortBarButton.State. States 2 and
        /// 3 share the same "_2" image.
        /// </summary>
        private static string[] state_suffix = new string[]
        {
            "_0",
            "_1",
            "_2",
            "_2",
        };

        /// <summary>
        /// Resource name part for each button, in BmpNum order: index 0 abc, 1 time, 2 count.
        /// </summary>
        private static string[] num_suffix = new string[]
        {
           "_abc",
           "_time",
           "_count",
        };
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// The first three values match button indexes. none (3) is what CheckMousePos returns when
        /// no button contains the point.
        /// </summary>
        public enum BmpNum{abc=0,time=1,count=2,none=3};

        /// <summary>
        /// In the constructor a resource name is built as DEFAULT_NAMESPACE + one of these prefixes
        /// + a num suffix + a state suffix + ".png", e.g. prefix + "_time" + "_0" + ".png" for
        /// button 1.
        /// </summary>
        private const string pathNormalDpi = ".images.sortbar.sort";
        private const string pathHiDpi = ".images_hdpi.sortbar.sort";

        private static Color gradFrom, gradTo, underlineCol, vertLineCol1, vertLineCol2;

        
        /// <summary>
        /// Set once in the constructor to one of the two prefixes above, chosen by screen DPI.
        /// </summary>
        private string path_pref;

        /// <summary>
        /// Static, so the most recently constructed instance sets it for all instances. It is the
        /// bitmap height plus one row for the underline: 21 at normal DPI, or 41 above 131 dpi.
        /// </summary>
        public static int HEIGHT;

        private static int BMP_HEIGHT;

        /// <summary>
        /// Back buffer the size of the client area, recreated on each resize. OnPaint draws
        /// everything here first and then copies it to the screen in one DrawImage call.
        /// </summary>
        private Bitmap barBmp;

        private SortBarButton[] buttons;

        /// <summary>
        /// Index of the button that received the last mouse down. It starts at 0 and is never set
        /// to none.
        /// </summary>
        private int captured;

        //event
        public event SortBarDelegate SortBarEvent;


        /// <summary>
        /// active needs at least three entries, one per button in BmpNum order, giving each
        /// button's initial Active flag. Each "_0" state image is opened only to record its size,
        /// then disposed.
        /// </summary>
        public SortBarCtrl(bool[] active)
        {
            //
            InitializeComponent();

            //bitmap path
            using (Graphics gx = CreateGraphics())
            {
                // Above 131 dpi the high-DPI images are used, at twice the 20-pixel height.
                if (gx.DpiY > 131)
                {
                    path_pref = pathHiDpi;
                    BMP_HEIGHT = 2 * 20;
                }
                else
                {
                    path_pref = pathNormalDpi;
                    BMP_HEIGHT = 20;
                }
            }
            HEIGHT = BMP_HEIGHT + 1;

            buttons = new SortBarButton[BMP_NUM];

            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();

            for (int i = 0; i < BMP_NUM; i++)
            {
                using (System.IO.Stream file = thisExe.GetManifestResourceStream(Program.DEFAULT_NAMESPACE + path_pref + num_suffix[i] + state_suffix[0] + ".png"))
                using (Bitmap bmp = new Bitmap(file))
                {
                    buttons[i] = new SortBarButton();

                    buttons[i].bmpSize = bmp.Size;

                    buttons[i].Active = active[i];
                }
            }

            InitColors();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {


            // The whole bar is redrawn on every call, not just the invalidated rectangle.
            using (Graphics bg = Graphics.FromImage(barBmp))
            {

                // Two gradients meet at the centre: gradTo to gradFrom on the left half, then
                // gradFrom back to gradTo on the right half. The bar is therefore lightest in the
                // middle (lightness 0.36 against 0.16 at the edges). One pixel is left off the
                // right and bottom edges.
                int mid = barBmp.Width / 2;


                //background - bitmap
                Win32.Win32GDI.GradientFill2(bg, new Rectangle(0, 0, mid, barBmp.Height - 1), gradTo, gradFrom, Win32.Win32GDI.FillDirection.LeftToRight);
                Win32.Win32GDI.GradientFill2(bg, new Rectangle(mid, 0, barBmp.Width - mid - 1, barBmp.Height - 1), gradFrom, gradTo, Win32.Win32GDI.FillDirection.LeftToRight);

                //border - bitmap
                using (Pen underline = new Pen(underlineCol))
                    bg.DrawLine(underline, 0, ClientRectangle.Height - 1, ClientRectangle.Width - 1, ClientSize.Height - 1);

                //button images - buttons are smaller then bitmap

               string path;

               //for WM
               Gfx.IImagingFactory imgFactory = (Gfx.IImagingFactory)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("327ABDA8-072B-11D3-9D7B-0000F81EF32E")));

               // Each button image is loaded from the assembly resources on every paint. The image
               // chosen matches the button's current State, and it is drawn at the button's
               // BmpLocalization.
               Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();

               int i;

               for (i = 0; i < BMP_NUM; i++)
                {
                    path = path_pref + num_suffix[i] + state_suffix[buttons[i].State] + ".png";
                    Gfx.BmpOperation.TranspBitmapDraw(imgFactory, thisExe, path, 
                        bg, buttons[i].BmpLocalization);

                    // Every button except the first gets a separator of two one-pixel lines at its
                    // left edge, from y 2 to HEIGHT - 4. On a 240-wide bar at normal DPI that
                    // gives lines at x 119 and 120, and at 179 and 180, from y 2 to 17.
                    if (i > 0)
                    {
                        using (Pen line1 = new Pen(vertLineCol1), line2 = new Pen(vertLineCol2))
                        {
                            bg.DrawLine(line1, buttons[i].rect.Left - 1, 2, buttons[i].rect.Left - 1, HEIGHT - 4);
                            bg.DrawLine(line2, buttons[i].rect.Left, 2, buttons[i].rect.Left, HEIGHT - 4);
                        }
                    }
                }
            }

            //screen
            pe.Graphics.DrawImage(barBmp, 0, 0);
            // base.OnPaint raises the Paint event after the bar has been drawn and copied.
            base.OnPaint(pe);
        }

        /// <summary>
        /// The back buffer and the button rectangles both depend on ClientSize, so both are rebuilt
        /// here.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            InitBitmaps();
            base.OnResize(e);
        }

        /// <summary>
        /// The back buffer covers the whole client area, so skipping the background erase avoids
        /// flicker without leaving undrawn gaps.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            //nothing - we dont want it to flicker
        }

        /// <summary>
        /// Only a press on a button captures it; a press elsewhere leaves captured unchanged.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            BmpNum num = CheckMousePos(new Point(e.X, e.Y));
            if (num != BmpNum.none)
            {
                buttons[(int)num].Pressed = true;
                captured = (int)num;
                this.Invalidate(buttons[(int)num].rect);
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Releasing the mouse only clears the pressed look. Activating a button and raising the
        /// event happen in OnClick.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            //buttons should work like CheckBox controls (mouse move not included)
            for (int i = 0; i < BMP_NUM; i++)
            {
                if (buttons[i].Pressed == true)
                {
                    buttons[i].Pressed = false;
                    Invalidate(buttons[i].rect);
                }
            }

            base.OnMouseUp(e);
        }


        /// <summary>
        /// While the pointer is over the captured button it shows pressed, and moving off that
        /// button clears the pressed look. Unlike the other handlers, this one invalidates the
        /// whole control.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            BmpNum num = CheckMousePos(new Point(e.X, e.Y));
            if ( (int)num == captured )
            {
                //check
                if (buttons[(int)num].Pressed == false)
                {
                    buttons[(int)num].Pressed = true;
                    Invalidate();
                }
            }
            else
            {
                //uncheck
                if (buttons[captured].Pressed == true)
                {
                    buttons[captured].Pressed = false;
                    Invalidate();
                }
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Clears every pressed look when focus leaves, the same way OnMouseUp does.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            //buttons should work like CheckBox controls
            for (int i = 0; i < BMP_NUM; i++)
            {
                if (buttons[i].Pressed == true)
                {
                    buttons[i].Pressed = false;
                    Invalidate(buttons[i].rect);
                }
            }

            base.OnLostFocus(e);
        }

        /// <summary>
        /// Uses the current pointer position rather than the event arguments. Only when the pointer
        /// is still over the captured button does that button become the single active one and
        /// SortBarEvent fire with its BmpNum.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            BmpNum num = CheckMousePos(PointToClient(Control.MousePosition));

            if (captured == (int)num)
            {
                //set Active state
                for (int i = 0; i < BMP_NUM; i++)
                {
                    buttons[i].Active = false;
                }
                buttons[(int)num].Active = true;

                Invalidate();

                //event
                if (SortBarEvent != null)
                {
                    SortBarEventArgs arg = new SortBarEventArgs();
                    arg.bmpNum = num;
                    SortBarEvent(this, arg);
                }
            }

            base.OnClick(e);
        }

        //button state
        private BmpNum CheckMousePos(Point pos)
        {
            // Buttons are checked in index order and the first rectangle containing the point
            // wins. The rectangles set by InitBitmaps do not overlap.
            for (int i = 0; i < BMP_NUM; i++)
            {
                if (buttons[i].rect.Contains(pos) == true)
                {
                    return (BmpNum)i;
                }
            }
            return BmpNum.none;
        }

        //initialization
        private void InitBitmaps()
        {
            // The previous buffer is disposed before it is replaced.
            if (barBmp != null)
            {
                barBmp.Dispose();
            }
            barBmp = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);

            // The first button takes half the width and the other two a quarter each, side by
            // side; a width of 240 gives 0-120, 120-180 and 180-240. Integer division can leave up
            // to two pixels on the right outside any button, e.g. a width of 243 gives 121 + 60 +
            // 60 = 241.
            buttons[0].rect = new Rectangle(0, 0, ClientSize.Width / 2, ClientSize.Height);
            buttons[1].rect = new Rectangle(buttons[0].rect.Right, 0, ClientSize.Width / 4, ClientSize.Height);
            buttons[2].rect = new Rectangle(buttons[1].rect.Right, 0, ClientSize.Width / 4, ClientSize.Height);
        }

        /// <summary>
        /// Being static, these colors are shared by all instances and reflect baseHue as of the
        /// last call. Each constructor also calls this method. New colors appear only on the next
        /// paint.
        /// </summary>
        public static void InitColors()
        {
            //background - same as menus and main app
            double hue;
            bool grey;
            // When the base hue is grey, every derived color gets saturation 0, so only lightness
            // varies.
            ColorManagement.ColorSpace.WMBaseHueToHue(GlobalOptions.baseHue, out hue, out grey);


            gradFrom = ColorManagement.ColorSpace.HSLtoColor(new ColorManagement.HSL(hue, grey ? 0.0 : 0.78, 0.36));
            gradTo = ColorManagement.ColorSpace.HSLtoColor(new ColorManagement.HSL(hue, grey ? 0.0 : 0.79, 0.16));

            //Same as the softkey bar line
            underlineCol = Color.FromArgb(45, 45, 45);
            // The dark underline and the first separator line use fixed colors; only the lighter
            // second separator line follows the hue.
            vertLineCol1 = Color.FromArgb(45, 45, 45);

            //based on baseHue
            vertLineCol2 = ColorManagement.ColorSpace.HSLtoColor(new ColorManagement.HSL(hue, grey ? 0.0 : 0.25, 0.6));

        }
    }
}
