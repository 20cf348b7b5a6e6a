// Stands in for the HTC G-sensor service: the phone's position is a number in the file
// "orientation" beside the device data (0 landscape, 1 reverse landscape, 2 portrait, 3 upside
// down), and each new one is written where the service writes it when the phone turns.
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Device
{
    /// <summary>
    /// Reads the phone's position twice a second on the thread that starts it and writes a new one
    /// to HKLM\Software\HTC\HTCSensor\GSensor "EventChanged".
    /// </summary>
    internal static class GSensorService
    {
        static Timer timer;
        static string position;

        public static void Start()
        {
            timer = new Timer();
            timer.Interval = 500;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Enabled = true;
        }

        static void timer_Tick(object sender, EventArgs e)
        {
            string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Environment.GetEnvironmentVariable("BETTERSMS_DEVICE"))), "orientation");
            string now = File.Exists(file) ? File.ReadAllText(file).Trim() : position;
            if (now == position)
                return;
            position = now;
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\HTC\HTCSensor\GSensor", "EventChanged", int.Parse(now), RegistryValueKind.DWord);
        }
    }
}
