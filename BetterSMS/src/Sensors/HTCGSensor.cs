/*
 * Wraps the HTC G-sensor. Create signals a named start event and opens the sensor, and Dispose
 * closes the handle and signals a named stop event. Raw readings come from the native data call.
 * On subscribes to a registry value that the sensor updates, and each change is mapped to a screen
 * orientation and applied. The Orientation property reads the same value directly, falling back to
 * portrait when it cannot be read.
 */
using System;
using System.Runtime.InteropServices;

using InTheHand.WindowsMobile.Status;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;

namespace Sensors
{
    #region HTCG sensor

    class HTCGSensor : IGSensor, IDisposable
    {
        private IntPtr myHandle = IntPtr.Zero;
        const string registryKey = @"Software\HTC\HTCSensor\GSensor";
        const string registryValue = "EventChanged";


        [DllImport("HTCSensorSDK", SetLastError = false)]
        private static extern IntPtr HTCSensorGetDataOutput(IntPtr handle, out HTCGSensorData sensorData);

        [DllImport("HTCSensorSDK.dll", SetLastError = false)]
        public static extern IntPtr HTCSensorOpen(int sensor_tilt);

        [DllImport("HTCSensorSDK.dll", SetLastError = false)]
        public static extern IntPtr HTCSensorClose(IntPtr sensorHandle);

        [DllImport("coredll", SetLastError = false)]
        private static extern bool CloseHandle(IntPtr handle); //Closes the provided handle.
        [DllImport("coredll", SetLastError = true)]
        private static extern IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool intialState, string name); //Creates a Windows CE event.
        [DllImport("coredll", SetLastError = true)]
        private static extern bool EventModify(IntPtr handle, uint func);


        /// <summary>
        /// Resources are released only through this call; a second call does nothing because
        /// myHandle is reset to zero.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected void Dispose(bool disposing)
        {
            if (myHandle != IntPtr.Zero)
            {
                HTCSensorClose(myHandle);
                myHandle = IntPtr.Zero;

                // Creating a named event returns the existing event if another process already
                // made it, so setting it signals the sensor stop event to whatever waits on that
                // name.
                IntPtr h = CreateEvent(IntPtr.Zero, true, false, "HTC_GSENSOR_SERVICESTOP");
                SetEvent(h);
                CloseHandle(h);
            }
        }

        static bool SetEvent(IntPtr handle)
        {
            //SetEvent = 3 = input is handle to event.
            return EventModify(handle, 3);
        }



        /// <summary>
        /// The native call fills the struct, and its return value is not checked.
        /// </summary>
        public HTCGSensorData GetRawSensorData()
        {
            HTCGSensorData sensorData = new HTCGSensorData();
            HTCSensorGetDataOutput(myHandle, out sensorData);
            return sensorData;
        }

        /// <summary>
        /// Returns null only when the start event cannot be created. Whatever handle HTCSensorOpen
        /// returns is wrapped, and Dispose skips a zero handle.
        /// </summary>
        public static HTCGSensor Create()
        {
            IntPtr h = CreateEvent(IntPtr.Zero, true, false, "HTC_GSENSOR_SERVICESTART");
            if (h != IntPtr.Zero)
            {
                SetEvent(h);
                CloseHandle(h);

                IntPtr handle = HTCSensorOpen(1);
                return new HTCGSensor(handle);
            }
            return null;
        }

        private HTCGSensor(IntPtr handle)
        {
            myHandle = handle;
        }


        RegistryState state;

        /// <summary>
        /// Calling Off first keeps repeated On calls from stacking handlers. If the registry watch
        /// cannot be created, the sensor simply stays off.
        /// </summary>
        public void On()
        {
            Off();
            try
            {
                state = new RegistryState(@"HKEY_LOCAL_MACHINE\" + registryKey, registryValue);
                state.Changed += new ChangeEventHandler(Orientation_Changed);
            }
            catch
            {
            }

        }

        public void Off()
        {
            if (state != null)
            {
                state.Changed -= new ChangeEventHandler(Orientation_Changed);
                state.Dispose();
                state = null;
            }
        }

        public void Remove()
        {
        }

        /// <summary>
        /// Only the low 4 bits carry the orientation. Any unrecognised value returns the current
        /// screen orientation, so it causes no rotation.
        /// </summary>
        public ScreenOrientation ConvertOEM2WM(int oem)
        {
            oem &= 0x0F;

            switch (oem)
            {
                case (int)SENSOR_ORIENTATION.LANDSCAPE:
                    return ScreenOrientation.Angle90;
                case (int)SENSOR_ORIENTATION.REVERSE_LANDSCAPE:
                    return ScreenOrientation.Angle270;
                case (int)SENSOR_ORIENTATION.PORTRAIT:
                    return ScreenOrientation.Angle0;
                case (int)SENSOR_ORIENTATION.UPSIDE_DOWN:
                    return ScreenOrientation.Angle180;
                default:
                    return SystemSettings.ScreenOrientation;
            }
        }

        /// <summary>
        /// The orientation is assigned only when it differs, so unchanged readings do not rotate
        /// the screen again. Failures while setting it are ignored.
        /// </summary>
        void Orientation_Changed(object sender, ChangeEventArgs args)
        {
            ScreenOrientation newO;
            newO = ConvertOEM2WM((int)args.NewValue);


            try
            {
                if (newO != SystemSettings.ScreenOrientation)
                {
                    SystemSettings.ScreenOrientation = newO;
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// A missing key, a missing value or a non-integer value all return PORTRAIT. The key is
        /// closed before the cast, so a bad value does not leave it open.
        /// </summary>
        public SENSOR_ORIENTATION Orientation
        {
            get
            {
                int val;

                try
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(registryKey);
                    if (key == null) throw (new Exception());

                    object value = key.GetValue(registryValue);
                    key.Close();
                    val = (int)value;
                }
                catch
                {
                    return SENSOR_ORIENTATION.PORTRAIT;
                }


                return (SENSOR_ORIENTATION)(val & 0x0F);

            }

        }


        public ScreenOrientation WMOrientation
        {
            get
            {
                // Round-trips the masked registry orientation through ConvertOEM2WM to get the
                // matching screen orientation.
                return ConvertOEM2WM((int)Orientation);
            }
        }

    }

    #endregion

}
