using System.Runtime.InteropServices;

namespace Sensors
{
    /// <summary>
    /// Raw output of the HTC sensor SDK: tilt on three axes, then the two angles.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HTCGSensorData
    {
        public short TiltX;
        public short TiltY;
        public short TiltZ;
        public short Unknown1;
        public int AngleY;
        public int AngleX;
        public int Unknown2;
    }

    /// <summary>
    /// Orientation in the low four bits of the sensor's registry value (see ConvertOEM2WM).
    /// </summary>
    public enum SENSOR_ORIENTATION
    {
        LANDSCAPE = 0,
        REVERSE_LANDSCAPE = 1,
        PORTRAIT = 2,
        UPSIDE_DOWN = 3
    }
}
