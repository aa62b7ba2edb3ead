/*
 * Wraps one day's peak-shift schedule entry for binding, exposing its day, enabled flag and three
 * times (on battery, on power without charging, on power with charging), and writes every change
 * straight into the wrapped setting. Each time setter keeps only the hour and minute, rebuilt on
 * today's date, then moves any other time that now equals it by 15 minutes. When the no-charge
 * stage is enabled, the two validation methods keep the no-charge time inside the span from the
 * battery time to the charge time, treating a charge time earlier than the battery time as a span
 * that wraps past midnight. Corrections go through the public setters, so one edit can set off
 * further adjustments and property-change notifications.
 */
using System;

using Torritix.Clarity.MVVM;

using Torritix.CommandPowerManager.GUI.Utility;
using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    public class PeakShiftSettingViewModel: ViewModel
    {
        /// <summary>
        /// Backing store for every property except ErrorMessage; all reads and writes go through
        /// it.
        /// </summary>
        private PeakShiftSetting _setting;
        private string _errorMessage = string.Empty;

        public PeakShiftSettingViewModel(PeakShiftSetting setting)
        {
            _setting = setting;
        }

        /// <summary>
        /// Returns the wrapped setting with the edits made through this view model applied.
        /// </summary>
        public PeakShiftSetting SettingDataObject
        {
            get
            {
                return _setting;
            }
        }
        
        public DayOfWeek Day
        {
            get
            {
                return _setting.Day;
            }
        }
        
        public bool IsEnabled
        {
            get
            {
                return _setting.IsEnabled;
            }
            set
            {
                _setting.IsEnabled = value;
                RaisePropertyChanged(() => IsEnabled);

                // Send notifications that these props are disabled too
                RaisePropertyChanged(() => OnBatteryTime);
                RaisePropertyChanged(() => OnPowerNoChargeTime);
                RaisePropertyChanged(() => OnPowerChargeTime);
            }
        }
        
        public DateTime OnBatteryTime
        {
            get
            {
                return _setting.OnBatteryTime;
            }
            set
            {
                // Build today's time from the given hour and minute
                var hours = value.Hour;
                var minutes = value.Minute;
            
                // Seconds and the original date are dropped: 14:37:45 on any date becomes today at
                // 14:37, so times set through these setters share today's date and compare by hour
                // and minute.
                DateTime now = DateTime.Today;
                now = now.AddHours(hours);
                now = now.AddMinutes(minutes);
              
                _setting.OnBatteryTime = now;
                RaisePropertyChanged(() => OnBatteryTime);

                // If the charge time now equals the battery time, the charge time is pulled 15
                // minutes earlier, e.g. both at 10:05 gives a charge time of 9:50; this goes
                // through the OnPowerChargeTime setter, whose own equality check then finds the
                // two times apart.
                var equalTime = OnPowerChargeTime.CompareTo(now);
                if (equalTime == Time.Equal)
                {
                    DateTime when = DateTime.Today;
                    when = when.AddHours(now.Hour);
                    OnPowerChargeTime = when.AddMinutes(now.Minute - 15);
                }

                // The no-charge time is only checked while that stage is enabled; an equal
                // no-charge time is pushed 15 minutes later, then its place in the schedule is
                // rechecked.
                if (IsPowerNoChargeEnabled)
                {
                    equalTime = OnPowerNoChargeTime.CompareTo(now);
                    if (equalTime == Time.Equal)
                    {
                        DateTime when = DateTime.Today;
                        when = when.AddHours(now.Hour);
                        OnPowerNoChargeTime = when.AddMinutes(now.Minute + 15);
                    }
                    ValidateOrCorrectOnPowerNoChargeTime();
                }
            }
        }
        
        public bool IsPowerNoChargeEnabled
        {
            get
            {
                return _setting.IsPowerNoChargeEnabled;
            }
            set
            {
                _setting.IsPowerNoChargeEnabled = value;
                RaisePropertyChanged(() => IsPowerNoChargeEnabled);
                RaisePropertyChanged(() => OnPowerNoChargeTime);
                // Enabling the stage rechecks the no-charge time, since edits to the other times
                // while it was off skipped that check.
                if (value)
                {
                    ValidateOrCorrectOnPowerNoChargeTime();
                }
            }
        }
        
        public DateTime OnPowerNoChargeTime
        {
            get
            {
                return _setting.OnPowerNoChargeTime;
            }
            set
            {
                // Build today's time from the given hour and minute
                var hours = value.Hour;
                var minutes = value.Minute;
            
                DateTime now = DateTime.Today;
                now = now.AddHours(hours);
                now = now.AddMinutes(minutes);
                
                // The value before the edit is kept so the overload of
                // ValidateOrCorrectOnPowerNoChargeTime can tell whether the no-charge time was
                // moved earlier or later.
                var last = _setting.OnPowerNoChargeTime;

                _setting.OnPowerNoChargeTime = now;
                RaisePropertyChanged(() => OnPowerNoChargeTime);

                // With the stage enabled, an equal battery time is pushed 15 minutes earlier and
                // an equal charge time 15 minutes later; then the endpoints are adjusted rather
                // than this new value.
                if (IsPowerNoChargeEnabled)
                {
                    var equalTime = OnBatteryTime.CompareTo(now);
                    if (equalTime == Time.Equal)
                    {
                        DateTime when = DateTime.Today;
                        when = when.AddHours(now.Hour);
                        OnBatteryTime = when.AddMinutes(now.Minute - 15);
                    }

                    equalTime = OnPowerChargeTime.CompareTo(now);
                    if (equalTime == Time.Equal)
                    {
                        DateTime when = DateTime.Today;
                        when = when.AddHours(now.Hour);
                        OnPowerChargeTime = when.AddMinutes(now.Minute + 15);
                    }
                    ValidateOrCorrectOnPowerNoChargeTime(last);
                }
            }
        }
        
        public DateTime OnPowerChargeTime
        {
            get
            {
                return _setting.OnPowerWithChargeTime;
            }
            set
            {
                // Build today's time from the given hour and minute
                var hours = value.Hour;
                var minutes = value.Minute;
            
                DateTime now = DateTime.Today;
                now = now.AddHours(hours);
                now = now.AddMinutes(minutes);
                
                _setting.OnPowerWithChargeTime = now;
                RaisePropertyChanged(() => OnPowerChargeTime);

                // A battery time equal to the new charge time is pushed 15 minutes later, e.g.
                // both at 18:00 makes the battery time 18:15.
                var equalTime = OnBatteryTime.CompareTo(now);
                if (equalTime == Time.Equal)
                {
                    DateTime when = DateTime.Today;
                    when = when.AddHours(now.Hour);
                    OnBatteryTime = when.AddMinutes(now.Minute + 15);
                }
                

                if (IsPowerNoChargeEnabled)
                {
                    equalTime = OnPowerNoChargeTime.CompareTo(now);
                    if (equalTime == Time.Equal)
                    {
                        DateTime when = DateTime.Today;
                        when = when.AddHours(now.Hour);
                        OnPowerNoChargeTime = when.AddMinutes(now.Minute - 15);
                    }
                    ValidateOrCorrectOnPowerNoChargeTime();
                }
            }
        }

        /// <summary>
        /// Gets or sets error message to display
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Validate if time range is correct else try and correct it.
        /// </summary>
        private void ValidateOrCorrectOnPowerNoChargeTime()
        {
            // The order of charge time and battery time picks the layout: later means the span
            // lies within one day, earlier means it wraps past midnight, and equal leaves every
            // time as it is.
            var powerWithChargeSchedOrder = _setting.OnPowerWithChargeTime.CompareTo(_setting.OnBatteryTime);
            if (powerWithChargeSchedOrder == Time.GreaterThan)
            {
                //Order of sched should be BeginTime-> NoCharge-> EndTime
                var orderBeginAndNoCharge = _setting.OnPowerNoChargeTime.CompareTo(_setting.OnBatteryTime);
                var orderEndAndNoCharge = _setting.OnPowerNoChargeTime.CompareTo(_setting.OnPowerWithChargeTime);

                // In the one-day layout the no-charge time must be strictly after the battery time
                // and before the charge time; otherwise it is replaced with Time.MidPoint of those
                // two, e.g. battery 14:00, charge 18:00 and no-charge 19:00 is out of range and
                // gets replaced.
                if (!(orderBeginAndNoCharge == Time.GreaterThan
                 && orderEndAndNoCharge == Time.LessThan))
                {
                    //Move NoCharge between BeginTime and EndTime of sched
                    OnPowerNoChargeTime = Time.MidPoint(_setting.OnBatteryTime, _setting.OnPowerWithChargeTime);
                }
            }
            else if (powerWithChargeSchedOrder == Time.LessThan)
            {
                var orderNoChargeAndOnBatt = _setting.OnPowerNoChargeTime.CompareTo(_setting.OnBatteryTime);
                var orderNoChargeAndOnPowerWithCharge = _setting.OnPowerNoChargeTime.CompareTo(_setting.OnPowerWithChargeTime);

                // With a wrapped span, say battery 22:00 and charge 06:00, a no-charge time after
                // both (23:00) or before both (04:00) lies inside it and is kept; one between
                // them, such as 12:00, or equal to either end, is replaced.
                if (!(orderNoChargeAndOnBatt == Time.GreaterThan
                    && orderNoChargeAndOnPowerWithCharge == Time.GreaterThan) &&
                    !(orderNoChargeAndOnBatt == Time.LessThan
                    && orderNoChargeAndOnPowerWithCharge == Time.LessThan)
                )
                {
                    //Order of sched should be BeginTime-> NoCharge-> EndTime (The 2 cond. are if the NoCharge is currently after begin or after end)
                    OnPowerNoChargeTime = Time.MidPoint(_setting.OnBatteryTime, _setting.OnPowerWithChargeTime);
                }
            }
        }

        /// <summary>
        /// Used after the no-charge time itself was edited: it keeps the new no-charge value and
        /// moves one endpoint instead; last is the no-charge time before the edit.
        /// </summary>
        private void ValidateOrCorrectOnPowerNoChargeTime(DateTime last)
        {
            var powerWithChargeSchedOrder = _setting.OnPowerWithChargeTime.CompareTo(_setting.OnBatteryTime);

            if (powerWithChargeSchedOrder == Time.GreaterThan)
            {
                // A no-charge time at or before the battery time moves the battery time; one at or
                // after the charge time moves the charge time, each to Time.MidPoint of the other
                // two values.
                if (OnPowerNoChargeTime.CompareTo(_setting.OnBatteryTime) != Time.GreaterThan)
                {
                    OnBatteryTime = Time.MidPoint(_setting.OnPowerWithChargeTime, _setting.OnPowerNoChargeTime);
                }
                else if (OnPowerNoChargeTime.CompareTo(OnPowerChargeTime) != Time.LessThan)
                {
                    OnPowerChargeTime = Time.MidPoint(_setting.OnPowerNoChargeTime, _setting.OnBatteryTime);
                }
            }
            else if (powerWithChargeSchedOrder == Time.LessThan)
            {
                var orderNoChargeAndOnBatt = OnPowerNoChargeTime.CompareTo(_setting.OnBatteryTime);
                var orderNoChargeAndOnPowerWithCharge = OnPowerNoChargeTime.CompareTo(_setting.OnPowerWithChargeTime);

                // The wrapped-span test matches the other overload; here the direction of the edit
                // picks the endpoint, so a no-charge time moved earlier than last shifts the
                // battery time and any other move shifts the charge time.
                if (!(orderNoChargeAndOnBatt == Time.GreaterThan
                    && orderNoChargeAndOnPowerWithCharge == Time.GreaterThan) &&
                    !(orderNoChargeAndOnBatt == Time.LessThan
                    && orderNoChargeAndOnPowerWithCharge == Time.LessThan)
                )
                {
                    //Order of sched should be BeginTime-> NoCharge-> EndTime (The 2 cond. are if the NoCharge is currently after begin or after end)
                    if (last.CompareTo(_setting.OnPowerNoChargeTime) == Time.GreaterThan)
                    {
                        OnBatteryTime = Time.MidPoint(_setting.OnPowerWithChargeTime, _setting.OnPowerNoChargeTime);
                    }
                    else
                    {
                        OnPowerChargeTime = Time.MidPoint(_setting.OnPowerNoChargeTime, _setting.OnBatteryTime);
                    }
                }
            }
        }
    }
}
