using System;
using Microsoft.WindowsCE.Forms;

namespace Sensors
{
    /// <summary>
    /// A G-sensor that rotates the screen while it is on. WMOrientation is the orientation the
    /// sensor reports now.
    /// </summary>
    interface IGSensor : IDisposable
    {
        void On();
        void Off();
        void Remove();
        ScreenOrientation WMOrientation { get; }
    }
}
