/*
 * Peak shift: per day the system runs on battery from OnBatteryTime, optionally on AC without
 * charging from OnPowerNoChargeTime, and on AC with charging again from OnPowerWithChargeTime
 * (a window may run past midnight). On battery, AC power comes back once the system level falls
 * to RestorePowerThreshold, which must stay within its limits. Nothing can be changed while the
 * service reports it read-only (set by policy).
 */
using System;
using System.Collections.Generic;

namespace Torritix.CommandPowerManager.Objects
{
    /// <summary>
    /// The class keeps no state of its own: every member reads or writes the device store on each
    /// call, so two instances see the same schedule.
    /// </summary>
    public class PeakShiftProvider
    {
        internal PeakShiftProvider()
        {
        }

        /// <summary>
        /// Each day property builds a new PeakShiftSetting from the store on every read; changing
        /// that object writes nothing until it is passed to ChangeSettings.
        /// </summary>
        public PeakShiftSetting Monday { get { return Read(DayOfWeek.Monday); } }
        public PeakShiftSetting Tuesday { get { return Read(DayOfWeek.Tuesday); } }
        public PeakShiftSetting Wednesday { get { return Read(DayOfWeek.Wednesday); } }
        public PeakShiftSetting Thursday { get { return Read(DayOfWeek.Thursday); } }
        public PeakShiftSetting Friday { get { return Read(DayOfWeek.Friday); } }
        public PeakShiftSetting Saturday { get { return Read(DayOfWeek.Saturday); } }
        public PeakShiftSetting Sunday { get { return Read(DayOfWeek.Sunday); } }

        public bool IsReadOnly
        {
            get { return Device.GetBool("PeakShift.ReadOnly"); }
        }

        public bool IsActive
        {
            get { return Device.GetBool("PeakShift.Active"); }
            set
            {
                CheckWritable(IsReadOnly);
                Device.Set("PeakShift.Active", value);
            }
        }

        public bool IsRestorePowerThresholdReadOnly
        {
            get { return Device.GetBool("PeakShift.ThresholdReadOnly"); }
        }

        public double RestorePowerThresholdLimitMin
        {
            get { return Device.GetInt("PeakShift.ThresholdMin"); }
        }

        public double RestorePowerThresholdLimitMax
        {
            get { return Device.GetInt("PeakShift.ThresholdMax"); }
        }

        public int RestorePowerThreshold
        {
            get { return Device.GetInt("PeakShift.Threshold"); }
            set
            {
                // Only the threshold's own read-only flag is checked here, not IsReadOnly. Both
                // limits are inclusive: with limits 5 and 100, both 5 and 100 are stored and 4
                // throws.
                CheckWritable(IsRestorePowerThresholdReadOnly);
                if (value < RestorePowerThresholdLimitMin || value > RestorePowerThresholdLimitMax)
                    throw new ArgumentOutOfRangeException("value", value, string.Format("The threshold must lie between {0} and {1}.", RestorePowerThresholdLimitMin, RestorePowerThresholdLimitMax));
                Device.Set("PeakShift.Threshold", value);
            }
        }

        public void ChangeSettings(List<PeakShiftSetting> settings)
        {
            CheckWritable(IsReadOnly);
            var pairs = new List<object>();
            // Every day is checked before anything is written, so one bad day means nothing of the
            // list is stored; disabled days are stored without checks.
            foreach (var day in settings)
            {
                TimeSpan battery = day.OnBatteryTime.TimeOfDay, charge = day.OnPowerWithChargeTime.TimeOfDay, noCharge = day.OnPowerNoChargeTime.TimeOfDay;
                // Only the time of day counts. With on battery at 10:00 and with charge at 18:00,
                // no charge at 14:00 passes, while 20:00, 18:00 or 10:00 throws, because Within
                // excludes the window's end and no charge may not equal the battery time.
                if (day.IsEnabled && (battery == charge || day.IsPowerNoChargeEnabled && (noCharge == battery || !Within(noCharge, battery, charge))))
                    throw new ArgumentException("The peak shift times of " + day.Day + " are not in the order on battery, no charge, with charge.");
                pairs.Add("PeakShift." + day.Day);
                // Key and packed value sit side by side in one flat array, and the field order
                // matches what Read splits apart: enabled, on battery, with charge, no-charge
                // enabled, no charge.
                pairs.Add(Device.Format(day.IsEnabled, day.OnBatteryTime, day.OnPowerWithChargeTime, day.IsPowerNoChargeEnabled, day.OnPowerNoChargeTime));
            }
            Device.Set(pairs.ToArray());
        }

