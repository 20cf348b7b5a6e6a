// Stands in for the phone's platform: it is a Smartphone, and its screen orientation is a value
// kept here.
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
        /// Read at start-up, before the program reads the phone's registry: seeds it.
        /// </summary>
        static SystemSettingsHelper()
        {
            PhoneRegistry.Seed();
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
        private static ScreenOrientation screenOrientation;

        public static ScreenOrientation ScreenOrientation
        {
            get { return screenOrientation; }
            set { screenOrientation = value; }
        }
    }
}
