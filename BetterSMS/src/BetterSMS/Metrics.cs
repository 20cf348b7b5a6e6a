using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace BetterSMS {
    /// <summary>
    /// coredll.dll wrappers for device-context capabilities and system metrics.
    /// </summary>
    public static class Metrics {
        [DllImportAttribute("coredll.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, DeviceCaps cap);

        [DllImportAttribute("coredll.dll")]
        public static extern int GetSystemMetrics(SystemMetrics metrixs);

        /// <summary>
        /// Takes the HDC from the Graphics, queries it and releases it. The Graphics must not be
        /// drawn on between GetHdc and ReleaseHdc.
        /// </summary>
        public static int GetDeviceCaps(Graphics gfx, DeviceCaps cap) {
            IntPtr hdc = gfx.GetHdc();
            int val = GetDeviceCaps(hdc, cap);
            gfx.ReleaseHdc(hdc);
            return val;
        }

        /// <summary>
        /// The values that are used to identify of Device Context (DC) information.
        /// </summary>
        public enum DeviceCaps {
            //CAPABILITIES
            /// <summary>
            /// Device driver version
            /// </summary>
            DRIVERVERSION = 0,
            /// <summary>
            /// Device technology
            /// </summary>
            TECHNOLOGY = 2,
            /// <summary>
            /// Horizontal width of device display, in millimeters
            /// </summary>
            HORZSIZE = 4,
            /// <summary>
            /// Vertical height of device display, in millimeters
            /// </summary>
            VERTSIZE = 6,
            /// <summary>
            /// Horizontal width of device display, in pixels
            /// </summary>
            HORZRES = 8,
            /// <summary>
            /// Vertical height of device display, in pixels
            /// </summary>
            VERTRES = 10,
            /// <summary>
            /// Number of bits per pixel
            /// </summary>
            BITSPIXEL = 12,
            /// <summary>
            /// Number of planes
            /// </summary>
            PLANES = 14,
            /// <summary>
            /// Number of brushes the device has
            /// </summary>
            NUMBRUSHES = 16,
            /// <summary>
            /// Number of pens the device has
            /// </summary>
            NUMPENS = 18,
            /// <summary>
            /// Number of markers the device has
            /// </summary>
            NUMMARKERS = 20,
            /// <summary>
            /// Number of fonts the device has
            /// </summary>
            NUMFONTS = 22,
            /// <summary>
            /// Number of colors the device supports
            /// </summary>
            NUMCOLORS = 24,
            /// <summary>
            /// Size required for device descriptor
            /// </summary>
            PDEVICESIZE = 26,
            /// <summary>
            /// Curve capabilities
            /// </summary>
            CURVECAPS = 28,
            /// <summary>
            /// Line capabilities
            /// </summary>
            LINECAPS = 30,
            /// <summary>
            /// Polygonal capabilities
            /// </summary>
            POLYGONALCAPS = 32,
            /// <summary>
            /// Text capabilities
            /// </summary>
            TEXTCAPS = 34,
            /// <summary>
            /// Clipping capabilities
            /// </summary>
            CLIPCAPS = 36,
            /// <summary>
            /// Bitblt capabilities
            /// </summary>
            RASTERCAPS = 38,
            /// <summary>
            /// Length of the X leg
            /// </summary>
            ASPECTX = 40,
            /// <summary>
            /// Length of the Y leg
            /// </summary>
            ASPECTY = 42,
            /// <summary>
            /// Length of the hypotenuse
            /// </summary>
            ASPECTXY = 44,
            /// <summary>
            /// Logical pixels/inch in X
            /// </summary>                
            LOGPIXELSX = 88,
            /// <summary>
            /// Logical pixels/inch in Y
            /// </summary>                
            LOGPIXELSY = 90,
            /// <summary>
            /// Number of entries in physical palette
            /// </summary>                
            SIZEPALETTE = 104,
            /// <summary>
            /// Number of reserved entries in palette
            /// </summary>                
            NUMRESERVED = 106,
            /// <summary>
            /// Actual color resolution
            /// </summary>                
            COLORRES = 108,
            /// <summary>
            /// Physical Width in device units
            /// </summary>                
            PHYSICALWIDTH = 110,
            /// <summary>
            /// Physical height in device units
            /// </summary>                
            PHYSICALHEIGHT = 111,
            /// <summary>
            /// Physical Printable Area x margin
            /// </summary>                
            PHYSICALOFFSETX = 112,
            /// <summary>
            /// Physical Printable Area y margin
            /// </summary>                
            PHYSICALOFFSETY = 113,
            /// <summary>
            /// Shading and Blending caps
            /// </summary>                
            SHADEBLENDCAPS = 120,
        } 

        /// <summary>
        /// Members take sequential values from 0, so each member's position is its index. Inserting
        /// or removing a member shifts every later value.
        /// </summary>
        public enum SystemMetrics {

            /// <summary>
            /// Screen width 
            /// </summary>
            SM_CXSCREEN = 0,
            /// <summary>
            /// Screen height 
            /// </summary>
            SM_CYSCREEN,
            /// <summary>
            /// Vertical Scroll arrow width
            /// </summary>
            SM_CXVSCROLL,
            /// <summary>
            /// Horizontal Scroll arrow height
            /// </summary>
            SM_CYHSCROLL,
            /// <summary>
            /// Caption bar height
            /// </summary>
            SM_CYCAPTION,
            /// <summary>
            /// Border width 
            /// </summary>
            SM_CXBORDER,
            /// <summary>
            /// Border height 
            /// </summary>
            SM_CYBORDER,
            /// <summary>
            /// Dialog window frame width
            /// </summary>
            SM_CXDLGFRAME,
            /// <summary>
            /// Dialog window frame height
            /// </summary>
            SM_CYDLGFRAME,
            /// <summary>
            /// Vertical scroll thumb height
            /// </summary>
            SM_CYVTHUMB,
            /// <summary>
            /// Horizontal scroll thumb width 
            /// </summary>
            SM_CXHTHUMB,
            /// <summary>
            /// Icon width 
            /// </summary>
            SM_CXICON,
            /// <summary>
            /// Icon height
            /// </summary>
            SM_CYICON,
            /// <summary>
            /// Cursor width
            /// </summary>
            SM_CXCURSOR,
            /// <summary>
            /// Cursor height
            /// </summary>
            SM_CYCURSOR,
            /// <summary>
            /// Menu bar height
            /// </summary>
            SM_CYMENU,
            /// <summary>
            /// Full size screen width 
            /// </summary>
            SM_CXFULLSCREEN,
            /// <summary>
            /// Full size screen height 
            /// </summary>
            SM_CYFULLSCREEN,
            /// <summary>
            /// Kanji Window height
            /// </summary>
            SM_CYKANJIWINDOW,
            /// <summary>
            /// Mouse present flag
            /// </summary>
            SM_MOUSEPRESENT,
            /// <summary>
            /// Vertical scroll arrow height
            /// </summary>
            SM_CYVSCROLL,
            /// <summary>
            /// Horizontal scroll arrow width 
            /// </summary>
            SM_CXHSCROLL,
            /// <summary>
            /// Debug version flag
            /// </summary>
            SM_DEBUG,
            /// <summary>
            /// Left and Right Mouse Buttons are swapped
            /// </summary>
            SM_SWAPBUTTON,
            /// <summary>
            /// Reserved
            /// </summary>
            SM_RESERVED1,
            /// <summary>
            /// Reserved
            /// </summary>
            SM_RESERVED2,
            /// <summary>
            /// Reserved
            /// </summary>
            SM_RESERVED3,
            /// <summary>
            /// Reserved
            /// </summary>
            SM_RESERVED4,
            /// <summary>
            /// Minimum Window width
            /// </summary>
            SM_CXMIN,
            /// <summary>
            /// Minimum Window height
            /// </summary>
            SM_CYMIN,
            /// <summary>
            /// Minimized Window width 
            /// </summary>
            SM_CXSIZE,
            /// <summary>
            /// Minimized Window height
            /// </summary>
            SM_CYSIZE,
            /// <summary>
            /// Window frame width 
            /// </summary>
            SM_CXFRAME,
            /// <summary>
            /// Window frame height
            /// </summary>
            SM_CYFRAME,
            /// <summary>
            /// Minimum window tracking width
            /// </summary>
            SM_CXMINTRACK,
            /// <summary>
            /// Windows maximize tracking height 
            /// </summary>
            SM_CYMINTRACK,
            /// <summary>
            /// maximum Double Click X deviation
            /// </summary>
            SM_CXDOUBLECLK,
            /// <summary>
            /// maximum Double Click Y deviation
            /// </summary>
            SM_CYDOUBLECLK,
            /// <summary>
            /// Horizontal icon spacing 
            /// </summary>
            SM_CXICONSPACING,
            /// <summary>
            /// Vertical icon spacing 
            /// </summary>
            SM_CYICONSPACING,
            /// <summary>
            /// Left or right menu drop 
            /// </summary>
            SM_MENUDROPALIGNMENT,
            /// <summary>
            /// Pen extensions installed 
            /// </summary>
            SM_PENWINDOWS,
            /// <summary>
            /// Double Byte Char Set enabled 
            /// </summary>
            SM_DBCSENABLED,
            /// <summary>
            /// Number of buttons on mouse 
            /// </summary>
            SM_CMOUSEBUTTONS,
        } 
    }
}
