using System;
using System.Windows;
using System.Windows.Input;
using Torritix.Clarity.MVVM;
using Torritix.CommandPowerManager.GUI.Utility;
using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// View model for the thermal management part of the program
    /// </summary>
    public class ThermalManagementViewModel : ViewModel
    {
        private ThermalManagementProvider _provider;
        private bool _isSyncing = false;
        private bool _watchingPowerSettingChange = false;

        public ThermalManagementViewModel()
        {
            try
            {
                _provider = MainProvider.GetThermalManagementProvider(true);
                this.IsSimulationMode = MainProvider.IsSimulationMode(true);
            }
            catch (Exception e)
            {
                App.ProcessError(AppErrorType.Error, e, "GUI-TMVM1", false);
            }

            App.OnShutdown += new EventHandler<EventArgs>(OnApplicationShutdown);
            App.OnPageNavigation += new EventHandler<Utility.EventArgs<NavigationItemType>>(OnApplicationPageChange);
        }

        public void Initialize()
        {
            this.LoadThermalManagementInformation();
        }

        private string _systemPowerPlan = string.Empty;
        public string SystemPowerPlan
        {
            get { return _systemPowerPlan; }
            set
            {
                _systemPowerPlan = value;
                RaisePropertyChanged(() => SystemPowerPlan);
            }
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

        private bool _isEnabled = true;
        /// <summary>
        /// Is thermal management module enabled/disabled.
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
        /// Gets the value indicating whether the thermal management service 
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

        private ThermalModes _thermalMode;
        /// <summary>
        /// Gets or sets the current thermal mode (TM) value.
        /// 
        /// If the flags are overlapping, then the selected button might not make sense. In 
        /// this case, we could write the dal to set the value so this mode becomes the value of the
        /// TM but we could also try syncing the value back to the GUI. For now, it's just the latter.
        /// </summary>
        public ThermalModes ThermalMode
        {
            get { return _thermalMode; }
            set
            {
                _thermalMode = value;
                RaisePropertyChanged(() => ThermalMode);
                if (!_isSyncing)
                {
                    this.UpdateMode();
                }
            }
        }

        private ThermalModes _supportedThermalModes;
        /// <summary>
        /// Gets or sets the supported thermal modes.
        /// </summary>
        public ThermalModes SupportedThermalModes
        {
            get { return _supportedThermalModes; }
            set
            {
                _supportedThermalModes = value;
                RaisePropertyChanged(() => SupportedThermalModes);
            }
        }

        private bool _isThermalModePolicyEnforced = false;
        /// <summary>
        /// Is thermal mode mode being forced by policy.
        /// TRUE means policy is overwriting the reigstry value and not allowing user changes.
        /// FALSE means thermal management mode either not forced or not supported.
        /// </summary>
        public bool IsThermalModePolicyEnforced
        {
            get { return _isThermalModePolicyEnforced; }
            private set
            {
                _isThermalModePolicyEnforced = value;
                RaisePropertyChanged(() => IsThermalModePolicyEnforced);
            }
        }

        private bool _isActiveAcousticsControlOn = false;
        /// <summary>
        /// Property for the Active Acoustic Control's Enabled/Disabled toggle switch.
        /// </summary>
        public bool IsActiveAcousticsControlOn
        {
            get
            {
                return _isActiveAcousticsControlOn;
            }
            set
            {
                _isActiveAcousticsControlOn = value;
                RaisePropertyChanged(() => IsActiveAcousticsControlOn);
                if (!_isSyncing)
                {
                    this.UpdateActiveAcousticsControl();
                }
            }
        }

        private bool _isActiveAcousticsControlSupported = false;
        /// <summary>
        /// Gets a value indicating whether active acoustics control is supported or not.
        /// </summary>
        public bool IsActiveAcousticsControlSupported
        {
            get
            {
                return _isActiveAcousticsControlSupported;
            }
            private set
            {
                _isActiveAcousticsControlSupported = value;
                RaisePropertyChanged(() => IsActiveAcousticsControlSupported);
            }
        }

        private bool _isActiveAcousticControlPolicyEnforced = false;
        /// <summary>
        /// Gets a value indicating whether AAC mode is being forced by policy.
        /// True - policy is overwriting the registry value and not allowing user to make changes.
        /// </summary>
        public bool IsActiveAcousticControlPolicyEnforced
        {
            get { return _isActiveAcousticControlPolicyEnforced; }
            private set
            {
                _isActiveAcousticControlPolicyEnforced = value;
                RaisePropertyChanged(() => IsActiveAcousticControlPolicyEnforced);
            }
        }

        /// <summary>
        /// The command used to update the TM soon once it's been set in the TM combo-box. Applies
        /// the change and re-syncs what the GUI holds.
        /// </summary>
        private void UpdateMode()
        {
            if (_provider != null)
            {
                try
                {
                    ThermalModes oldMode = this.ThermalMode;

                    _provider.SetThermalMode(this.ThermalMode);

                    ThermalModes returnedTM = _provider.CurrentThermalMode;
                    if (returnedTM != oldMode)
                    {
                        ErrorMessage = (string)App.Current.FindResource("localUnableApplyTMSettingWarning");
                        _isSyncing = true;
                        this.ThermalMode = returnedTM;
                        _isSyncing = false;
                    }
                    else
                    {
                        ErrorMessage = string.Empty;
                    }
                }
                catch (Exception e)
                {
                    App.ProcessError(AppErrorType.Error, e, "GUI-TMVM4", true);
                }
            }
        }

        /// <summary>
        /// Method to update the Active Acoustic Control toggle switch.
        /// </summary>
        private void UpdateActiveAcousticsControl()
        {
            if (_provider != null)
            {
                try
                {
                    _provider.AACMode = (IsActiveAcousticsControlOn ? AACModeOptions.On : AACModeOptions.Off);
                }
                catch (Exception e)
                {
                    App.ProcessError(AppErrorType.Error, e, "GUI-TMVM7", true);
                }
            }
        }

        private DelegateCommand _launchControlPanelCmd;
        /// <summary>
        /// Gets the launch control panel command. This command will allow elevated control panel launch.
        /// </summary>
        public ICommand LaunchControlPanelCommand
        {
            get
            {
                if (_launchControlPanelCmd == null)
                {
                    _launchControlPanelCmd = new DelegateCommand(DoLaunchControlPanel);
                }

                return _launchControlPanelCmd;
            }
        }

        /// <summary>
        /// Implementation of the DoLaunchControlPanel command.
        /// </summary>
        private void DoLaunchControlPanel()
        {
            if(_provider != null)
            {
                try
                {
                    _provider.LaunchControlPanelPowerOptions();
                }
                catch(Exception e)
                {
                    App.ProcessError(AppErrorType.Error, e, "GUI-TMVM6", true);
                }
            }
        }

        /// <summary>
        /// Helper method to load up the thermal management information.
        /// </summary>
        private void LoadThermalManagementInformation()
        {
            if (_provider != null)
            {
                _isSyncing = true;

                try
                {
                    AACModeOptions aac = _provider.AACMode;
                    this.IsActiveAcousticsControlSupported = (aac != AACModeOptions.NA);
                    if (this.IsActiveAcousticsControlSupported)
                    {
                        this.IsActiveAcousticsControlOn = (aac == AACModeOptions.On);
                        this.IsActiveAcousticControlPolicyEnforced = _provider.IsAACReadOnly;
                    }

                    ThermalModes thermals = (ThermalModes)0x0;
                    foreach (ThermalModes tm in _provider.AvailableThermalModes())
                    {
                        thermals |= tm;
                    }

                    this.SupportedThermalModes = thermals;

                    this.ThermalMode = _provider.CurrentThermalMode;
                    if (this.ThermalMode == ThermalModes.NA)
                    {
                        ErrorMessage = App.LoadResource<string>("localUnableLoadTMInfoWarning");
                    }
                    else
                    {
                        ErrorMessage = string.Empty;
                    }

                    this.IsThermalModePolicyEnforced = _provider.IsThermalModeReadOnly;

                    bool failure = _provider.FailureMode;
                    IsEnabled = !failure;

                    if (failure == true)
                    {
                        this.ThermalMode = ThermalModes.NA;
                        ErrorMessage = App.LoadResource<string>("localFanFailureError");
                    }
                    
                    this.SystemPowerPlan = _provider.GetSystemPowerPlan();
                }
                catch (Exception e)
                {
                    App.ProcessError(AppErrorType.Error, e, "GUI-TMVM5", false);
                }
                finally
                {
                    _isSyncing = false;
                }
            }
        }

        private void _provider_PowerSettingChanged(string name)
        {
            if (!String.IsNullOrEmpty(name))
            {
                this.SystemPowerPlan = name;
            }
        }

        /// <summary>
        /// Event handler for when the application shuts down.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        private void OnApplicationShutdown(object sender, EventArgs ea)
        {
            this.StopPowerSettingChangeWatch();
        }

        /// <summary>
        /// Event handler for whenever the application navigation occurs.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        private void OnApplicationPageChange(object sender, Utility.EventArgs<NavigationItemType> ea)
        {
            if(ea.Data == NavigationItemType.ThermalManagement)
            {
                this.LoadThermalManagementInformation();
                this.StartPowerSettingChangeWatch();
            }
            else
            {
                this.StopPowerSettingChangeWatch();
            }
        }

        /// <summary>
        /// Helper method to unwatch any power setting change events. Useful when the parent window
        /// (thermal management) gets deactivated.
        /// </summary>
        private void StopPowerSettingChangeWatch()
        {
            if (_watchingPowerSettingChange)
            {
                if (_provider != null)
                {
                    _provider.PowerSettingChanged -= new ThermalManagementProvider.PowerSettingChangedEventHandler(_provider_PowerSettingChanged);
                    _provider.StopPowerSettingChangeEvents();
                }
                _watchingPowerSettingChange = false;
            }
        }

        /// <summary>
        /// Helper method to start watching power setting change events.
        /// </summary>
        private void StartPowerSettingChangeWatch()
        {
            if (!_watchingPowerSettingChange)
            {
                if (_provider != null)
                {
                    _provider.PowerSettingChanged += new ThermalManagementProvider.PowerSettingChangedEventHandler(_provider_PowerSettingChanged);
                    _provider.StartPowerSettingChangeEvents();
                }
                _watchingPowerSettingChange = true;
            }
        }
    }
}
