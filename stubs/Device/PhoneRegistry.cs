// Stands in for the phone's own registry settings that the program reads: seeds them, as a new
// phone has them, where they are absent.
using System.Text;
using Microsoft.Win32;

namespace Device
{
    /// <summary>
    /// Seeds the phone's registry values once per run, before the program reads them.
    /// </summary>
    internal static class PhoneRegistry
    {
        static bool seeded;

        public static void Seed()
        {
            if (seeded)
                return;
            seeded = true;
            // Keypad letters: value name = key character, data = its letters, both as hex codes.
            string[] letters = { "abc", "def", "ghi", "jkl", "mno", "pqrs", "tuv", "wxyz" };
            for (int i = 0; i < letters.Length; i++)
            {
                string[] codes = new string[letters[i].Length];
                for (int j = 0; j < codes.Length; j++)
                    codes[j] = ((int)letters[i][j]).ToString("x");
                SetIfAbsent(Registry.LocalMachine, @"Security\Phone\PhoneKeyMatch\KeyboardMappings",
                    ((int)'2' + i).ToString("x"), string.Join(",", codes), RegistryValueKind.String);
            }
            SetIfAbsent(Registry.LocalMachine, @"Software\Microsoft\.NETCompactFramework", "2.0.7045.0", 1, RegistryValueKind.DWord);
            // SMS notification: play sound (1) and show the message on screen (8).
            SetIfAbsent(Registry.CurrentUser, @"ControlPanel\Notifications\{A877D65B-239C-47a7-9304-0D347F580408}", "Options", 9, RegistryValueKind.DWord);
            // The home screen's soft key shows the Contacts shortcut.
            SetIfAbsent(Registry.CurrentUser, @"System\State\Shell", "Most Recent Event",
                Encoding.Unicode.GetBytes("\0\0\0\0contacts\0:MSCONTACTS\0\0"), RegistryValueKind.Binary);
            // The G-sensor (the first HTC kind; the phone has no newer driver): portrait.
            SetIfAbsent(Registry.LocalMachine, @"Software\HTC\HTCSensor\GSensor", "EventChanged", 2, RegistryValueKind.DWord);
        }

        static void SetIfAbsent(RegistryKey root, string key, string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey k = root.CreateSubKey(key))
                if (k.GetValue(name) == null)
                    k.SetValue(name, value, kind);
        }
    }
}
