/*
 * Loads the seven weekday charge settings from a provider into per-day view models, keeps a list
 * of the days that are switched on, and writes changes back. Initialize, a navigation to the
 * advanced charge page, the Back and Cancel commands, a successful save and an IsActive change all
 * reload everything from the provider. Switching a day on or off is sent to the provider at once
 * as a one-item update. Time edits only set IsSaveRequired until SaveCommand sends a list. The
 * _loading flag stops values assigned during a reload from being written back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Torritix.Clarity.Controls;
using Torritix.Clarity.MVVM;
using Torritix.CommandPowerManager.GUI.Utility;
using Torritix.CommandPowerManager.Objects;
using Torritix.CommandPowerManager.GUI.Views;


namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    public class AdvancedChargeViewModel : ViewModel
    {
        // Constructors
        public AdvancedChargeViewModel()
        {
            // Get the Provider from PMBase
            try
            {
                // If either call throws, _provider stays null, and the load, save and change
                // handlers skip every provider call.
                _provider = MainProvider.GetAdvancedChargeProvider(true);

                // Determine if simulation mode is enabled
                IsSimulationMode = MainProvider.IsSimulationMode(true);
            }
            catch (Exception e)
            {
                App.ProcessError(AppErrorType.Error, e, "GUI-ACVM1", false);
            }

            // Register for change events
            PropertyChanged += ViewModel_PropertyChanged;
            // Subscribing here means every later visit to the advanced charge page reloads the
            // days, not just the first one.
            App.OnPageNavigation += OnApplicationPageChange;
        }



        // Public Methods
        public void Initialize()
        {
            // DayOptions stays empty until this or a navigation reload runs, so
            // TimeSettingsCommand cannot execute before then.
            LoadAdvancedChargeInformation();
        }



        // Public Properties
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

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
                RaisePropertyChanged(() => IsActive);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            // Set only during a load, as the inverse of the provider's IsReadOnly, and it is true
            // until a load succeeds.
            private set
            {
                _isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        public bool IsSaveRequired
        {
            get
            {
                return _isSaveRequired;
            }
            set
            {
                _isSaveRequired = value;
                RaisePropertyChanged(() => IsSaveRequired);
            }
        }

        public bool IsMultiSaveSelected
        {
            get
            {
                return _isMultiSaveSelected;
            }
            set
            {
                _isMultiSaveSelected = value;
                RaisePropertyChanged(() => IsMultiSaveSelected);
            }
        }

        public bool IsMultiSaveEnabled
        {
            get
            {
                return _isMultiSaveEnabled;
            }
            set
            {
                _isMultiSaveEnabled = value;
                RaisePropertyChanged(() => IsMultiSaveEnabled);
            }
        }

        public bool IsSimulationMode
        {
            get
            {
                return _isSimulationMode;
            }
            set
            {
                _isSimulationMode = value;
                RaisePropertyChanged(() => IsSimulationMode);
            }
        }

        public AdvancedChargeSettingViewModel SelectedDay
        {
            get
            {
                return _selectedDay;
            }
            set
            {
                _selectedDay = value;
                RaisePropertyChanged(() => SelectedDay);
            }
        }

        public ObservableCollection<string> TimeOptions
        {
            get
            {
                // A new list of 96 entries is built on every get: 24 hours times the quarter hours
                // 0, 15, 30 and 45. Entry i*4+q is hour i and minute q*15. Each entry is formatted
                // with the current culture's short time, for example "1:15 PM" for 13:15 under
                // en-US.
                ObservableCollection<string> strings = new ObservableCollection<string>();
                for (int i = 0; i < 24; i++)
                {
                    strings.Add(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, i, 0, 0, DateTimeKind.Local).ToShortTimeString());
                    strings.Add(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, i, 15, 0, DateTimeKind.Local).ToShortTimeString());
                    strings.Add(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, i, 30, 0, DateTimeKind.Local).ToShortTimeString());
                    strings.Add(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, i, 45, 0, DateTimeKind.Local).ToShortTimeString());
                }
                return strings;
            }
        }

        public AdvancedChargeSettingViewModel Monday
        {
            get
            {
                return _monday;
            }
            set
            {
                _monday = value;
                RaisePropertyChanged(() => Monday);
            }
        }

        public AdvancedChargeSettingViewModel Tuesday
        {
            get
            {
                return _tuesday;
            }
            set
            {
                _tuesday = value;
                RaisePropertyChanged(() => Tuesday);
            }
        }

        public AdvancedChargeSettingViewModel Wednesday
        {
            get
            {
                return _wednesday;
            }
            set
            {
                _wednesday = value;
                RaisePropertyChanged(() => Wednesday);
            }
        }

        public AdvancedChargeSettingViewModel Thursday
        {
            get
            {
                return _thursday;
            }
            set
            {
                _thursday = value;
                RaisePropertyChanged(() => Thursday);
            }
        }

        public AdvancedChargeSettingViewModel Friday
        {
            get
            {
                return _friday;
            }
            set
            {
                _friday = value;
                RaisePropertyChanged(() => Friday);
            }
        }

        public AdvancedChargeSettingViewModel Saturday
        {
            get
            {
                return _saturday;
            }
            set
            {
                _saturday = value;
                RaisePropertyChanged(() => Saturday);
            }
        }

        public AdvancedChargeSettingViewModel Sunday
        {
            get
            {
                return _sunday;
            }
            set
            {
                _sunday = value;
                RaisePropertyChanged(() => Sunday);
            }
        }

        public ObservableCollection<AdvancedChargeSettingViewModel> DayOptions
        {
            get
            {
                return _dayOptions;
            }
            private set
            {
                _dayOptions = value;
                RaisePropertyChanged(() => DayOptions);
            }
        }

        #region Commands

        public ICommand TimeSettingsCommand
        {
            get
            {
                // Created on first access and then reused, so every binding shares one command
                // instance.
                if (_timeSettingsCommand == null)
                    _timeSettingsCommand = new DelegateCommand<Torritix_Window>(NavigateToTimeSettings, CanNavigateToTimeSettings);
                return _timeSettingsCommand;
            }
        }

        public ICommand BackCommand
        {
            get
            {
                // Back and Cancel both run NavigateBackToMain, which reloads from the provider
                // before it closes the window.
                if (_backCommand == null)
                    _backCommand = new DelegateCommand<Torritix_Window>(NavigateBackToMain);
                return _backCommand;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                // The parameter is the list of selected items. SaveSettings casts each item to
                // AdvancedChargeSettingViewModel, so any other item type throws an
                // InvalidCastException.
                if (_saveCommand == null)
                    _saveCommand = new DelegateCommand<System.Collections.IList>(SaveSettings);
                return _saveCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new DelegateCommand<Torritix_Window>(NavigateBackToMain);
                return _cancelCommand;
            }
        }

        #endregion


        // Private Methods
        // Navigate to the Time Settings view
        private void NavigateToTimeSettings(Torritix_Window owner)
        {
            // A new modal window is built on each call, and ShowDialog blocks until it closes. The
            // reference is kept so that a successful save can close it.
            _timeSettingsWindow = new AdvancedChargeTimeSettingsView();
            _timeSettingsWindow.ShowDialog();
        }

        private bool CanNavigateToTimeSettings(Torritix_Window owner)
        {
            // Executes only when at least one day is switched on.
            return DayOptions.Count > 0;
        }

        // Navigate back to the Thermal Management view
        private void NavigateBackToMain(Torritix_Window owner)
        {
            // With a null owner nothing happens, so there is neither a reload nor a close.
            if (owner != null)
            {
                LoadAdvancedChargeInformation();
                owner.Close();
            }
        }

        private void SaveSettings(System.Collections.IList selectionList)
        {
            // Set the settings (multiselect save applies these settings starting after the first item in the Collection)
            List<AdvancedChargeSetting> settingsList = new List<AdvancedChargeSetting>();

            // With two or more selected days, every selected day gets the first day's start and
            // end, and the first day is rewritten with its own values. Example: if the selection
            // is Tue 07:00–09:00, Thu and Fri, then all three are sent as 07:00–09:00. The times
            // are written to the data objects directly, so the setters' equal-time adjustment and
            // notifications do not run.
            if (selectionList.Count > 1)
            {
                AdvancedChargeSettingViewModel firstDay = (AdvancedChargeSettingViewModel)selectionList[0];
                foreach (AdvancedChargeSettingViewModel day in selectionList)
                {
                    day.SettingDataObject.StartOfDayTime = firstDay.StartOfDayTime;
                    day.SettingDataObject.EndOfDayTime = firstDay.EndOfDayTime;
                    settingsList.Add(day.SettingDataObject);
                }
            }
            else
            {
                // With zero or one selected item, every enabled day is sent, not just the
                // selection. Days that are switched off are not included.
                foreach (AdvancedChargeSettingViewModel day in DayOptions)
                {
                    settingsList.Add(day.SettingDataObject);
                }
            }

            // Send the settings to PMBase for update
            if (_provider != null)
            {
                try
                {
                    // Only after the provider accepts the list is the page reloaded and the dialog
                    // closed. If it throws, the dialog stays open and the edits are left unsaved.
                    _provider.ChangeSettings(settingsList);
                    LoadAdvancedChargeInformation();

                    if (_timeSettingsWindow != null)
                    {
                        _timeSettingsWindow.Close();
                        _timeSettingsWindow = null;
                    }
                }
                catch (Exception e)
                {
                    App.ProcessError(AppErrorType.Error, e, "GUI-ACVM4", true);
                }
            }
        }

        private void LoadAdvancedChargeInformation()
        {
            // While this is true, ViewModel_PropertyChanged ignores the IsActive assignment below,
            // so loaded values are not sent back to the provider.
            _loading = true;

            if (_provider != null)
            {
                try
                {
                    // Each load builds fresh wrappers around the provider's day objects. The
                    // handler is attached only after a wrapper exists, so the assignment
                    // notifications here reach Setting_PropertyChanged for none of them.
                    Monday = new AdvancedChargeSettingViewModel(_provider.Monday);
                    Monday.PropertyChanged += Setting_PropertyChanged;
                    Tuesday = new AdvancedChargeSettingViewModel(_provider.Tuesday);
                    Tuesday.PropertyChanged += Setting_PropertyChanged;
                    Wednesday = new AdvancedChargeSettingViewModel(_provider.Wednesday);
                    Wednesday.PropertyChanged += Setting_PropertyChanged;
                    Thursday = new AdvancedChargeSettingViewModel(_provider.Thursday);
                    Thursday.PropertyChanged += Setting_PropertyChanged;
                    Friday = new AdvancedChargeSettingViewModel(_provider.Friday);
                    Friday.PropertyChanged += Setting_PropertyChanged;
                    Saturday = new AdvancedChargeSettingViewModel(_provider.Saturday);
                    Saturday.PropertyChanged += Setting_PropertyChanged;
                    Sunday = new AdvancedChargeSettingViewModel(_provider.Sunday);
                    Sunday.PropertyChanged += Setting_PropertyChanged;
                    IsActive = _provider.IsActive;
                    IsEnabled = !_provider.IsReadOnly;

                    // The freshly loaded values match the provider, so there is nothing left to
                    // save and no error to show.
                    IsMultiSaveSelected = false;
                    IsSaveRequired = false;
                    ErrorMessage = string.Empty;
                }
                catch (Exception e)
                {
                    App.ProcessError(AppErrorType.Error, e, "GUI-ACVM5", false);
                }
            }

            // This is cleared before RefreshDayOptions so the SelectedDay and IsMultiSaveEnabled
            // changes it raises are treated as normal changes. Of those, ViewModel_PropertyChanged
            // acts only on IsActive.
            _loading = false;

            // Without a first successful load there are no day settings to offer.
            if (Sunday != null)
                RefreshDayOptions();
        }

        private void RefreshDayOptions()
        {
            // The collection is cleared and refilled in Monday-to-Sunday order, so the same bound
            // instance stays in place. Example: if Monday and Wednesday are on, the list is Mon,
            // Wed, SelectedDay is Mon and multi-save is enabled. If no day is on, SelectedDay
            // keeps its previous value.
            DayOptions.Clear();
            if (Monday.IsEnabled)
                DayOptions.Add(Monday);
            if (Tuesday.IsEnabled)
                DayOptions.Add(Tuesday);
            if (Wednesday.IsEnabled)
                DayOptions.Add(Wednesday);
            if (Thursday.IsEnabled)
                DayOptions.Add(Thursday);
            if (Friday.IsEnabled)
                DayOptions.Add(Friday);
            if(Saturday.IsEnabled)
                DayOptions.Add(Saturday);
            if (Sunday.IsEnabled)
                DayOptions.Add(Sunday);
            if (DayOptions.Count > 0)
                SelectedDay = DayOptions[0];
            IsMultiSaveEnabled = (DayOptions.Count > 1);
        }


        // Event Handlers
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes raised during a load came from the provider, so they are not written back.
            if (!_loading)
            {
                // If the view model changed was in response to a provider event, do not send the event to the provider
                if (_provider != null)
                {
                    switch (e.PropertyName)
                    {
                        // Only IsActive is forwarded. The reload afterwards shows whatever state
                        // the provider ends up in. If the write throws, the property keeps the
                        // user's value and no reload happens.
                        case ("IsActive"):
                            try
                            {
                                _provider.IsActive = IsActive;
                                LoadAdvancedChargeInformation();
                            }
                            catch (Exception ex)
                            {
                                App.ProcessError(AppErrorType.Error, ex, "GUI-ACVM6", true);
                            }
                            break;
                    }
                }
            }
        }

        private void Setting_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Determine which setting has changed and call the provider to update its settings
            AdvancedChargeSettingViewModel setting = sender as AdvancedChargeSettingViewModel;
            // Events from wrappers are acted on only when a provider exists.
            if (setting != null && _provider != null)
            {
                switch (e.PropertyName)
                {
                    // Toggling a day raises IsEnabled, then StartOfDayTime and EndOfDayTime. So
                    // after this immediate send and rebuild, the two time notifications also fall
                    // to the default case and set IsSaveRequired.
                    case "IsEnabled":
                        try
                        {
                            _provider.ChangeSettings(new List<AdvancedChargeSetting>() { setting.SettingDataObject });
                            RefreshDayOptions();
                        }
                        catch (Exception ex)
                        {
                            App.ProcessError(AppErrorType.Error, ex, "GUI-ACVM7", true);
                        }
                        break;
                    // Forwards a day's error text to the page-level ErrorMessage.
                    case "ErrorMessage":
                        ErrorMessage = setting.ErrorMessage;
                        break;
                    // Any other change, in practice a start or end time, waits for SaveCommand.
                    default:
                        IsSaveRequired = true;
                        break;
                }
            }
        }

        private void OnApplicationPageChange(Object sender, Torritix.CommandPowerManager.GUI.Utility.EventArgs<NavigationItemType> ea)
        {
            // Navigation to any other page is ignored.
            if (ea.Data == NavigationItemType.AdvancedCharge)
            {
                LoadAdvancedChargeInformation();
            }
        }

        #region Fields

        // Core data objects
        private Torritix.CommandPowerManager.Objects.AdvancedChargeProvider _provider;

        // Commands
        private DelegateCommand<Torritix_Window> _timeSettingsCommand;
        private DelegateCommand<Torritix_Window> _backCommand;
        private DelegateCommand<System.Collections.IList> _saveCommand;
        private DelegateCommand<Torritix_Window> _cancelCommand;


        // State flags and status variables
        private bool _loading;
        /// <summary>
        /// Holds the open time settings dialog, and is null when none is open or after a successful
        /// save has closed it.
        /// </summary>
        private Torritix_Window _timeSettingsWindow;
        private bool _isActive;
        private bool _isSaveRequired;
        private bool _isMultiSaveSelected;
        private bool _isMultiSaveEnabled;
        private bool _isSimulationMode;
        private AdvancedChargeSettingViewModel _selectedDay;
        private AdvancedChargeSettingViewModel _monday;
        private AdvancedChargeSettingViewModel _tuesday;
        private AdvancedChargeSettingViewModel _wednesday;
        private AdvancedChargeSettingViewModel _thursday;
        private AdvancedChargeSettingViewModel _friday;
        private AdvancedChargeSettingViewModel _saturday;
        private AdvancedChargeSettingViewModel _sunday;

        private string _errorMessage = string.Empty;
        private bool _isEnabled = true;
        /// <summary>
        /// Created once and only ever cleared and refilled by RefreshDayOptions, never replaced.
        /// </summary>
        private ObservableCollection<AdvancedChargeSettingViewModel> _dayOptions = new ObservableCollection<AdvancedChargeSettingViewModel>();

        #endregion
    }
}
