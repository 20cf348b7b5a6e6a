/*
 * Keeps one static sensor object, chosen by the autoRotationOEM option, and forwards on, off,
 * remove and orientation requests to it. CreateSensor must succeed first; until then every other
 * method does nothing. RotateIfNecessary copies the sensor's orientation into the system setting
 * only when they differ.
 */
using System;
using System.Collections.Generic;
using Microsoft.WindowsCE.Forms;

namespace Sensors
{
    class GSensor
    {
        /// <summary>
        /// NOTSET is -1, so the stored option integer maps directly: 0 and 1 select the two
        /// implementations.
        /// </summary>
        public enum OEMs { NOTSET = -1, HTC, HTC2 };

        static IGSensor iSensor;

        public static bool CreateSensor()
        {
            if ((int)BetterSMS.GlobalOptions.autoRotationOEM != (int)GSensor.OEMs.NOTSET)
            {
                switch ((GSensor.OEMs)(int)BetterSMS.GlobalOptions.autoRotationOEM)
                {
                    case GSensor.OEMs.HTC:
                        // An existing sensor is reused in this case, while the other case creates
                        // a new one on every call.
                        if (iSensor != null) return true;
                        try
                        {
                            iSensor = HTCGSensor.Create();
                            return iSensor != null;
                        }
                        catch (Exception){}
                        return false;
                    case GSensor.OEMs.HTC2:
                        try
                        {
                            iSensor = HTC2GSensor.Create();
                            return iSensor != null;
                        }
                        catch (Exception){}
                        return false;
                }
            }
            return false;
        }

        public static void DisposeSensor()
        {
            if (iSensor != null)
            {
                iSensor.Off();
                // Off comes before Dispose; the field is then cleared so a later CreateSensor
                // builds a fresh sensor.
                iSensor.Dispose();
                iSensor = null;
            }
        }

        public static void Remove()
        {
            if (iSensor != null)
                iSensor.Remove();
        }

        public static void On()
        {
            if (iSensor != null)
                iSensor.On();
        }

        public static void Off()
        {
            if (iSensor != null)
                iSensor.Off();
        } 

        public static void RotateIfNecessary()
        {
            if (iSensor != null)
            {
                ScreenOrientation screenOrientation = iSensor.WMOrientation;
                try
                {
                    // A failure while setting the orientation is ignored, leaving the current
                    // orientation.
                    if (screenOrientation != SystemSettings.ScreenOrientation)
                        SystemSettings.ScreenOrientation = screenOrientation;
                }
                catch
                {
                }
            }
        }
    }
}
