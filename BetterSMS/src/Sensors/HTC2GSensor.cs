/*
 * Sensor implementation that works only through the registry. Create writes this executable's path
 * and a fixed marker string as values named by registryValue under two current-user keys, and
 * Remove deletes them. Whenever those values are written or deleted, the user is told a reboot is
 * required. On, Off and Dispose do nothing, and WMOrientation returns the current system
 * orientation, so GSensor.RotateIfNecessary never changes the orientation through this class.
 */
using System;

namespace Sensors {
    using System;

    using Microsoft.WindowsCE.Forms;
    using Microsoft.Win32;
    using System.Windows.Forms;
    using BetterSMS;

    class HTC2GSensor : IGSensor, IDisposable{
        const string registryKey1 = @"Software\HTC\HTCSensor\GSensor\ModuleName";
        const string registryKey2 = @"Software\HTC\HTCSensor\GSensor\WhiteList";
        const string registryValue = "SMSatHand";

        /// <summary>
        /// Returns null if either key is missing or any registry call throws. Otherwise it returns
        /// a new instance even when nothing had to be written, and the keys are closed on both
        /// paths.
        /// </summary>
        public static HTC2GSensor Create()
        {
            RegistryKey rk1 = null;
            RegistryKey rk2 = null;
            try
            {
                rk1 = Registry.CurrentUser.OpenSubKey(registryKey1, true);                
                if (rk1 == null) throw new Exception();
                rk2 = Registry.CurrentUser.OpenSubKey(registryKey2, true);
                if (rk2 == null) throw new Exception();

                System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                string curFile = executingAssembly.Location;
                // Both values are rewritten if either differs; a missing value reads as "" and so
                // counts as different.
                if (((string)rk1.GetValue(registryValue, "") != curFile) ||
                   ((string)rk2.GetValue(registryValue, "") != "#NETCF_AGL_BASE_"))
                {
                    rk1.SetValue(registryValue, curFile, RegistryValueKind.String);
                    rk2.SetValue(registryValue, "#NETCF_AGL_BASE_", RegistryValueKind.String);
                    MessageBox.Show(Program.lang.rebootRequired,
                                    Program.APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                }

                rk1.Close();
                rk2.Close();
                return new HTC2GSensor();
            }
            catch
            {
                if (rk1 != null) rk1.Close();
                if (rk2 != null) rk2.Close();
                return null;
            }
        }

        public void On(){}

        public void Off(){}

        public void Dispose(){}

        /// <summary>
        /// Deletes both values when either still matches. A missing key or a throwing DeleteValue
        /// ends in the catch, which only closes the keys, and no message is shown.
        /// </summary>
        public void Remove()
        {
            RegistryKey rk1 = null;
            RegistryKey rk2 = null;
            try
            {
                rk1 = Registry.CurrentUser.OpenSubKey(registryKey1, true);
                if (rk1 == null) throw new Exception();
                rk2 = Registry.CurrentUser.OpenSubKey(registryKey2, true);
                if (rk2 == null) throw new Exception();

                System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                string curFile = executingAssembly.Location;
                if ((string)rk1.GetValue(registryValue, "") == curFile
                     || (string)rk2.GetValue(registryValue, "") == "#NETCF_AGL_BASE_")
                {
                    rk1.DeleteValue(registryValue);
                    rk2.DeleteValue(registryValue);
                    MessageBox.Show(Program.lang.rebootRequired,
                                    Program.APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                }
                rk1.Close();
                rk2.Close();
            }
            catch
            {
                if (rk1 != null) rk1.Close();
                if (rk2 != null) rk2.Close();
            }
        }

        private void CheckIfActive()
        {
        }

        public Microsoft.WindowsCE.Forms.ScreenOrientation WMOrientation
        {
            get { return SystemSettings.ScreenOrientation; }
        }
    }
}
