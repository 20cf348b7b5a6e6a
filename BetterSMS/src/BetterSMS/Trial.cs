using System;
using System.Globalization;

namespace BetterSMS
{
    /// <summary>
    /// The evaluation period, counted from the date of the first run kept in the program's
    /// registry key.
    /// </summary>
    public static class Trial
    {
        /// <summary>
        /// Length of the evaluation period in days.
        /// </summary>
        public const int TRIAL_DAYS = 30;

        const string DATE_FORMAT = "yyyy-MM-dd";

        /// <summary>
        /// Returns the evaluation days left, today included; zero or less means the period is over.
        /// The first call stamps today as the first run. A stamp that cannot be written or read
        /// leaves no day.
        /// </summary>
        public static int CheckDays()
        {
            GlobalOptions.trialStart.Load();
            if ((string)GlobalOptions.trialStart == "")
            {
                GlobalOptions.trialStart.Value = DateTime.Today.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
                if (!GlobalOptions.trialStart.Save())
                    return 0;
            }

            DateTime firstRun;
            if (!DateTime.TryParseExact(GlobalOptions.trialStart, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out firstRun))
                return 0;

            return Math.Min(TRIAL_DAYS, TRIAL_DAYS - (DateTime.Today - firstRun).Days);
        }
    }
}
