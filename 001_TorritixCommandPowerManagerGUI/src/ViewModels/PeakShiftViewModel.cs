using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Torritix.Clarity.Controls;
using Torritix.Clarity.MVVM;
using Torritix.CommandPowerManager.Objects;
using Torritix.CommandPowerManager.GUI.Utility;
using Torritix.CommandPowerManager.GUI.Views;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// The MVVM significant ViewModel for the peak shift module in the GUI
    /// </summary>
    public class PeakShiftViewModel : ViewModel
    {
        private PeakShiftProvider _provider;

        private DelegateCommand<Torritix_Window> _timeSettingsCommand;
        private DelegateCommand<Torritix_Window> _backCommand;
        private DelegateCommand<IList> _saveCommand;
        private DelegateCommand<Torritix_Window> _cancelCommand;
        private bool _loading = false;

        private Torritix_Window _timeSettingsWindow = null;

        public PeakShiftViewModel()
        {
            try
            {
                _provider = MainProvider.GetPeakShiftProvider(true);
                this.IsSimulationMode = MainProvider.IsSimulationMode(true);
            }
            catch (Exception e)
            {
                App.ProcessError(AppErrorType.Error, e, "GUI-PSVM1", false);
            }

            this.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
            App.OnPageNavigation += new EventHandler<Utility.EventArgs<NavigationItemType>>(OnApplicationPageChange);
        }

        public void Initialize()
        {
            this.LoadPeakShiftInformation();
        }

        private string _errorMessage = string.Empty;
        /// <summary>
        /// Error message property that could be used to display error or warning.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }
        
        private bool _isActive = false;
        /// <summary>
        /// Status of the PeakShift module. If true, then the peak power shifting is active.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                RaisePropertyChanged(() => IsActive);
            }
        }

        private bool _isEnabled = true;
        /// <summary>
        /// IsEnable property for the PeakShift module.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            private set
            {
                _isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        private bool _isSimulationMode = false;
        /// <summary>
        /// Gets the value indicating whether the peak power shifting service 
        /// is in simulation mode if "true", or not if "false".
        /// </summary>
        public bool IsSimulationMode
        {
            get { return _isSimulationMode; }
            set
            {
                _isSimulationMode = value;
                RaisePropertyChanged(() => IsSimulationMode);
            }
        }

        private bool _isSaveRequired = false;
        /// <summary>
        /// Returns if there is any pending settings that need to be saved.
        /// </summary>
        public bool IsSaveRequired
        {
            get { return _isSaveRequired; }
            set
            {
                _isSaveRequired = value;
                RaisePropertyChanged(() => IsSaveRequired);
            }
        }

        private bool _isMultiSaveSelected = false;
        /// <summary>
        /// Gets or sets the bool that indicates if the multi-save feature was selected.
        /// This feature will only be enabled if the Monday-Sunday options are all enabled.
        /// </summary>
        public bool IsMultiSaveSelected
        {
            get { return _isMultiSaveSelected; }
            set
            {
                _isMultiSaveSelected = value;
                RaisePropertyChanged(() => IsMultiSaveSelected);
            }
        }

        private bool _isMultiSaveEnabled = false;
        /// <summary>
        /// Gets or sets a value indicating whether the multi-save feature is enabled or not.
        /// If this value evaluates to true, the user is presented with the opportunity to select
        /// multiple days at a time to have the same settings applied to all.
        /// </summary>
        public bool IsMultiSaveEnabled
        {
            get { return _isMultiSaveEnabled; }
            set
            {
                _isMultiSaveEnabled = value;
                RaisePropertyChanged(() => IsMultiSaveEnabled);
            }
        }

        private bool _isLevelToRestorePowerEnabled = true;
        /// <summary>
        /// Gets a value indicating whether this UI element is enabled or not.
        /// </summary>
        public bool IsLevelToRestorePowerEnabled
        {
            get { return _isLevelToRestorePowerEnabled; }
            private set
            {
                _isLevelToRestorePowerEnabled = value;
                RaisePropertyChanged(() => IsLevelToRestorePowerEnabled);
            }
        }

        private double _levelToRestorePower = 50;
        /// <summary>
        /// Gets or sets the value of the level to restore power value.
        /// </summary>
        public double LevelToRestorePowerValue
        {
            get { return _levelToRestorePower; }
            set
            {
                if (value > this.LevelToRestorePowerMax)
                {
                    _levelToRestorePower = this.LevelToRestorePowerMax;
                    this.LevelToRestorePowerErrorMessage = String.Format((string)App.Current.FindResource("localValueTooHighFormat"), this.LevelToRestorePowerMax);
                }
                else if (value < _levelToRestorePowerMin)
                {
                    _levelToRestorePower = _levelToRestorePowerMin;
                    this.LevelToRestorePowerErrorMessage = String.Format((string)App.Current.FindResource("localValueTooLowFormat"), _levelToRestorePowerMin);
                }
                else
                {
                    _levelToRestorePower = value;
                    this.LevelToRestorePowerErrorMessage = string.Empty;
                }
                RaisePropertyChanged(() => LevelToRestorePowerValue);
            }
        }

        private double _levelToRestorePowerMax = 100;
        /// <summary>
        /// Gets the maximum value for the slider control for level to restore power.
        /// </summary>
        public double LevelToRestorePowerMax
        {
            get { return _levelToRestorePowerMax; }
            private set
            {
                _levelToRestorePowerMax = value;
                RaisePropertyChanged(() => LevelToRestorePowerMax);
            }
        }

        private double _levelToRestorePowerMin = 1;
        /// <summary>
        /// Gets the minimum value for the slider control for level to restore power.
        /// </summary>
        public double LevelToRestorePowerMin
        {
            get { return _levelToRestorePowerMin; }
            private set
            {
                _levelToRestorePowerMin = value;
                RaisePropertyChanged(() => LevelToRestorePowerMin);
            }
        }

        private string _levelToRestorePowerErrMsg = string.Empty;
        /// <summary>
        /// Gets or sets the error message tied to the level to restore power.
        /// </summary>
        public string LevelToRestorePowerErrorMessage
        {
            get { return _levelToRestorePowerErrMsg; }
            private set
            {
                _levelToRestorePowerErrMsg = value;
                this.RaisePropertyChanged(() => LevelToRestorePowerErrorMessage);
            }
        }

        private PeakShiftSettingViewModel _selectedDay;
        /// <summary>
        /// Gets or sets the currently selected day from the list.
        /// </summary>
        public PeakShiftSettingViewModel SelectedDay
        {
            get { return _selectedDay; }
            set
            {
                _selectedDay = value;
                RaisePropertyChanged(() => SelectedDay);
            }
        }

        /// <summary>
        /// Gets a list of valid time values from midnight until 11:45PM
        /// </summary>
        public ObservableCollection<string> TimeOptions
        {
            get
            {
                ObservableCollection<string> retList = new ObservableCollection<string>();

                // hour list
                for (int h = 0; h < 24; h++)
                {
                    retList.Add(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, h, 0, 0).ToShortTimeString());
                    retList.Add(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, h, 15, 0).ToShortTimeString());
                    retList.Add(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, h, 30, 0).ToShortTimeString());
                    retList.Add(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, h, 45, 0).ToShortTimeString());
                }

                return retList;
            }
        }

        /// <summary>
        /// Returns a list of days that can be iterated over for binding purposes.
        /// </summary>
        private ObservableCollection<PeakShiftSettingViewModel> _dayOptions = new ObservableCollection<PeakShiftSettingViewModel>();
        public ObservableCollection<PeakShiftSettingViewModel> DayOptions
        {
            get { return _dayOptions; }
            private set
            {
                _dayOptions = value;
                RaisePropertyChanged(() => DayOptions);
            }
        }

        private PeakShiftSettingViewModel _monday;
        /// <summary>
        /// Gets or sets the PeakShiftSettingsViewModel for Monday
        /// </summary>
        public PeakShiftSettingViewModel Monday
        {
            get { return _monday; }
            set
            {
                _monday = value;
                RaisePropertyChanged(() => Monday);
            }
        }

        private PeakShiftSettingViewModel _tuesday;
        /// <summary>
        /// Gets or sets the PeakShiftSettingsViewModel for Tuesday
        /// </summary>
        public PeakShiftSettingViewModel Tuesday
        {
            get { return _tuesday; }
            set
            {
                _tuesday = value;
                RaisePropertyChanged(() => Tuesday);
            }
        }

        private PeakShiftSettingViewModel _wednesday;
        /// <summary>
        /// Gets or sets the PeakShiftSettingsViewModel for Wednesday
        /// </summary>
        public PeakShiftSettingViewModel Wednesday
        {
            get { return _wednesday; }
            set
            {
                _wednesday = value;
                RaisePropertyChanged(() => Wednesday);
            }
        }

        private PeakShiftSettingViewModel _thursday;
        /// <summary>
        /// Gets or sets the PeakShiftSettingsViewModel for Thursday
        /// </summary>
        public PeakShiftSettingViewModel Thursday
        {
            get { return _thursday; }
            set
            {
                _thursday = value;
                RaisePropertyChanged(() => Thursday);
            }
        }

        private PeakShiftSettingViewModel _friday;
        /// <summary>
        /// Gets or sets the PeakShiftSettingsViewModel for Friday
        /// </summary>
        public PeakShiftSettingViewModel Friday
        {
            get { return _friday; }
            set
            {
                _friday = value;
                RaisePropertyChanged(() => Friday);
            }
        }

        private PeakShiftSettingViewModel _saturday;
        /// <summary>
        /// Gets or sets the PeakShiftSettingsViewModel for Saturday
        /// </summary>
        public PeakShiftSettingViewModel Saturday
        {
            get { return _saturday; }
            set
            {
                _saturday = value;
                RaisePropertyChanged(() => Saturday);
            }
        }

        private PeakShiftSettingViewModel _sunday;
        /// <summary>
        /// Gets or sets the PeakShiftSettingsViewModel for Sunday
        /// </summary>
        public PeakShiftSettingViewModel Sunday
        {
            get { return _sunday; }
            set
            {
                _sunday = value;
                RaisePropertyChanged(() => Sunday);
            }
        }

        /// <summary>
        /// Gets the Time Settings Command which toggles the peak power shifting service daily setting screen
        /// </summary>
        public ICommand TimeSettingsCommand
        {
            get
            {
                if (_timeSettingsCommand == null)
                {
                    _timeSettingsCommand = new DelegateCommand<Torritix_Window>(NavigateToTimeSettings, CanNavigateToTimeSettings);
                }

                return _timeSettingsCommand;
            }
        }

        /// <summary>
        /// Gets the Back command which reloads the peak power shifting settings and closes the given window.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                if (_backCommand == null)
                {
                    _backCommand = new DelegateCommand<Torritix_Window>(NavigateBackToMain);
                }

                return _backCommand;
            }
        }

        /// <summary>
        /// Gets the Save command which saves the current settings and navigates back to the main peak power shifting page.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand<IList>(SaveSettings, CanSaveSettings);
                }

                return _saveCommand;
            }
        }

        /// <summary>
        /// Gets the Cancel command which resets the current settings and navigates back to the main peak power shifting page.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new DelegateCommand<Torritix_Window>(NavigateBackToMain, CanCancelSettings);
                }

                return _cancelCommand;
            }
        }

        /// <summary>
        /// Method to allow the user to navigate to the daily settings screen to manipulate
        /// the On Battery, OnAC with Charge and OnAC without Charge values.
        /// </summary>
        private void NavigateToTimeSettings(Torritix_Window owner)
        {
            _timeSettingsWindow = new PeakShiftTimeSettingsView();
            _timeSettingsWindow.ShowDialog();
        }

        /// <summary>
        /// Method used to verify if the peak power shifting view settings window can navigate to the daily
        /// settings window.
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        private bool CanNavigateToTimeSettings(Torritix_Window owner)
        {
            return (DayOptions.Count > 0);
        }

        /// <summary>
        /// Method to close out the current peak power shifting settings window and bring up the
        /// power manager main window (this occurs on the calling side of the method).
        /// </summary>
        private void NavigateBackToMain(Torritix_Window owner)
        {
            if (owner == null)
            {
                return;
            }

            this.LoadPeakShiftInformation();
            owner.Close();
        }

        /// <summary>
        /// Method to save the user changed configuration settings to the service. In addition, since this method
        /// points to back, we eventually close out the current window and bring focus back to the main window.
        /// </summary>
        private void SaveSettings(IList selectionList)
        {
            List<PeakShiftSetting> updatedSettingList = new List<PeakShiftSetting>();

            // If more than one object is contained within the list, then we know multi-select occurred.
            if (selectionList.Count > 1)
            {
                PeakShiftSettingViewModel master = (PeakShiftSettingViewModel)selectionList[0];

                foreach (PeakShiftSettingViewModel vm in selectionList)
                {
                    vm.SettingDataObject.IsPowerNoChargeEnabled = master.IsPowerNoChargeEnabled;
                    vm.SettingDataObject.OnBatteryTime = master.OnBatteryTime;
                    vm.SettingDataObject.OnPowerWithChargeTime = master.OnPowerChargeTime;
                    vm.SettingDataObject.OnPowerNoChargeTime = master.OnPowerNoChargeTime;

                    updatedSettingList.Add(vm.SettingDataObject);
                }
            }
            else
            {
                foreach (PeakShiftSettingViewModel vm in this.DayOptions)
                {
                    updatedSettingList.Add(vm.SettingDataObject);
                }
            }

            // Apply the changed settings and then reload everything so what's in the GUI
            // is what's in the service.
            if (_provider != null)
            {
                try
                {
                    _provider.ChangeSettings(updatedSettingList);
                    this.LoadPeakShiftInformation();

                    if (_timeSettingsWindow != null)
                    {
                        _timeSettingsWindow.Close();
                        _timeSettingsWindow = null;
                    }
                }
                catch (Exception e)
                {
                    App.ProcessError(AppErrorType.Error, e, "GUI-PSVM4", true);
                }
            }
        }

        /// <summary>
        /// Method used to check if the ModeChanges can be saved.
        /// </summary>
        /// <returns>Returns true if modifications can be saved.</returns>
        private bool CanSaveSettings(IList selection)
        {
            return true;
        }

        /// <summary>
        /// Method used to check if the ModeChanges can be canceled.
        /// </summary>
        /// <returns>Returns true if modifications can be canceled.</returns>
        private bool CanCancelSettings(Torritix_Window parent)
        {
            return true;
        }

        /// <summary>
        /// Helper method to load up the peak power shifting information.
        /// </summary>
        private void LoadPeakShiftInformation()
        {
            _loading = true;
            if (_provider != null)
            {
                try
                {
                    DayOptions.Clear();

                    this.Monday = new PeakShiftSettingViewModel(_provider.Monday);
                    this.Monday.PropertyChanged += new PropertyChangedEventHandler(this.Setting_PropertyChanged);

                    this.Tuesday = new PeakShiftSettingViewModel(_provider.Tuesday);
                    this.Tuesday.PropertyChanged += new PropertyChangedEventHandler(this.Setting_PropertyChanged);

                    this.Wednesday = new PeakShiftSettingViewModel(_provider.Wednesday);
                    this.Wednesday.PropertyChanged += new PropertyChangedEventHandler(this.Setting_PropertyChanged);

                    this.Thursday = new PeakShiftSettingViewModel(_provider.Thursday);
                    this.Thursday.PropertyChanged += new PropertyChangedEventHandler(this.Setting_PropertyChanged);

                    this.Friday = new PeakShiftSettingViewModel(_provider.Friday);
                    this.Friday.PropertyChanged += new PropertyChangedEventHandler(this.Setting_PropertyChanged);

                    this.Saturday = new PeakShiftSettingViewModel(_provider.Saturday);
                    this.Saturday.PropertyChanged += new PropertyChangedEventHandler(this.Setting_PropertyChanged);

                    this.Sunday = new PeakShiftSettingViewModel(_provider.Sunday);
                    this.Sunday.PropertyChanged += new PropertyChangedEventHandler(this.Setting_PropertyChanged);

                    this.IsActive = _provider.IsActive;
                    this.IsEnabled = !_provider.IsReadOnly;
                    this.LevelToRestorePowerMax = _provider.RestorePowerThresholdLimitMax;
                    this.LevelToRestorePowerMin = _provider.RestorePowerThresholdLimitMin;
                    this.LevelToRestorePowerValue = _provider.RestorePowerThreshold;
                    this.IsLevelToRestorePowerEnabled = !_provider.IsRestorePowerThresholdReadOnly;
                    this.IsMultiSaveSelected = false;
                    this.IsSaveRequired = false;
                    this.ErrorMessage = string.Empty;
                    this.LevelToRestorePowerErrorMessage = string.Empty;
                }
                catch (Exception e)
                {
                    App.ProcessError(AppErrorType.Error, e, "GUI-PSVM5", false);
                }
            }

            _loading = false;
            // Without a first successful load there are no day settings to offer.
            if (this.Sunday != null)
                this.RefreshDayOptions();
        }

        private void RefreshDayOptions()
        {
            DayOptions.Clear();
            if (this.Monday.IsEnabled)
            {
                DayOptions.Add(this.Monday);
            }

            if (this.Tuesday.IsEnabled)
            {
                DayOptions.Add(this.Tuesday);
            }

            if (this.Wednesday.IsEnabled)
            {
                DayOptions.Add(this.Wednesday);
            }

            if (this.Thursday.IsEnabled)
            {
                DayOptions.Add(this.Thursday);
            }

            if (this.Friday.IsEnabled)
            {
                DayOptions.Add(this.Friday);
            }

            if (this.Saturday.IsEnabled)
            {
                DayOptions.Add(this.Saturday);
            }

            if (this.Sunday.IsEnabled)
            {
                DayOptions.Add(this.Sunday);
            }

            if (DayOptions.Count > 0)
            {
                this.SelectedDay = DayOptions[0];
            }

            this.IsMultiSaveEnabled = (DayOptions.Count > 1);
        }

        /// <summary>
        /// Receives change requests from the view for this view model.
        /// </summary>
        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_loading && _provider != null)
            {
                switch (e.PropertyName)
                {
                    case "IsActive":
                        try
                        {
                            _provider.IsActive = this.IsActive;
                        }
                        catch (Exception ex)
                        {
                            App.ProcessError(AppErrorType.Error, ex, "GUI-PSVM6", true);
                        }
                        break;
                    case "LevelToRestorePowerValue":
                        try
                        {
                            _provider.RestorePowerThreshold = (int)this.LevelToRestorePowerValue;
                        }

                        catch (Exception ex)
                        {
                            App.ProcessError(AppErrorType.Error, ex, "GUI-PSVM7", true);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Detects change inside the object.
        /// </summary>
        void Setting_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PeakShiftSettingViewModel setting = sender as PeakShiftSettingViewModel;

            if (setting != null && _provider != null)
            {
                switch (e.PropertyName)
                {
                    case "IsEnabled":
                        try
                        {
                            _provider.ChangeSettings(new List<PeakShiftSetting>() { setting.SettingDataObject });
                            this.LoadPeakShiftInformation();
                            this.RefreshDayOptions();
                        }
                        catch (Exception ex)
                        {
                            App.ProcessError(AppErrorType.Error, ex, "GUI-PSVM8", true);
                        }
                        break;
                    case "ErrorMessage":
                        this.ErrorMessage = setting.ErrorMessage;
                        break;
                    default:
                        this.IsSaveRequired = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Event handler for when the app navigates to a new page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        private void OnApplicationPageChange(object sender, Utility.EventArgs<NavigationItemType> ea)
        {
            if (ea.Data == NavigationItemType.PeakShift)
            {
                this.LoadPeakShiftInformation();
            }
        }
    }
}
