using System;
using System.Globalization;
using BetterSMS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BetterSMS.Tests
{
    public class SettingsTests
    {
        static void StampFirstRun(DateTime day)
        {
            GlobalOptions.trialStart.Value = day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            GlobalOptions.trialStart.Save();
        }

        [Fact]
        public void TrialCountsTheDaysLeftFromTheFirstRun()
        {
            GlobalOptions.trialStart.Value = "";
            GlobalOptions.trialStart.Save();
            Assert.Equal(Trial.TRIAL_DAYS, Trial.CheckDays());
            // The first run stamped today, so a later start counts from it.
            Assert.Equal(Trial.TRIAL_DAYS, Trial.CheckDays());

            StampFirstRun(DateTime.Today.AddDays(1 - Trial.TRIAL_DAYS));
            Assert.Equal(1, Trial.CheckDays());

            StampFirstRun(DateTime.Today.AddDays(-Trial.TRIAL_DAYS));
            Assert.True(Trial.CheckDays() <= 0);
        }

        [Fact]
        public void TrialLeavesNoDayForAnUnreadableStamp()
        {
            GlobalOptions.trialStart.Value = "13/12/2026";
            GlobalOptions.trialStart.Save();
            Assert.True(Trial.CheckDays() <= 0);
        }

        [Fact]
        public void SettingsSurviveSaveAndLoad()
        {
            GlobalOptions.LoadFromRegistry();
            GlobalOptions.warnMessDeleting.Value = false;
            GlobalOptions.warnMessDeleting.Save();
            GlobalOptions.conversBodyTxtSize.Value = 11;
            GlobalOptions.conversBodyTxtSize.Save();

            GlobalOptions.warnMessDeleting.Value = true;
            GlobalOptions.conversBodyTxtSize.Value = 9;
            GlobalOptions.LoadFromRegistry();

            Assert.False((bool)GlobalOptions.warnMessDeleting);
            Assert.Equal(11, (int)GlobalOptions.conversBodyTxtSize);
        }
    }
}
