// Stands in for the phone's GDI: the device-context functions of coredll.dll (and mh1.dll's
// DrawRectangleXOR), reached through stubs/native/gdi.c. Drawing is done with System.Drawing on the
// Graphics behind the handle: a Graphics' own HDC, or a memory DC's bitmap. A bitmap handle is
// a GDI+ bitmap, as Image.FromHbitmap takes it; a window's or the screen's DC is read from the
// screen. Pens, brushes and the DCs made here get small handles.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Device.Native
{
    /// <summary>
    /// The GDI functions, with System.Drawing.
    /// </summary>
    public static class Gdi
    {
        const int SRCCOPY = 0x00CC0020, PixelFormat32bppRGB = 0x00022009;

        delegate IntPtr HandleFn(IntPtr handle);
        delegate int ReleaseDCFn(IntPtr hWnd, IntPtr hdc);
        delegate IntPtr CreateBitmapFn(IntPtr hdc, int width, int height);
        delegate IntPtr SelectObjectFn(IntPtr hdc, IntPtr obj);
        delegate bool DeleteFn(IntPtr handle);
        delegate bool BitBltFn(IntPtr hdc, int x, int y, int width, int height, IntPtr src, int xSrc, int ySrc, int rop);
        delegate bool AlphaBlendFn(IntPtr hdc, int x, int y, int width, int height, IntPtr src, int xSrc, int ySrc,
            int widthSrc, int heightSrc, uint blend);
        delegate bool GradientFillFn(IntPtr hdc, IntPtr vertices, uint vertexCount, IntPtr mesh, uint meshCount, uint mode);
        delegate bool RectFn(IntPtr hdc, IntPtr rect);
        delegate IntPtr CreatePenFn(int style, int width, int color);
        delegate IntPtr CreateBrushFn(int color);
        delegate bool RoundRectFn(IntPtr hdc, int left, int top, int right, int bottom, int width, int height);
        delegate bool MoveToExFn(IntPtr hdc, int x, int y, IntPtr previous);
        delegate bool LineToFn(IntPtr hdc, int x, int y);
        delegate int SetColorFn(IntPtr hdc, int color);
        delegate void RectangleFn(IntPtr hdc, int left, int top, int right, int bottom);

        /// <summary>
        /// In the order of the table in gdi.c; kept here so the function pointers stay valid.
        /// </summary>
        static readonly Delegate[] exports =
        {
            new HandleFn(GetDC), new ReleaseDCFn(ReleaseDC), new HandleFn(CreateCompatibleDC),
            new CreateBitmapFn(CreateCompatibleBitmap), new SelectObjectFn(SelectObject), new DeleteFn(DeleteObject),
            new DeleteFn(DeleteDC), new BitBltFn(BitBlt), new AlphaBlendFn(AlphaBlend), new GradientFillFn(GradientFill),
            new RectFn(DrawFocusRect), new CreatePenFn(CreatePen), new CreateBrushFn(CreateSolidBrush),
            new RoundRectFn(RoundRect), new MoveToExFn(MoveToEx), new LineToFn(LineTo), new SetColorFn(SetBkColor),
            new SetColorFn(SetTextColor), new RectangleFn(DrawRectangleXOR)
        };

        public static void Register(IntPtr table)
        {
            for (int i = 0; i < exports.Length; i++)
                Marshal.WriteIntPtr(table, i * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(exports[i]));
        }

        [DllImport("gdiplus")]
        static extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, IntPtr scan0, out IntPtr bitmap);

        [DllImport("gdiplus")]
        static extern int GdipGetImageGraphicsContext(IntPtr image, out IntPtr graphics);

        [DllImport("gdiplus")]
        static extern int GdipDeleteGraphics(IntPtr graphics);

        [DllImport("gdiplus")]
        static extern int GdipDisposeImage(IntPtr image);

        /// <summary>
        /// Copies between the surfaces behind two GDI+ HDCs.
        /// </summary>
        [DllImport("gdiplus", EntryPoint = "BitBlt")]
        static extern int CopySurface(IntPtr hdc, int x, int y, int width, int height, IntPtr src, int xSrc, int ySrc, int rop);

        /// <summary>
        /// A device context's state. hdc is the GDI+ HDC drawn on: the Graphics' own, or one on the
        /// selected bitmap of a memory DC; a window's or the screen's has none and is read from
        /// the screen.
        /// </summary>
        class DC
        {
            public IntPtr hdc, bitmap, pen = stockPen, brush = stockBrush;
            public Control window;
            public Point position;
            public int bkColor = 0xFFFFFF, textColor;
        }

        static readonly Dictionary<IntPtr, DC> dcs = new Dictionary<IntPtr, DC>();
        static readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();
        static readonly HashSet<IntPtr> bitmaps = new HashSet<IntPtr>();
        static int lastHandle = 0x100;
        static readonly IntPtr stockPen = Add(new Pen(System.Drawing.Color.Black)), stockBrush = Add(new SolidBrush(System.Drawing.Color.White));
        static IntPtr stockBitmap;

        static IntPtr Add(object obj)
        {
            IntPtr handle = (IntPtr)(lastHandle += 4);
            if (obj is DC)
                dcs[handle] = (DC)obj;
            else
                objects[handle] = obj;
            return handle;
        }

        /// <summary>
        /// The state of a DC made here, or that kept for a Graphics' own HDC.
        /// </summary>
        static DC Of(IntPtr hdc)
        {
            DC dc;
            if (!dcs.TryGetValue(hdc, out dc))
                dcs[hdc] = dc = new DC { hdc = hdc };
            return dc;
        }

        static Graphics DrawOn(IntPtr hdc)
        {
            return Graphics.FromHdc(Of(hdc).hdc);
        }

        /// <summary>
        /// A copy of a part of what the DC shows.
        /// </summary>
        static Bitmap Read(IntPtr hdc, int x, int y, int width, int height)
        {
            DC dc = Of(hdc);
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                if (dc.hdc == IntPtr.Zero)
                {
                    Point origin = dc.window == null ? Point.Empty : dc.window.PointToScreen(Point.Empty);
                    // Only the part on the screen is there to read.
                    Rectangle source = new Rectangle(origin.X + x, origin.Y + y, width, height);
                    Rectangle shown = Rectangle.Intersect(source, Screen.PrimaryScreen.Bounds);
                    if (!shown.IsEmpty)
                        g.CopyFromScreen(shown.X, shown.Y, shown.X - source.X, shown.Y - source.Y, shown.Size);
                }
                else
                {
                    IntPtr to = g.GetHdc();
                    CopySurface(to, 0, 0, width, height, dc.hdc, x, y, SRCCOPY);
                    g.ReleaseHdc(to);
                }
            }
            return bmp;
        }

        internal static Color Color(int colorRef)
        {
            return System.Drawing.Color.FromArgb(colorRef & 0xFF, (colorRef >> 8) & 0xFF, (colorRef >> 16) & 0xFF);
        }

        internal static int ColorRef(Color color)
        {
            return color.R | color.G << 8 | color.B << 16;
        }

        internal static Color BrushColor(IntPtr brush, Color otherwise)
        {
            object obj;
            return objects.TryGetValue(brush, out obj) && obj is SolidBrush ? ((SolidBrush)obj).Color : otherwise;
        }

        internal static IntPtr CreateDC()
        {
            return Add(new DC());
        }

        static IntPtr GetDC(IntPtr hWnd)
        {
            return Add(new DC { window = Control.FromHandle(hWnd) });
        }

        static int ReleaseDC(IntPtr hWnd, IntPtr hdc)
        {
            return dcs.Remove(hdc) ? 1 : 0;
        }

        static IntPtr CreateCompatibleDC(IntPtr hdc)
        {
            if (stockBitmap == IntPtr.Zero)
                stockBitmap = CreateCompatibleBitmap(hdc, 1, 1);
            IntPtr memory = Add(new DC());
            SelectObject(memory, stockBitmap);
            return memory;
        }

        /// <summary>
        /// The hdc is ignored, and every bitmap made here is 32-bit RGB. GDI makes the bitmap in
        /// the DC's format instead, so a memory DC still holding its default 1 by 1 bitmap gets a
        /// monochrome one.
        /// </summary>
        static IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height)
        {
            IntPtr bitmap;
            GdipCreateBitmapFromScan0(width, height, 0, PixelFormat32bppRGB, IntPtr.Zero, out bitmap);
            bitmaps.Add(bitmap);
            return bitmap;
        }

        /// <summary>
        /// A bitmap is not checked against other DCs, so two DCs here can draw on the same bitmap
        /// at once. GDI allows a bitmap in only one DC at a time and fails the call otherwise.
        /// </summary>
        static IntPtr SelectObject(IntPtr hdc, IntPtr obj)
        {
            DC dc = Of(hdc);
            IntPtr previous;
            if (bitmaps.Contains(obj))
            {
                previous = dc.bitmap;
                if (dc.bitmap != IntPtr.Zero)
                    GdipDeleteGraphics(dc.hdc);
                dc.bitmap = obj;
                GdipGetImageGraphicsContext(obj, out dc.hdc);
            }
            else if (objects.ContainsKey(obj) && objects[obj] is Pen)
            {
                previous = dc.pen;
                dc.pen = obj;
            }
            else if (objects.ContainsKey(obj))
            {
                previous = dc.brush;
                dc.brush = obj;
            }
            else
                previous = IntPtr.Zero;
            return previous;
        }

        static bool DeleteObject(IntPtr obj)
        {
            if (bitmaps.Remove(obj))
                return GdipDisposeImage(obj) == 0;
            if (!objects.ContainsKey(obj))
                return false;
            ((IDisposable)objects[obj]).Dispose();
            return objects.Remove(obj);
        }

        internal static bool DeleteDC(IntPtr hdc)
        {
            DC dc;
            if (!dcs.TryGetValue(hdc, out dc))
                return false;
            if (dc.bitmap != IntPtr.Zero)
                GdipDeleteGraphics(dc.hdc);
            return dcs.Remove(hdc);
        }

        /// <summary>
        /// rop is ignored and the source is always copied as with SRCCOPY. GDI combines source and
        /// destination by the raster operation it is given.
        /// </summary>
        static bool BitBlt(IntPtr hdc, int x, int y, int width, int height, IntPtr src, int xSrc, int ySrc, int rop)
        {
            using (Bitmap bmp = Read(src, xSrc, ySrc, width, height))
            using (Graphics g = DrawOn(hdc))
            {
                g.CompositingMode = CompositingMode.SourceCopy;
                g.DrawImage(bmp, new Rectangle(x, y, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
            }
            return true;
        }

        /// <summary>
        /// Blends with the blend's constant alpha (its third byte) and, with AC_SRC_ALPHA (its
        /// fourth byte), the source's own.
        /// </summary>
        static bool AlphaBlend(IntPtr hdc, int x, int y, int width, int height, IntPtr src, int xSrc, int ySrc,
            int widthSrc, int heightSrc, uint blend)
        {
            float alpha = ((blend >> 16) & 0xFF) / 255f;
            ColorMatrix matrix = new ColorMatrix();
            // With AC_SRC_ALPHA the source colours are taken as not premultiplied, because GDI+
            // draws a plain Bitmap that way. GDI's AlphaBlend expects them premultiplied by their
            // alpha.
            if ((blend >> 24) == 0)
            {
                matrix.Matrix33 = 0;
                matrix.Matrix43 = alpha;
            }
            else
                matrix.Matrix33 = alpha;
            using (Bitmap source = Read(src, xSrc, ySrc, widthSrc, heightSrc))
            using (Bitmap bmp = new Bitmap(width, height))
            using (Graphics g = DrawOn(hdc))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                // Stretched first, with whole pixels: drawn with attributes, GDI+ would filter the
                // stretch and fade its edges.
                using (Graphics stretch = Graphics.FromImage(bmp))
                {
                    stretch.InterpolationMode = InterpolationMode.NearestNeighbor;
                    stretch.PixelOffsetMode = PixelOffsetMode.Half;
                    stretch.DrawImage(source, new Rectangle(0, 0, width, height));
                }
                attributes.SetColorMatrix(matrix);
                g.DrawImage(bmp, new Rectangle(x, y, width, height), 0, 0, width, height, GraphicsUnit.Pixel, attributes);
            }
            return true;
        }

        /// <summary>
        /// Fills each GRADIENT_RECT of the mesh between its two TRIVERTEX (x, y, then 16-bit red,
        /// green, blue, alpha), left to right (mode 0) or top to bottom (mode 1).
        /// </summary>
        static bool GradientFill(IntPtr hdc, IntPtr vertices, uint vertexCount, IntPtr mesh, uint meshCount, uint mode)
        {
            using (Graphics g = DrawOn(hdc))
                for (int i = 0; i < meshCount; i++)
                {
                    IntPtr from = vertices + 16 * Marshal.ReadInt32(mesh, 8 * i), to = vertices + 16 * Marshal.ReadInt32(mesh, 8 * i + 4);
                    Rectangle rect = Rectangle.FromLTRB(Marshal.ReadInt32(from), Marshal.ReadInt32(from, 4), Marshal.ReadInt32(to), Marshal.ReadInt32(to, 4));
                    if (rect.Width <= 0 || rect.Height <= 0)
                        continue;
                    using (LinearGradientBrush brush = new LinearGradientBrush(rect.Location,
                        mode == 0 ? new Point(rect.Right, rect.Top) : new Point(rect.Left, rect.Bottom), VertexColor(from), VertexColor(to)))
                    {
                        brush.WrapMode = WrapMode.TileFlipXY;
                        g.FillRectangle(brush, rect);
                    }
                }
            return true;
        }

        static Color VertexColor(IntPtr vertex)
        {
            return System.Drawing.Color.FromArgb(Marshal.ReadByte(vertex, 9), Marshal.ReadByte(vertex, 11), Marshal.ReadByte(vertex, 13));
        }

        static Rectangle ReadRect(IntPtr rect)
        {
            return Rectangle.FromLTRB(Marshal.ReadInt32(rect), Marshal.ReadInt32(rect, 4), Marshal.ReadInt32(rect, 8), Marshal.ReadInt32(rect, 12));
        }

        /// <summary>
        /// ControlPaint draws a dotted outline and does not invert the pixels. GDI's DrawFocusRect
        /// is an XOR, so calling it a second time erases the rectangle; here the second call does
        /// not.
        /// </summary>
        static bool DrawFocusRect(IntPtr hdc, IntPtr rect)
        {
            using (Graphics g = DrawOn(hdc))
                ControlPaint.DrawFocusRectangle(g, ReadRect(rect));
            return true;
        }

        /// <summary>
        /// PS_SOLID, PS_DASH, PS_DOT, PS_DASHDOT and PS_DASHDOTDOT are DashStyle's first five.
        /// </summary>
        static IntPtr CreatePen(int style, int width, int color)
        {
            // PS_NULL (5) becomes DashStyle.Custom here, not a pen that draws nothing as in GDI.
            return Add(new Pen(Color(color), Math.Max(width, 1)) { DashStyle = (DashStyle)style });
        }

        static IntPtr CreateSolidBrush(int color)
        {
            return Add(new SolidBrush(Color(color)));
        }

        /// <summary>
        /// Outlined with the DC's pen and filled with its brush, the corners being quarters of a
        /// width by height ellipse; right and bottom are just outside, as in GDI.
        /// </summary>
        static bool RoundRect(IntPtr hdc, int left, int top, int right, int bottom, int width, int height)
        {
            DC dc = Of(hdc);
            right -= 1 + width;
            bottom -= 1 + height;
            using (Graphics g = DrawOn(hdc))
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddArc(left, top, width, height, 180, 90);
                path.AddArc(right, top, width, height, 270, 90);
                path.AddArc(right, bottom, width, height, 0, 90);
                path.AddArc(left, bottom, width, height, 90, 90);
                path.CloseFigure();
                g.FillPath((Brush)objects[dc.brush], path);
                g.DrawPath((Pen)objects[dc.pen], path);
            }
            return true;
        }

        static bool MoveToEx(IntPtr hdc, int x, int y, IntPtr previous)
        {
            DC dc = Of(hdc);
            if (previous != IntPtr.Zero)
            {
                Marshal.WriteInt32(previous, dc.position.X);
                Marshal.WriteInt32(previous, 4, dc.position.Y);
            }
            dc.position = new Point(x, y);
            return true;
        }

        static bool LineTo(IntPtr hdc, int x, int y)
        {
            DC dc = Of(hdc);
            // GDI+ DrawLine includes the end point, while GDI's LineTo stops one pixel short of
            // it.
            using (Graphics g = DrawOn(hdc))
                g.DrawLine((Pen)objects[dc.pen], dc.position, new Point(x, y));
            dc.position = new Point(x, y);
            return true;
        }

        static int SetBkColor(IntPtr hdc, int color)
        {
            DC dc = Of(hdc);
            int previous = dc.bkColor;
            dc.bkColor = color;
            return previous;
        }

        internal static int SetTextColor(IntPtr hdc, int color)
        {
            DC dc = Of(hdc);
            int previous = dc.textColor;
            dc.textColor = color;
            return previous;
        }

        /// <summary>
        /// Inverts the rectangle, so drawing it again restores what was there.
        /// </summary>
        static void DrawRectangleXOR(IntPtr hdc, int left, int top, int right, int bottom)
        {
            ColorMatrix invert = new ColorMatrix(new float[][]
            {
                new float[] { -1, 0, 0, 0, 0 }, new float[] { 0, -1, 0, 0, 0 }, new float[] { 0, 0, -1, 0, 0 },
                new float[] { 0, 0, 0, 1, 0 }, new float[] { 1, 1, 1, 0, 1 }
            });
            using (Bitmap bmp = Read(hdc, left, top, right - left, bottom - top))
            using (Graphics g = DrawOn(hdc))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(invert);
                g.CompositingMode = CompositingMode.SourceCopy;
                g.DrawImage(bmp, new Rectangle(left, top, bmp.Width, bmp.Height), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, attributes);
            }
        }
    }
}
