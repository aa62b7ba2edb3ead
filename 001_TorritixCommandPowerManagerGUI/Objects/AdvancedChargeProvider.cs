/*
 * Advanced charge: a week of per-day charge windows the service follows while the feature is
 * active. Each day property reads that day afresh; ChangeSettings writes the given days back.
 * Nothing can be changed while the service reports the schedule read-only (set by policy), and
 * an enabled day needs a start that differs from its end.
 */
using System;
using System.Collections.Generic;

namespace Torritix.CommandPowerManager.Objects
{
    /// <summary>
    /// Holds no state of its own: every read and write goes to the service through Device, so two
    /// instances see the same schedule.
    /// </summary>
    public class AdvancedChargeProvider
    {
        internal AdvancedChargeProvider()
        {
        }

        /// <summary>
        /// Each get builds a new AdvancedChargeSetting from the service, so editing a returned
        /// object changes nothing until it is passed to ChangeSettings.
        /// </summary>
        public AdvancedChargeSetting Monday { get { return Read(DayOfWeek.Monday); } }
        public AdvancedChargeSetting Tuesday { get { return Read(DayOfWeek.Tuesday); } }
        public AdvancedChargeSetting Wednesday { get { return Read(DayOfWeek.Wednesday); } }
        public AdvancedChargeSetting Thursday { get { return Read(DayOfWeek.Thursday); } }
        public AdvancedChargeSetting Friday { get { return Read(DayOfWeek.Friday); } }
        public AdvancedChargeSetting Saturday { get { return Read(DayOfWeek.Saturday); } }
        public AdvancedChargeSetting Sunday { get { return Read(DayOfWeek.Sunday); } }

        public bool IsReadOnly
        {
            // GetBool compares with "true" ignoring case, so any other value reads as false and
            // leaves the schedule writable.
            get { return Device.GetBool("AdvancedCharge.ReadOnly"); }
        }

        public bool IsActive
        {
            get { return Device.GetBool("AdvancedCharge.Active"); }
            set
            {
                CheckWritable();
                Device.Set("AdvancedCharge.Active", value);
            }
        }

        public void ChangeSettings(List<AdvancedChargeSetting> settings)
        {
            // The read-only check runs once, before any day is validated or written.
            CheckWritable();
            // Keys and values alternate, the layout Device.Set expects.
            var pairs = new List<object>();
            foreach (var day in settings)
            {
                // Only the time of day is compared, so the dates do not matter; an enabled 22:00
                // to 22:00 window throws, while a disabled one may have equal times.
                if (day.IsEnabled && day.StartOfDayTime.TimeOfDay == day.EndOfDayTime.TimeOfDay)
                    throw new ArgumentException("The advanced charge window of " + day.Day + " starts when it ends.");
                // DayOfWeek prints its name, giving a key such as "AdvancedCharge.Monday", the
                // same key Read uses; if a day appears twice, Device.Set keeps the last value.
                pairs.Add("AdvancedCharge." + day.Day);
                // Gives for example "true,22:00,06:00"; seconds are dropped by the HH:mm format.
                pairs.Add(Device.Format(day.IsEnabled, day.StartOfDayTime, day.EndOfDayTime));
            }
            // A throw in the loop happens before this line, so one bad day means no day is
            // written.
            Device.Set(pairs.ToArray());
        }

        private void CheckWritable()
        {
            if (IsReadOnly)
                throw new InvalidOperationException("Advanced charge is set by policy and cannot be changed.");
        }

        private static AdvancedChargeSetting Read(DayOfWeek day)
        {
            // Expects enabled,start,end; a value with fewer than three entries makes the indexing
            // throw, and field 0 must be exactly lowercase "true".
            var fields = Device.GetList("AdvancedCharge." + day);
            return new AdvancedChargeSetting(day)
            {
                IsEnabled = fields[0] == "true",
                StartOfDayTime = Device.ParseTime(fields[1]),
                EndOfDayTime = Device.ParseTime(fields[2])
            };
        }
    }

    public class AdvancedChargeSetting
    {
        internal AdvancedChargeSetting(DayOfWeek day)
        {
            Day = day;
        }

        public DayOfWeek Day { get; private set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Only the HH:mm part is written; ParseTime puts today's date on values read back.
        /// </summary>
        public DateTime StartOfDayTime { get; set; }
        public DateTime EndOfDayTime { get; set; }
    }
}