        /// <summary>The state the schedule gives now; idle is the time to the next change, or zero.</summary>
        public PeakShiftState GetCurrentState(out TimeSpan idle)
        {
            idle = TimeSpan.Zero;
            if (!IsActive)
                return PeakShiftState.FeatureDisabled;
            var day = Read(DateTime.Now.DayOfWeek);
            if (!day.IsEnabled)
                return PeakShiftState.APEnabled;
            TimeSpan now = DateTime.Now.TimeOfDay, battery = day.OnBatteryTime.TimeOfDay, charge = day.OnPowerWithChargeTime.TimeOfDay;
            // Without the no-charge phase the battery window ends at the charge time, which leaves
            // the middle window empty.
            TimeSpan endOfBattery = day.IsPowerNoChargeEnabled ? day.OnPowerNoChargeTime.TimeOfDay : charge;
            PeakShiftState state;
            // Above RestorePowerThreshold the state is OffPeakModeEnabled, at or below it
            // FastChargeModeEnabled; a level of 40 against a threshold of 25 gives
            // OffPeakModeEnabled.
            if (Within(now, battery, endOfBattery))
            {
                idle = Until(now, endOfBattery);
                using (var batteries = new BatteryInfoProvider())
                    state = batteries.SystemChargeLevel > RestorePowerThreshold ? PeakShiftState.OffPeakModeEnabled : PeakShiftState.FastChargeModeEnabled;
            }
            else if (Within(now, endOfBattery, charge))
            {
                idle = Until(now, charge);
                state = PeakShiftState.FastChargeModeEnabled;
            }
            else
            {
                // Outside both windows the wait runs to the next battery start, wrapping to the
                // next day: at 20:00 with battery at 10:00 it is 14 hours.
                idle = Until(now, battery);
                state = PeakShiftState.APEnabled;
            }
            return state;
        }

        private static bool Within(TimeSpan time, TimeSpan from, TimeSpan to)
        {
            // A window whose start lies after its end wraps past midnight: for 22:00 to 06:00,
            // both 23:00 and 05:00 are inside and 12:00 is not. The start is inside, the end is
            // outside, and equal ends give an empty window.
            return from <= to ? time >= from && time < to : time >= from || time < to;
        }

        private static TimeSpan Until(TimeSpan now, TimeSpan then)
        {
            // A target equal to now counts as a full day ahead, not as zero; from 23:00 to 06:00
            // this gives 06:00 - 23:00 + 24 h = 7 hours.
            return then > now ? then - now : then - now + TimeSpan.FromDays(1);
        }

        private static void CheckWritable(bool readOnly)
        {
            if (readOnly)
                throw new InvalidOperationException("Peak shift is set by policy and cannot be changed.");
        }

        private static PeakShiftSetting Read(DayOfWeek day)
        {
            // The stored list holds the five fields in the order ChangeSettings writes them; a
            // flag is true only when its text is exactly "true".
            var fields = Device.GetList("PeakShift." + day);
            return new PeakShiftSetting(day)
            {
                IsEnabled = fields[0] == "true",
                OnBatteryTime = Device.ParseTime(fields[1]),
                OnPowerWithChargeTime = Device.ParseTime(fields[2]),
                IsPowerNoChargeEnabled = fields[3] == "true",
                OnPowerNoChargeTime = Device.ParseTime(fields[4])
            };
        }
    }

    public class PeakShiftSetting
    {
        /// <summary>
        /// Day is fixed at construction and chooses the store key that ChangeSettings writes under;
        /// of the three times, only their time of day is used.
        /// </summary>
        internal PeakShiftSetting(DayOfWeek day)
        {
            Day = day;
        }

        public DayOfWeek Day { get; private set; }
        public bool IsEnabled { get; set; }
        public DateTime OnBatteryTime { get; set; }
        public bool IsPowerNoChargeEnabled { get; set; }
        public DateTime OnPowerNoChargeTime { get; set; }
        public DateTime OnPowerWithChargeTime { get; set; }
    }
}
