/*
 * The schedule rules of the two time-settings dialogs, through their per-day view models over the
 * day settings the providers hand out: a picked time keeps only its hour and minute on today's
 * date, equal times are pushed 15 minutes apart, and peak shift keeps its no-charge time between
 * the on-battery and with-charge times by moving a time to the one Time.MidPoint gives.
 */
using System;
using System.IO;
using PowerManager;
using Torritix.CommandPowerManager.GUI.Utility;
using Torritix.CommandPowerManager.GUI.ViewModels;
using Torritix.CommandPowerManager.Objects;
using Xunit;

namespace Torritix.CommandPowerManager.GUI.Tests
{
    public class ScheduleSettingTests
    {
        private static readonly DateTime Today = DateTime.Today;

        static ScheduleSettingTests()
        {
            // The service stand-in's data file as built beside the tests (only read here).
            Environment.SetEnvironmentVariable(PowerManagerService.DataFileVariable, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PowerManagerService.ini"));
        }

        private static PeakShiftSettingViewModel PeakShiftDay(int battery, int noCharge, int charge, bool noChargeEnabled)
        {
            PeakShiftSetting setting = MainProvider.GetPeakShiftProvider(true).Monday;
            setting.OnBatteryTime = Today.AddHours(battery);
            setting.OnPowerNoChargeTime = Today.AddHours(noCharge);
            setting.OnPowerWithChargeTime = Today.AddHours(charge);
            setting.IsPowerNoChargeEnabled = noChargeEnabled;
            return new PeakShiftSettingViewModel(setting);
        }

        [Fact]
        public void AdvancedChargeKeepsStartAndEndApart()
        {
            var day = new AdvancedChargeSettingViewModel(MainProvider.GetAdvancedChargeProvider(true).Monday);
            day.EndOfDayTime = Today.AddHours(17);

            day.StartOfDayTime = new DateTime(2001, 2, 3, 17, 0, 37);
            Assert.Equal(Today.AddHours(17), day.SettingDataObject.StartOfDayTime);
            Assert.Equal(Today.AddHours(17).AddMinutes(15), day.SettingDataObject.EndOfDayTime);

            day.EndOfDayTime = Today.AddHours(17);
            Assert.Equal(Today.AddHours(17).AddMinutes(15), day.StartOfDayTime);

            // An end pushed past midnight wraps to today's 00:00.
            day.EndOfDayTime = Today.AddHours(23).AddMinutes(45);
            day.StartOfDayTime = Today.AddHours(23).AddMinutes(45);
            Assert.Equal(Today, day.EndOfDayTime);
        }

        [Fact]
        public void PeakShiftSeparatesEqualTimesAndLeavesAnOffNoChargeTimeAlone()
        {
            var day = PeakShiftDay(16, 3, 20, false);
            day.OnBatteryTime = Today.AddHours(20);
            Assert.Equal(Today.AddHours(19).AddMinutes(45), day.OnPowerChargeTime);
            day.OnPowerNoChargeTime = Today.AddHours(20);
            Assert.Equal(new[] { Today.AddHours(20), Today.AddHours(20), Today.AddHours(19).AddMinutes(45) },
                new[] { day.OnBatteryTime, day.OnPowerNoChargeTime, day.OnPowerChargeTime });

            day = PeakShiftDay(16, 18, 20, true);
            day.OnPowerChargeTime = Today.AddHours(18);
            Assert.Equal(Today.AddHours(17).AddMinutes(45), day.OnPowerNoChargeTime);
            Assert.Equal(Today.AddHours(16), day.OnBatteryTime);
        }

        [Fact]
        public void PeakShiftKeepsTheNoChargeTimeBetweenBatteryAndCharge()
        {
            // Switching the no-charge period on moves a no-charge time outside the battery window
            // to its middle, also when the window runs past midnight.
            var day = PeakShiftDay(16, 21, 20, false);
            day.IsPowerNoChargeEnabled = true;
            Assert.Equal(Today.AddHours(18), day.OnPowerNoChargeTime);
            day = PeakShiftDay(22, 12, 6, false);
            day.IsPowerNoChargeEnabled = true;
            Assert.Equal(Time.MidPoint(Today.AddHours(22), Today.AddHours(6)), day.OnPowerNoChargeTime);

            // A no-charge time moved before the battery start moves the battery start, one moved
            // past the charge time moves the charge time.
            day = PeakShiftDay(16, 18, 20, true);
            day.OnPowerNoChargeTime = Today.AddHours(15);
            Assert.Equal(Time.MidPoint(Today.AddHours(20), Today.AddHours(15)), day.OnBatteryTime);
            Assert.Equal(Today.AddHours(20), day.OnPowerChargeTime);
            day = PeakShiftDay(16, 18, 20, true);
            day.OnPowerNoChargeTime = Today.AddHours(21);
            Assert.Equal(Time.MidPoint(Today.AddHours(21), Today.AddHours(16)), day.OnPowerChargeTime);
            Assert.Equal(Today.AddHours(16), day.OnBatteryTime);
        }
    }
}
