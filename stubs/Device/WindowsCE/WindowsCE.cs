// Stands in for the phone's platform: it is a Smartphone, and its screen turns: the orientation is
// kept here and the screen's size in stubs/native/sys.c.
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Device;

namespace InTheHand.WindowsCE.Forms
{
    public enum WinCEPlatform
    {
        PocketPC,
        Smartphone
    }

    public static class SystemSettingsHelper
    {
        /// <summary>
        /// Read at start-up, before the program reads the phone's registry: seeds it, and the
        /// G-sensor's service starts.
        /// </summary>
        static SystemSettingsHelper()
        {
            PhoneRegistry.Seed();
            GSensorService.Start();
        }

        public static WinCEPlatform Platform
        {
            get { return WinCEPlatform.Smartphone; }
        }
    }
}

namespace Microsoft.WindowsCE.Forms
{
    public enum ScreenOrientation
    {
        Angle0 = 0,
        Angle90 = 90,
        Angle180 = 180,
        Angle270 = 270
    }

    public static class SystemSettings
    {
        const int SM_CXSCREEN = 0, WM_SETTINGCHANGE = 0x001A, SETTINGCHANGE_RESET = 0x3002;

        private static ScreenOrientation screenOrientation;

        [DllImport("libdevice.so", EntryPoint = "stand_in_rotate")]
        static extern void Rotate(int angle);

        [DllImport("libdevice.so")]
        static extern int GetSystemMetrics(int index);

        /// <summary>
        /// Setting it turns the screen: each form keeps its distance to the screen's right and
        /// bottom edges (a full-screen form turns with it) and is told with WM_SETTINGCHANGE.
        /// </summary>
        public static ScreenOrientation ScreenOrientation
        {
            get { return screenOrientation; }
            set
            {
                int width = GetSystemMetrics(SM_CXSCREEN);
                screenOrientation = value;
                Rotate((int)value);
                int grow = GetSystemMetrics(SM_CXSCREEN) - width;
                foreach (Form form in Application.OpenForms)
                {
                    form.Size = new Size(form.Width + grow, form.Height - grow);
                    Device.Native.Windows.Route(form.Handle, WM_SETTINGCHANGE, SETTINGCHANGE_RESET, 0, delegate () { return 0; });
                }
            }
        }
    }
}
