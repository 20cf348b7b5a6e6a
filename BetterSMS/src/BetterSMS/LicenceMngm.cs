/*
 * Writes the running app version, from Utils.AppVersion(3), into a registry value and compares the
 * two later. VersionsMatch calls Load before comparing, so it does not rely on the value last set
 * by StampVersion.
 */
using System;
using System.Windows.Forms;
using InTheHand.WindowsMobile.PocketOutlook;
using DateTime= System.DateTime;



namespace BetterSMS
{
	internal static class LicenceMngm
	{
		public static MyRegistryKey stampVersion = new MyRegistryKey("Version", "", false);

		/// <summary>
		/// Stamp the registry with the current version
		/// </summary>
		public static void StampVersion()
		{
			stampVersion.Value = Utils.AppVersion(3);
			stampVersion.Save();
		}

		public static bool VersionsMatch()
		{
			string currentVersion = Utils.AppVersion(3);
			stampVersion.Load();

			return ((string)stampVersion == currentVersion);
		}

	}
}
