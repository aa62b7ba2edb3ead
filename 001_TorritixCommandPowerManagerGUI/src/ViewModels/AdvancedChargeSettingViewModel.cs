/*
 * Wraps one weekday's charge setting object for binding. Edits pass straight into the wrapped
 * object, and each change raises PropertyChanged so the parent page view model can react. The
 * start and end time setters store only today's date plus the hour and minute. They also keep the
 * two times from ever being equal by moving the other one 15 minutes later.
 */
using System;
using Torritix.Clarity.MVVM;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    public class AdvancedChargeSettingViewModel : ViewModel
    {
        // Constructors
        public AdvancedChargeSettingViewModel(Torritix.CommandPowerManager.Objects.AdvancedChargeSetting setting)
        {
            _setting = setting;
        }


        // Public Properties
        public Torritix.CommandPowerManager.Objects.AdvancedChargeSetting SettingDataObject
        {
            get { return _setting; }
        }

        /// <summary>
        /// Read-only, so a wrapper always stays tied to the day it was created for.
        /// </summary>
        public DayOfWeek Day
        {
            get { return _setting.Day; }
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
                // The getters do not depend on IsEnabled, so these two extra notifications only
                // make bindings reread the times.
                RaisePropertyChanged(() => IsEnabled);
                RaisePropertyChanged(() => StartOfDayTime);
                RaisePropertyChanged(() => EndOfDayTime);
            }
        }

        public DateTime StartOfDayTime
        {
            get
            {
                return _setting.StartOfDayTime;
            }
            set
            {
                // Seconds and the original date are dropped, so a picked 14:15:37 on any date is
                // stored as today at 14:15:00 and compares cleanly with the end time.
                DateTime newStartTime = DateTime.Today.AddHours(value.Hour).AddMinutes(value.Minute);

                _setting.StartOfDayTime = newStartTime;
                RaisePropertyChanged(() => StartOfDayTime);

                // If the start and end times are now equal, add 15 minutes to the end time
                DateTime currentEndTime = EndOfDayTime;
                // Example: the end is 08:00 and a start of 08:00 is picked, so the end is set to
                // today 08:15. Going through the EndOfDayTime setter leaves a start of 08:00
                // against an end of 08:15, so no further adjustment follows. For a start of 23:45,
                // AddMinutes(60) reaches tomorrow 00:00, and the end setter turns that into today
                // 00:00.
                if (currentEndTime.CompareTo(newStartTime) == 0)
                {
                    currentEndTime = DateTime.Today.AddHours(newStartTime.Hour);
                    EndOfDayTime = currentEndTime.AddMinutes(newStartTime.Minute + 15);
                }
            }
        }

        public DateTime EndOfDayTime
        {
            get
            {
                return _setting.EndOfDayTime;
            }
            set
            {
                DateTime newEndTime = DateTime.Today.AddHours(value.Hour).AddMinutes(value.Minute);
                _setting.EndOfDayTime = newEndTime;
                RaisePropertyChanged(() => EndOfDayTime);

                // If the start and end times are now equal, add 15 minutes to the start time
                DateTime currentStartTime = StartOfDayTime;
                // Mirror of the start setter: a new end of 08:00 against a start of 08:00 moves
                // the start to 08:15.
                if (currentStartTime.CompareTo(newEndTime) == 0)
                {
                    currentStartTime = DateTime.Today.AddHours(newEndTime.Hour);
                    StartOfDayTime = currentStartTime.AddMinutes(newEndTime.Minute + 15);
                }
            }
        }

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


        #region Fields

        // Core data object
        private Torritix.CommandPowerManager.Objects.AdvancedChargeSetting _setting;

        // State flags and status variables
        private string _errorMessage = string.Empty;


        #endregion


    }
}
