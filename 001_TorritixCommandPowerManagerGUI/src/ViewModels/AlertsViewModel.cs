/*
 * Backs an alert settings screen. Initialize asks the alerts provider, for every AlertType except
 * NoAlert, whether that alert is on and whether it is read-only. It caches both answers in two
 * dictionaries keyed by alert. Each bool alert property reads its cached on/off value, and its
 * setter first writes the change through the provider and then updates the cache and raises a
 * notification. Group restore commands reset a fixed list of alerts through the provider, store
 * the defaults it returns and raise notifications for every property. Five groups also keep an
 * expanded flag that is read from and saved to app settings.
 */
using Torritix.CommandPowerManager.GUI.Controls;
using Torritix.CommandPowerManager.Objects;
using Torritix.Clarity.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// There is no constructor logic, so the caller must call Initialize before the alert
    /// properties return real data. Until then every alert getter returns false and every alert
    /// setter does nothing.
    /// </summary>
    public class AlertsViewModel : ViewModel
    {
        #region Properties - PRIVATE

        /// <summary>
        /// Both the source and the destination of alert settings. It is null until Initialize runs,
        /// and IsInitialized only tests whether it is non-null.
        /// </summary>
        private AlertsProvider _provider;
        /// <summary>
        /// Cached on/off state per alert. Initialize fills it. An alert setter overwrites an entry
        /// after the provider accepts the change, and a group restore overwrites entries with the
        /// default the provider returns. Getters read only this cache and never the provider.
        /// </summary>
        private Dictionary<AlertType, bool> _values;
        /// <summary>
        /// Holds true when the provider reported the alert as not read-only. Only Initialize writes
        /// it, so a later change in read-only state is seen only after Initialize runs again.
        /// </summary>
        private Dictionary<AlertType, bool> _isEnabled;

        // App Registry Settings
        private const string REGKEY_SETTINGS = "Alerts\\";
        /// <summary>
        /// These lists decide which alerts a group restore resets, and which alerts its CanExecute
        /// checks for at least one writable member. The adapter list holds five alerts, and each
        /// has its own value and IsEnabled property below.
        /// </summary>
        private readonly List<AlertType> GROUP_ADAPTER = new List<AlertType> {
                    AlertType.AdapterUnknown,
                    AlertType.BelowSystemMinimum,
                    AlertType.BelowMinimumForExpressCharge,
                    AlertType.UndersizeAdapter,
                    AlertType.PowerAdapterConnectedToNonPowerInput,
        };
        /// <summary>
        /// Eight battery alerts, each with a value and IsEnabled property in the battery region.
        /// The battery restore command resets exactly these.
        /// </summary>
        private readonly List<AlertType> GROUP_BATTERY = new List<AlertType> {
                    AlertType.BatteryUnknown,
                    AlertType.CommunicationIssue,
                    AlertType.HealthError_PermFail,
                    AlertType.HealthFair_Caution2,
                    AlertType.HealthGood_Caution1,
                    AlertType.HealthPoor_Replace,
                    AlertType.ReserveBatteryInsufficiantPower,
                    AlertType.UnsupportedBatterySlice,
        };
        /// <summary>
        /// Twenty-four alerts. Only eleven of them have a bound property in this class. The others
        /// are still reset by the docking-station restore and cached in _values, and their writable
        /// flags still count toward CanRestoreDockingStationDefaults.
        /// </summary>
        private readonly List<AlertType> GROUP_DOCKINGSTATION = new List<AlertType> {
                    AlertType.BatteryCannotPowerDockingStation,
                    AlertType.DockFirmwareUpdateRequiresReboot,
                    AlertType.DockNotSupported,
                    AlertType.DockInsufficientPower,
                    AlertType.DockGenericFailure,
                    AlertType.DockMemoryStickPresent,
                    AlertType.DockConnectedToNonPowerInput,
                    AlertType.MultipleDockingStationsDetected,
                    AlertType.MultipleDocksNotSupported,
                    AlertType.UsbCCableCapabilityBelowDockRequirement,
                    AlertType.UsbCPortCapabilityBelowDockRequirement,
                    AlertType.UsbCPowerAdapterNotSupported,
                    AlertType.DockPowerCapabilityBelowSystemMinimum,
                    AlertType.UsbCCableIncompatibleWithPort,
                    AlertType.UsbCPortPartialFuncitonalitySinglePortOnly,
                    AlertType.UsbCPortPartialFuncitonalityAlternatePortAvailable,
                    AlertType.DockCableNotSupported,
                    AlertType.DockThunderboltDisabled,
                    AlertType.DockVideoBandwidthLimited,
                    AlertType.DockUsbBandwidthLimited,
                    AlertType.DockOverCurrent,
                    AlertType.DockOverTemperature,
                    AlertType.DockPowerButtonDisabled,
                    AlertType.DockUnknownDevice,
        };
        /// <summary>
        /// Three fan-related alerts, each with a value and IsEnabled property in the thermal
        /// region.
        /// </summary>
        private readonly List<AlertType> GROUP_THERMAL = new List<AlertType> {
                    AlertType.MinimalCpuFanFailure,
                    AlertType.MinimalGpuFanFailure,
                    AlertType.CatastrophicFanFailure,
        };
        /// <summary>
        /// This group has no bound properties, no expand setting and no command of its own. Its
        /// alerts are reset only through the confirmed restore-all action.
        /// </summary>
        private readonly List<AlertType> GROUP_PRIVACYSCREEN = new List<AlertType> {
                    AlertType.PrivacyScreenEnableFailure,
                    AlertType.PrivacyScreenDisableFailure,
        };
        /// <summary>
        /// Like the privacy screen list, this group is reached only through the restore-all action.
        /// It has no properties, expand flag or command of its own.
        /// </summary>
        private readonly List<AlertType> GROUP_USTTMODECHANGE = new List<AlertType> {
                    AlertType.USTTModeChangeNoPermission,
                    AlertType.USTTModeChangeAttestationFailed,
        };
        /// <summary>
        /// Nine alerts, each with a value and IsEnabled property. DockPortDeviceIncompatibility and
        /// DockAttachmentDisabledSystemPort sit here rather than in the docking-station list, so
        /// the Other restore resets them and the docking-station restore does not.
        /// </summary>
        private readonly List<AlertType> GROUP_OTHER = new List<AlertType> {
                    AlertType.UsbDeviceNotRecognized,
                    AlertType.UsbPortIncompatibility,
                    AlertType.DisplayPortIncompatibility,
                    AlertType.PowerPortIncompatibility,
                    AlertType.DockPortDeviceIncompatibility,
                    AlertType.PortPowerCapabilityBelowDeviceRequirement,
                    AlertType.DockAttachmentDisabledSystemPort,
                    AlertType.WirelessChargingThermalIssue,
                    AlertType.WirelessChargingCoilOffset,
        };

        /// <summary>
        /// Starts empty, and Initialize sets it back to empty. No other code in this class assigns
        /// it.
        /// </summary>
        private string _errorMessage = string.Empty;

        //Settings
        private const string SETTING_EXPAND_ADAPTER = "Alerts\\ExpandAdapter";
        /// <summary>
        /// Each key stores one group's expanded state. Initialize reads it with a default of true,
        /// and the matching ExpandGroup setter saves it. The privacy screen and USTT groups have no
        /// key.
        /// </summary>
        private const string SETTING_EXPAND_BATTERY = "Alerts\\ExpandBattery";
        private const string SETTING_EXPAND_DOCKINGSTATION = "Alerts\\ExpandDockingStation";
        private const string SETTING_EXPAND_THERMAL = "Alerts\\ExpandThermal";
        private const string SETTING_EXPAND_OTHER = "Alerts\\ExpandOther";
        /// <summary>
        /// These backing fields start as true, the same default that Initialize passes to
        /// ReadSetting. A group therefore shows expanded whether the view model is not yet
        /// initialized or no stored value exists.
        /// </summary>
        private bool _expandGroupAdapter = true;
        private bool _expandGroupBattery = true;
        private bool _expandGroupDockingStation = true;
        private bool _expandGroupThermal = true;
        private bool _expandGroupOther = true;
        #endregion

        #region Properties - PUBLIC

        #endregion

        #region Constructors
        #endregion

        #region Methods - PUBLIC

        /// <summary>
        /// Can be called more than once. Each call fetches the provider again and builds fresh
        /// dictionaries, so values and writable flags are re-read from scratch rather than merged
        /// into the old ones.
        /// </summary>
        public void Initialize()
        {
            // Once this assignment gives a non-null provider, IsInitialized is true. The true
            // argument is passed through as it is, and MainProvider decides what it does.
            _provider = MainProvider.GetAlertsProvider(true);

            _values = new Dictionary<AlertType, bool>();
            _isEnabled = new Dictionary<AlertType, bool>();
            // Cleared through the property rather than the field, so bound views get a change
            // notification.
            this.ErrorMessage = string.Empty;

            // Enum.GetValues returns one entry per name, so two names sharing an underlying value
            // produce the same value twice. Distinct drops the repeat, because a second Add with
            // the same key would throw ArgumentException.
            foreach (AlertType alert in Enum.GetValues(typeof(AlertType)).Cast<AlertType>().Distinct())
            {
                // NoAlert gets no entry. Indexing either dictionary with it would throw
                // KeyNotFoundException, and no property in this class does so.
                if (alert != AlertType.NoAlert)
                {
                    // If IsAlertOn throws, nothing has been added yet. If IsAlertReadOnly throws,
                    // _values already holds the key. The catch below therefore assigns through the
                    // indexer, which inserts or overwrites, instead of Add, which would throw on
                    // the existing key. Either way every alert ends up with an entry in both
                    // dictionaries, which the getters rely on.
                    try
                    {
                        _values.Add(alert, _provider.IsAlertOn(alert, true));
                        // The read-only answer is stored negated. For example, IsAlertReadOnly
                        // returning true is stored as false, so an IsEnabled property reports
                        // false for that alert.
                        _isEnabled.Add(alert, !_provider.IsAlertReadOnly(alert, true));
                    }
                    catch (Exception e)
                    {
                        // an alert that cannot be read shows as off and read-only
                        _values[alert] = false;
                        _isEnabled[alert] = false;
                        // The error is reported per alert and the loop goes on, so one unreadable
                        // alert does not stop the rest from loading.
                        App.ProcessError(AppErrorType.Error, e, "GUI-AVM1", true);
                    }
                }
            }

            //Reading registry if there is one.
            this.ExpandGroupAdapter = App.ReadSetting<bool>(SETTING_EXPAND_ADAPTER, true);
            // Each assignment goes through an ExpandGroup setter, which raises a notification and
            // calls SaveSetting. Initialize therefore writes all five settings back even though it
            // only meant to read them.
            this.ExpandGroupBattery = App.ReadSetting<bool>(SETTING_EXPAND_BATTERY, true);
            this.ExpandGroupDockingStation = App.ReadSetting<bool>(SETTING_EXPAND_DOCKINGSTATION, true);
            this.ExpandGroupThermal = App.ReadSetting<bool>(SETTING_EXPAND_THERMAL, true);
            this.ExpandGroupOther = App.ReadSetting<bool>(SETTING_EXPAND_OTHER, true);
        }

        #endregion

        #region Properties - PRIVATE

        /// <summary>
        /// The only guard that alert getters and setters use. It becomes true as soon as Initialize
        /// assigns the provider, and it never goes back to false in this class.
        /// </summary>
        private bool IsInitialized { get { return _provider != null; } }
        #endregion

        #region Properties - PUBLIC
        /// <summary>
        /// Every set raises PropertyChanged, even when the value is unchanged. In the shown code it
        /// is only ever set to the empty string.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => this.ErrorMessage);
            }
        }

        /// <summary>
        /// Stores the new value and notifies before saving. If SaveSetting throws, the view still
        /// shows the requested state and only the stored setting stays old. The error is logged as
        /// GUI-AVM2.
        /// </summary>
        public bool ExpandGroupAdapter
        {
            get { return _expandGroupAdapter; }
            set
            {
                _expandGroupAdapter = value;
                this.RaisePropertyChanged(() => this.ExpandGroupAdapter);

                // This ProcessError call takes three arguments, while the failures in alert reads
                // and writes pass a fourth argument of true.
                try { App.SaveSetting(SETTING_EXPAND_ADAPTER, value); }
                catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM2"); }
            }
        }

        /// <summary>
        /// Returns null when the resource key is not found, or when the resource is not a string,
        /// because of TryFindResource and the as cast.
        /// </summary>
        public string RestoreAlertSettingsButton
        {
            get { return Application.Current.TryFindResource("localAlertSettingsDesc") as string; }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Created on first read and reused afterwards, so every binding to
        /// RestoreAlertSettingsCommand gets the same instance.
        /// </summary>
        private DelegateCommand _restoreAlertSettingsCmd;
        /// <summary>
        /// It has no CanExecute delegate, unlike the per-group commands. Its safeguard is the
        /// confirmation dialog inside DoRestoreAlertSettings.
        /// </summary>
        public ICommand RestoreAlertSettingsCommand
        {
            get
            {
                if (_restoreAlertSettingsCmd == null)
                {
                    _restoreAlertSettingsCmd = new DelegateCommand(this.DoRestoreAlertSettings);
                }

                return _restoreAlertSettingsCmd;
            }
        }

        /// <summary>
        /// Resets every listed group after the user confirms. The per-group commands call their
        /// restore methods directly, with no dialog.
        /// </summary>
        private void DoRestoreAlertSettings()
        {
            //Controlling with user
            string title = Application.Current.TryFindResource("localHeaderTitle") as string;
            // Both the title and the message come from application resources. A missing key gives
            // null, which is passed on to ConfirmationBox unchanged.
            string message = Application.Current.TryFindResource("localRestoreAlertSettingsMsgBoxDesc") as string;
            // Only MessageBoxResult.Yes goes on. Any other result from the YesCancel dialog leaves
            // all settings untouched.
            var res = ConfirmationBox.ShowDialog(title, message, string.Empty, ButtonType.YesCancel, image: MessageBoxImage.Warning);
            if (res == MessageBoxResult.Yes)
            {
                // Seven group restores run in this order. Each one catches its own exception and
                // then raises notifications for every property, so a failing group does not stop
                // the groups after it, and the view is refreshed seven times in one confirmation.
                this.DoRestoreAdapterDefaults();
                this.DoRestoreBatteryDefaults();
                this.DoRestoreDockingStationDefaults();
                this.DoRestoreThermalDefaults();
                this.DoRestorePrivacyScreenDefaults();
                this.DoRestoreUSTTModeChangeDefaults();
                this.DoRestoreOtherDefaults();
            }
        }

        #region Adapter Group Commands

        /// <summary>
        /// Same lazy, create-once pattern as the restore-all command. This one also passes
        /// CanRestoreAdapterDefaults, so it is disabled when none of the five adapter alerts is
        /// writable.
        /// </summary>
        private DelegateCommand _restoreAdapterDefaultsCmd;
        public ICommand RestoreAdapterDefaultsCommand
        {
            get
            {
                if (_restoreAdapterDefaultsCmd == null)
                {
                    _restoreAdapterDefaultsCmd = new DelegateCommand(this.DoRestoreAdapterDefaults, this.CanRestoreAdapterDefaults);
                }

                return _restoreAdapterDefaultsCmd;
            }
        }

        /// <summary>
        /// Asks the provider to restore each adapter alert's default and caches the returned state.
        /// A single try wraps the whole loop, so if the third alert throws, the first two keep
        /// their restored values, the last two keep their old cached values, and one error is
        /// logged as GUI-AVM3.
        /// </summary>
        private void DoRestoreAdapterDefaults()
        {
            try
            {
                GROUP_ADAPTER.ForEach(alert =>
                {
                    // The returned default replaces the cached value, whatever the user had set.
                    // Read-only alerts are passed to the provider as well; only CanExecute looks
                    // at _isEnabled.
                    _values[alert] = _provider.RestoreDefaultAlertSetting(alert, true);
                });
            }
            catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM3", true); }

            // Runs even after a failure, so the view re-reads every property, including values
            // that were only partly restored.
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Returns false before Initialize because both dictionaries are still null. After
        /// Initialize it returns true if at least one of the five adapter alerts is writable; for
        /// example, four read-only and one writable gives true.
        /// </summary>
        private bool CanRestoreAdapterDefaults()
        {
            return _isEnabled != null && GROUP_ADAPTER != null && _values != null &&
                GROUP_ADAPTER.Any(alert => _isEnabled[alert]);
        }

        /// <summary>
        /// Exposes the AdapterUnknown alert's cached on/off state. Before Initialize the getter
        /// returns false without indexing, so nothing throws on a null dictionary.
        /// </summary>
        public bool AdapterUnknown
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.AdapterUnknown];
                }
                return isOn;
            }
            // When uninitialized, a set makes no provider call, changes no cache entry and raises
            // no notification.
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        // The provider call comes first. If it throws, the next two lines are
                        // skipped, so _values keeps the old value and no notification is raised;
                        // the error is logged as GUI-AVM4. For example, unchecking a box that
                        // showed true sends false to the provider, then caches false and notifies.
                        _provider.SetAlertUserSetting(AlertType.AdapterUnknown, value);
                        _values[AlertType.AdapterUnknown] = value;
                        RaisePropertyChanged(() => this.AdapterUnknown);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM4", true); }
                }
            }
        }

        /// <summary>
        /// Reports whether the provider allowed this alert to be changed when Initialize ran. It
        /// has no setter, and neither restores nor value changes refresh it.
        /// </summary>
        public bool AdapterUnknownIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.AdapterUnknown];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Same cache-read and provider-write pattern, keyed by AlertType.BelowSystemMinimum. A
        /// failed write is logged as GUI-AVM5, and the previous cached value stays.
        /// </summary>
        public bool BelowSystemMinimum
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.BelowSystemMinimum];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        // The setter does not check the matching IsEnabled entry itself, so
                        // read-only status matters only through whatever the view binds to
                        // BelowSystemMinimumIsEnabled.
                        _provider.SetAlertUserSetting(AlertType.BelowSystemMinimum, value);
                        _values[AlertType.BelowSystemMinimum] = value;
                        RaisePropertyChanged(() => this.BelowSystemMinimum);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM5", true); }
                }
            }
        }

        /// <summary>
        /// Returns false in three cases: before Initialize, when the provider reported the alert as
        /// read-only, and when reading the alert failed at load time. This property alone cannot
        /// tell these cases apart.
        /// </summary>
        public bool BelowSystemMinimumIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.BelowSystemMinimum];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for BelowMinimumForExpressCharge. A provider failure on set is logged as
        /// GUI-AVM6 and leaves both the cache and the notifications untouched.
        /// </summary>
        public bool BelowMinimumForExpressCharge
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.BelowMinimumForExpressCharge];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.BelowMinimumForExpressCharge, value);
                        _values[AlertType.BelowMinimumForExpressCharge] = value;
                        RaisePropertyChanged(() => this.BelowMinimumForExpressCharge);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM6", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for BelowMinimumForExpressCharge, captured once by Initialize.
        /// </summary>
        public bool BelowMinimumForExpressChargeIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.BelowMinimumForExpressCharge];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for UndersizeAdapter. The getter costs one dictionary lookup, and the
        /// setter calls the provider before touching the cache. Failures are logged as GUI-AVM7.
        /// </summary>
        public bool UndersizeAdapter
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.UndersizeAdapter];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.UndersizeAdapter, value);
                        _values[AlertType.UndersizeAdapter] = value;
                        RaisePropertyChanged(() => this.UndersizeAdapter);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM7", true); }
                }
            }
        }

        /// <summary>
        /// Read-only view of _isEnabled for UndersizeAdapter. It is false before Initialize.
        /// </summary>
        public bool UndersizeAdapterIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.UndersizeAdapter];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Last member of the adapter group, so the adapter restore resets it too. Its error code,
        /// GUI-AVM21, is out of sequence with its neighbours; the codes used in this class are all
        /// distinct.
        /// </summary>
        public bool PowerAdapterConnectedToNonPowerInput
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.PowerAdapterConnectedToNonPowerInput];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.PowerAdapterConnectedToNonPowerInput, value);
                        _values[AlertType.PowerAdapterConnectedToNonPowerInput] = value;
                        RaisePropertyChanged(() => this.PowerAdapterConnectedToNonPowerInput);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM21", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for PowerAdapterConnectedToNonPowerInput. It is one of the five flags
        /// CanRestoreAdapterDefaults checks.
        /// </summary>
        public bool PowerAdapterConnectedToNonPowerInputIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.PowerAdapterConnectedToNonPowerInput];
                }
                return isEnabled;
            }
        }
        #endregion

        #region Battery Group Commands

        /// <summary>
        /// Saves the battery group's expanded state after notifying. A failed save is logged as
        /// GUI-AVM8 without the fourth argument that alert errors pass.
        /// </summary>
        public bool ExpandGroupBattery
        {
            get { return _expandGroupBattery; }
            set
            {
                _expandGroupBattery = value;
                this.RaisePropertyChanged(() => this.ExpandGroupBattery);

                try { App.SaveSetting(SETTING_EXPAND_BATTERY, value); }
                catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM8"); }
            }
        }

        /// <summary>
        /// Built once on first access, with CanRestoreBatteryDefaults deciding whether the command
        /// can run.
        /// </summary>
        private DelegateCommand _restoreBatteryDefaultsCmd;
        public ICommand RestoreBatteryDefaultsCommand
        {
            get
            {
                if (_restoreBatteryDefaultsCmd == null)
                {
                    _restoreBatteryDefaultsCmd = new DelegateCommand(this.DoRestoreBatteryDefaults, this.CanRestoreBatteryDefaults);
                }

                return _restoreBatteryDefaultsCmd;
            }
        }

        /// <summary>
        /// Resets the eight battery alerts through the provider and caches each returned default.
        /// One exception ends the loop: alerts already processed keep their new values, later ones
        /// keep old values, and the error is logged as GUI-AVM9.
        /// </summary>
        private void DoRestoreBatteryDefaults()
        {
            try
            {
                GROUP_BATTERY.ForEach(alert =>
                {
                    _values[alert] = _provider.RestoreDefaultAlertSetting(alert, true);
                });
            }
            catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM9", true); }

            // Raised unconditionally, so bound battery properties re-read _values even after a
            // partial restore.
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Example: if seven battery alerts are read-only and one is writable, Any returns true and
        /// the command runs, and the restore then sends all eight alerts to the provider. It
        /// returns false before Initialize because the dictionaries are null.
        /// </summary>
        private bool CanRestoreBatteryDefaults()
        {
            return _isEnabled != null && GROUP_BATTERY != null && _values != null &&
                GROUP_BATTERY.Any(alert => _isEnabled[alert]);
        }

        /// <summary>
        /// Cached state for BatteryUnknown. It returns false until Initialize has assigned the
        /// provider.
        /// </summary>
        public bool BatteryUnknown
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.BatteryUnknown];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        // If this call throws, the cache keeps its old value and the failure is
                        // logged as GUI-AVM10.
                        _provider.SetAlertUserSetting(AlertType.BatteryUnknown, value);
                        _values[AlertType.BatteryUnknown] = value;
                        RaisePropertyChanged(() => this.BatteryUnknown);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM10", true); }
                }
            }
        }

        /// <summary>
        /// False before Initialize, and false when BatteryUnknown was read-only or unreadable at
        /// load time.
        /// </summary>
        public bool BatteryUnknownIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.BatteryUnknown];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for CommunicationIssue. On set the provider is updated first, then _values,
        /// then the notification; a provider exception skips the last two and logs GUI-AVM11.
        /// </summary>
        public bool CommunicationIssue
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.CommunicationIssue];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.CommunicationIssue, value);
                        _values[AlertType.CommunicationIssue] = value;
                        RaisePropertyChanged(() => this.CommunicationIssue);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM11", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for CommunicationIssue from Initialize. The battery restore does not
        /// change it.
        /// </summary>
        public bool CommunicationIssueIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.CommunicationIssue];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for HealthError_PermFail, part of the battery group. Failures on set are
        /// logged as GUI-AVM12.
        /// </summary>
        public bool HealthError_PermFail
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.HealthError_PermFail];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.HealthError_PermFail, value);
                        _values[AlertType.HealthError_PermFail] = value;
                        RaisePropertyChanged(() => this.HealthError_PermFail);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM12", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for HealthError_PermFail. It counts toward CanRestoreBatteryDefaults.
        /// </summary>
        public bool HealthError_PermFailIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.HealthError_PermFail];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for HealthFair_Caution2. Same write-through order as the other alert
        /// properties; errors are logged as GUI-AVM13.
        /// </summary>
        public bool HealthFair_Caution2
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.HealthFair_Caution2];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.HealthFair_Caution2, value);
                        _values[AlertType.HealthFair_Caution2] = value;
                        RaisePropertyChanged(() => this.HealthFair_Caution2);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM13", true); }
                }
            }
        }

        /// <summary>
        /// False before Initialize; afterwards it is the negated read-only answer for
        /// HealthFair_Caution2.
        /// </summary>
        public bool HealthFair_Caution2IsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.HealthFair_Caution2];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for HealthGood_Caution1. A battery restore can overwrite this value with
        /// the provider's default, after which the getter returns that default.
        /// </summary>
        public bool HealthGood_Caution1
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.HealthGood_Caution1];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        // The error code here is GUI-AVM14. The cache is only updated once this
                        // call returns normally.
                        _provider.SetAlertUserSetting(AlertType.HealthGood_Caution1, value);
                        _values[AlertType.HealthGood_Caution1] = value;
                        RaisePropertyChanged(() => this.HealthGood_Caution1);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM14", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for HealthGood_Caution1, fixed until Initialize runs again.
        /// </summary>
        public bool HealthGood_Caution1IsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.HealthGood_Caution1];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for HealthPoor_Replace. Failures on set are logged as GUI-AVM15, and the
        /// previous value stays in _values.
        /// </summary>
        public bool HealthPoor_Replace
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.HealthPoor_Replace];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.HealthPoor_Replace, value);
                        _values[AlertType.HealthPoor_Replace] = value;
                        RaisePropertyChanged(() => this.HealthPoor_Replace);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM15", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for HealthPoor_Replace.
        /// </summary>
        public bool HealthPoor_ReplaceIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.HealthPoor_Replace];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// The property name keeps the enum member's spelling, ReserveBatteryInsufficiantPower, so
        /// bindings must use this exact name. Errors are logged as GUI-AVM16.
        /// </summary>
        public bool ReserveBatteryInsufficiantPower
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.ReserveBatteryInsufficiantPower];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.ReserveBatteryInsufficiantPower, value);
                        _values[AlertType.ReserveBatteryInsufficiantPower] = value;
                        RaisePropertyChanged(() => this.ReserveBatteryInsufficiantPower);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM16", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for ReserveBatteryInsufficiantPower; the name matches the enum member as
        /// spelled.
        /// </summary>
        public bool ReserveBatteryInsufficiantPowerIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.ReserveBatteryInsufficiantPower];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for UnsupportedBatterySlice, the last battery alert. A failed set is logged
        /// as GUI-AVM17.
        /// </summary>
        public bool UnsupportedBatterySlice
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.UnsupportedBatterySlice];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.UnsupportedBatterySlice, value);
                        _values[AlertType.UnsupportedBatterySlice] = value;
                        RaisePropertyChanged(() => this.UnsupportedBatterySlice);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM17", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for UnsupportedBatterySlice.
        /// </summary>
        public bool UnsupportedBatterySliceIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.UnsupportedBatterySlice];
                }
                return isEnabled;
            }
        }
        #endregion

        #region Docking Station Group Commands

        /// <summary>
        /// Saves the docking-station group's expanded state after notifying. A failed save is
        /// logged as GUI-AVM18.
        /// </summary>
        public bool ExpandGroupDockingStation
        {
            get { return _expandGroupDockingStation; }
            set
            {
                _expandGroupDockingStation = value;
                this.RaisePropertyChanged(() => this.ExpandGroupDockingStation);

                try { App.SaveSetting(SETTING_EXPAND_DOCKINGSTATION, value); }
                catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM18"); }
            }
        }

        /// <summary>
        /// Lazily created command whose CanExecute is CanRestoreDockingStationDefaults.
        /// </summary>
        private DelegateCommand _restoreDockingStationDefaultsCmd;
        public ICommand RestoreDockingStationDefaultsCommand
        {
            get
            {
                if (_restoreDockingStationDefaultsCmd == null)
                {
                    _restoreDockingStationDefaultsCmd = new DelegateCommand(this.DoRestoreDockingStationDefaults, this.CanRestoreDockingStationDefaults);
                }

                return _restoreDockingStationDefaultsCmd;
            }
        }

        /// <summary>
        /// Resets all twenty-four docking-station alerts through the provider. The loop stops at
        /// the first exception, which is logged once as GUI-AVM19, so later alerts in the list keep
        /// their old cached values.
        /// </summary>
        private void DoRestoreDockingStationDefaults()
        {
            try
            {
                GROUP_DOCKINGSTATION.ForEach(alert =>
                {
                    _values[alert] = _provider.RestoreDefaultAlertSetting(alert, true);
                });
            }
            catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM19", true); }

            // Refreshes every bound property. Alerts in this list without a property of their own
            // change only in _values.
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Checks all twenty-four alerts, including those with no property here. The command can
        /// therefore be enabled when every visible docking toggle is read-only but a hidden one is
        /// writable.
        /// </summary>
        private bool CanRestoreDockingStationDefaults()
        {
            return _isEnabled != null && GROUP_DOCKINGSTATION != null && _values != null &&
                GROUP_DOCKINGSTATION.Any(alert => _isEnabled[alert]);
        }

        /// <summary>
        /// Cached state for BatteryCannotPowerDockingStation, which belongs to the docking-station
        /// list rather than the battery list, so only the docking-station restore resets it.
        /// Failures on set are logged as GUI-AVM20.
        /// </summary>
        public bool BatteryCannotPowerDockingStation
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.BatteryCannotPowerDockingStation];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.BatteryCannotPowerDockingStation, value);
                        _values[AlertType.BatteryCannotPowerDockingStation] = value;
                        RaisePropertyChanged(() => this.BatteryCannotPowerDockingStation);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM20", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for BatteryCannotPowerDockingStation.
        /// </summary>
        public bool BatteryCannotPowerDockingStationIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.BatteryCannotPowerDockingStation];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for DockFirmwareUpdateRequiresReboot. The provider is written first, and a
        /// failure is logged as GUI-AVM23 with the cache left as it was.
        /// </summary>
        public bool DockFirmwareUpdateRequiresReboot
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.DockFirmwareUpdateRequiresReboot];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.DockFirmwareUpdateRequiresReboot, value);
                        _values[AlertType.DockFirmwareUpdateRequiresReboot] = value;
                        RaisePropertyChanged(() => this.DockFirmwareUpdateRequiresReboot);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM23", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for DockFirmwareUpdateRequiresReboot.
        /// </summary>
        public bool DockFirmwareUpdateRequiresRebootIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.DockFirmwareUpdateRequiresReboot];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for DockConnectedToNonPowerInput. Errors on set are logged as GUI-AVM24.
        /// </summary>
        public bool DockConnectedToNonPowerInput
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.DockConnectedToNonPowerInput];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.DockConnectedToNonPowerInput, value);
                        _values[AlertType.DockConnectedToNonPowerInput] = value;
                        RaisePropertyChanged(() => this.DockConnectedToNonPowerInput);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM24", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for DockConnectedToNonPowerInput, false before Initialize.
        /// </summary>
        public bool DockConnectedToNonPowerInputIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.DockConnectedToNonPowerInput];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for MultipleDocksNotSupported. MultipleDockingStationsDetected, also in the
        /// docking list, has no property here. Errors are logged as GUI-AVM26.
        /// </summary>
        public bool MultipleDocksNotSupported
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.MultipleDocksNotSupported];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.MultipleDocksNotSupported, value);
                        _values[AlertType.MultipleDocksNotSupported] = value;
                        RaisePropertyChanged(() => this.MultipleDocksNotSupported);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM26", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for MultipleDocksNotSupported.
        /// </summary>
        public bool MultipleDocksNotSupportedIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.MultipleDocksNotSupported];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for UsbCCableCapabilityBelowDockRequirement. Failures on set are logged as
        /// GUI-AVM27.
        /// </summary>
        public bool UsbCCableCapabilityBelowDockRequirement
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.UsbCCableCapabilityBelowDockRequirement];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.UsbCCableCapabilityBelowDockRequirement, value);
                        _values[AlertType.UsbCCableCapabilityBelowDockRequirement] = value;
                        RaisePropertyChanged(() => this.UsbCCableCapabilityBelowDockRequirement);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM27", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for UsbCCableCapabilityBelowDockRequirement.
        /// </summary>
        public bool UsbCCableCapabilityBelowDockRequirementIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.UsbCCableCapabilityBelowDockRequirement];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for UsbCPortCapabilityBelowDockRequirement. A provider exception on set
        /// keeps the old cached value and logs GUI-AVM28.
        /// </summary>
        public bool UsbCPortCapabilityBelowDockRequirement
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.UsbCPortCapabilityBelowDockRequirement];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.UsbCPortCapabilityBelowDockRequirement, value);
                        _values[AlertType.UsbCPortCapabilityBelowDockRequirement] = value;
                        RaisePropertyChanged(() => this.UsbCPortCapabilityBelowDockRequirement);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM28", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for UsbCPortCapabilityBelowDockRequirement.
        /// </summary>
        public bool UsbCPortCapabilityBelowDockRequirementIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.UsbCPortCapabilityBelowDockRequirement];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for UsbCPowerAdapterNotSupported, grouped with the docking-station alerts.
        /// Errors are logged as GUI-AVM22.
        /// </summary>
        public bool UsbCPowerAdapterNotSupported
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.UsbCPowerAdapterNotSupported];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.UsbCPowerAdapterNotSupported, value);
                        _values[AlertType.UsbCPowerAdapterNotSupported] = value;
                        RaisePropertyChanged(() => this.UsbCPowerAdapterNotSupported);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM22", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for UsbCPowerAdapterNotSupported.
        /// </summary>
        public bool UsbCPowerAdapterNotSupportedIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.UsbCPowerAdapterNotSupported];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for DockPowerCapabilityBelowSystemMinimum. Failures on set are logged as
        /// GUI-AVM42.
        /// </summary>
        public bool DockPowerCapabilityBelowSystemMinimum
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.DockPowerCapabilityBelowSystemMinimum];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.DockPowerCapabilityBelowSystemMinimum, value);
                        _values[AlertType.DockPowerCapabilityBelowSystemMinimum] = value;
                        RaisePropertyChanged(() => this.DockPowerCapabilityBelowSystemMinimum);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM42", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for DockPowerCapabilityBelowSystemMinimum.
        /// </summary>
        public bool DockPowerCapabilityBelowSystemMinimumIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.DockPowerCapabilityBelowSystemMinimum];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for UsbCCableIncompatibleWithPort. Errors are logged as GUI-AVM43.
        /// </summary>
        public bool UsbCCableIncompatibleWithPort
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.UsbCCableIncompatibleWithPort];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.UsbCCableIncompatibleWithPort, value);
                        _values[AlertType.UsbCCableIncompatibleWithPort] = value;
                        RaisePropertyChanged(() => this.UsbCCableIncompatibleWithPort);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM43", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for UsbCCableIncompatibleWithPort.
        /// </summary>
        public bool UsbCCableIncompatibleWithPortIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.UsbCCableIncompatibleWithPort];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// The property name keeps the enum member's spelling, Funciton, so XAML bindings must
        /// match it exactly. Errors are logged as GUI-AVM44.
        /// </summary>
        public bool UsbCPortPartialFuncitonalitySinglePortOnly
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.UsbCPortPartialFuncitonalitySinglePortOnly];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.UsbCPortPartialFuncitonalitySinglePortOnly, value);
                        _values[AlertType.UsbCPortPartialFuncitonalitySinglePortOnly] = value;
                        RaisePropertyChanged(() => this.UsbCPortPartialFuncitonalitySinglePortOnly);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM44", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for UsbCPortPartialFuncitonalitySinglePortOnly, spelled as the enum
        /// member.
        /// </summary>
        public bool UsbCPortPartialFuncitonalitySinglePortOnlyIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.UsbCPortPartialFuncitonalitySinglePortOnly];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Same spelling rule as the property above. A failed set is logged as GUI-AVM45, and
        /// _values keeps its previous entry.
        /// </summary>
        public bool UsbCPortPartialFuncitonalityAlternatePortAvailable
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.UsbCPortPartialFuncitonalityAlternatePortAvailable];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.UsbCPortPartialFuncitonalityAlternatePortAvailable, value);
                        _values[AlertType.UsbCPortPartialFuncitonalityAlternatePortAvailable] = value;
                        RaisePropertyChanged(() => this.UsbCPortPartialFuncitonalityAlternatePortAvailable);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM45", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for UsbCPortPartialFuncitonalityAlternatePortAvailable, the last
        /// docking-station property in this class.
        /// </summary>
        public bool UsbCPortPartialFuncitonalityAlternatePortAvailableIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.UsbCPortPartialFuncitonalityAlternatePortAvailable];
                }
                return isEnabled;
            }
        }
        #endregion

        #region Thermal Group Commands

        /// <summary>
        /// Saves the thermal group's expanded state after notifying. A failed save is logged as
        /// GUI-AVM29.
        /// </summary>
        public bool ExpandGroupThermal
        {
            get { return _expandGroupThermal; }
            set
            {
                _expandGroupThermal = value;
                this.RaisePropertyChanged(() => this.ExpandGroupThermal);

                try { App.SaveSetting(SETTING_EXPAND_THERMAL, value); }
                catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM29"); }
            }
        }

        /// <summary>
        /// Created once, with CanRestoreThermalDefaults as its CanExecute.
        /// </summary>
        private DelegateCommand _restoreThermalDefaultsCmd;
        public ICommand RestoreThermalDefaultsCommand
        {
            get
            {
                if (_restoreThermalDefaultsCmd == null)
                {
                    _restoreThermalDefaultsCmd = new DelegateCommand(this.DoRestoreThermalDefaults, this.CanRestoreThermalDefaults);
                }

                return _restoreThermalDefaultsCmd;
            }
        }

        /// <summary>
        /// Resets the three thermal alerts through the provider. If the second one throws, the
        /// first keeps its restored value and the third keeps its old one, and GUI-AVM30 is logged.
        /// </summary>
        private void DoRestoreThermalDefaults()
        {
            try
            {
                GROUP_THERMAL.ForEach(alert =>
                {
                    _values[alert] = _provider.RestoreDefaultAlertSetting(alert, true);
                });
            }
            catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM30", true); }

            // Runs after success or failure, so all three thermal properties are re-read.
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// True once Initialize has run and at least one of the three fan alerts is writable. For
        /// example, CPU writable with GPU and catastrophic read-only gives true.
        /// </summary>
        private bool CanRestoreThermalDefaults()
        {
            return _isEnabled != null && GROUP_THERMAL != null && _values != null &&
                GROUP_THERMAL.Any(alert => _isEnabled[alert]);
        }

        /// <summary>
        /// Cached state for MinimalCpuFanFailure. Failures on set are logged as GUI-AVM31.
        /// </summary>
        public bool MinimalCpuFanFailure
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.MinimalCpuFanFailure];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.MinimalCpuFanFailure, value);
                        _values[AlertType.MinimalCpuFanFailure] = value;
                        RaisePropertyChanged(() => this.MinimalCpuFanFailure);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM31", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for MinimalCpuFanFailure.
        /// </summary>
        public bool MinimalCpuFanFailureIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.MinimalCpuFanFailure];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for MinimalGpuFanFailure. Errors are logged as GUI-AVM41.
        /// </summary>
        public bool MinimalGpuFanFailure
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.MinimalGpuFanFailure];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.MinimalGpuFanFailure, value);
                        _values[AlertType.MinimalGpuFanFailure] = value;
                        RaisePropertyChanged(() => this.MinimalGpuFanFailure);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM41", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for MinimalGpuFanFailure.
        /// </summary>
        public bool MinimalGpuFanFailureIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.MinimalGpuFanFailure];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for CatastrophicFanFailure. The provider is updated before the cache, and a
        /// failure is logged as GUI-AVM32.
        /// </summary>
        public bool CatastrophicFanFailure
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.CatastrophicFanFailure];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.CatastrophicFanFailure, value);
                        _values[AlertType.CatastrophicFanFailure] = value;
                        RaisePropertyChanged(() => this.CatastrophicFanFailure);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM32", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for CatastrophicFanFailure.
        /// </summary>
        public bool CatastrophicFanFailureIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.CatastrophicFanFailure];
                }
                return isEnabled;
            }
        }
        #endregion

        #region Privacy Screen Group Commands

        /// <summary>
        /// Called only from DoRestoreAlertSettings. It follows the same partial-restore-on-failure
        /// pattern as the other groups, with GUI-AVM48 as its error code.
        /// </summary>
        private void DoRestorePrivacyScreenDefaults()
        {
            try
            {
                GROUP_PRIVACYSCREEN.ForEach(alert =>
                {
                    _values[alert] = _provider.RestoreDefaultAlertSetting(alert, true);
                });
            }
            catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM48", true); }

            // No property reads these two alerts, but every notification is still raised, so the
            // whole view re-reads.
            RaiseAllPropertiesChanged();
        }

        #endregion

        #region USTTModeChange Group Commands

        /// <summary>
        /// Called only from DoRestoreAlertSettings. It restores both USTT alerts into _values and
        /// logs GUI-AVM49 if the provider throws.
        /// </summary>
        private void DoRestoreUSTTModeChangeDefaults()
        {
            try
            {
                GROUP_USTTMODECHANGE.ForEach(alert =>
                {
                    _values[alert] = _provider.RestoreDefaultAlertSetting(alert, true);
                });
            }
            catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM49", true); }

            // Same full refresh as the other restores, although no property in this class exposes
            // these alerts.
            RaiseAllPropertiesChanged();
        }

        #endregion

        #region Other Group Commands

        /// <summary>
        /// Saves the Other group's expanded state after notifying. A failed save is logged as
        /// GUI-AVM33.
        /// </summary>
        public bool ExpandGroupOther
        {
            get { return _expandGroupOther; }
            set
            {
                _expandGroupOther = value;
                this.RaisePropertyChanged(() => this.ExpandGroupOther);

                try { App.SaveSetting(SETTING_EXPAND_OTHER, value); }
                catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM33"); }
            }
        }

        /// <summary>
        /// Lazily built command gated by CanRestoreOtherDefaults.
        /// </summary>
        private DelegateCommand _restoreOtherDefaultsCmd;
        public ICommand RestoreOtherDefaultsCommand
        {
            get
            {
                if (_restoreOtherDefaultsCmd == null)
                {
                    _restoreOtherDefaultsCmd = new DelegateCommand(this.DoRestoreOtherDefaults, this.CanRestoreOtherDefaults);
                }

                return _restoreOtherDefaultsCmd;
            }
        }

        /// <summary>
        /// Resets the nine Other alerts, including the two Dock-prefixed ones, through the
        /// provider. The first exception stops the loop and is logged as GUI-AVM34.
        /// </summary>
        private void DoRestoreOtherDefaults()
        {
            try
            {
                GROUP_OTHER.ForEach(alert =>
                {
                    _values[alert] = _provider.RestoreDefaultAlertSetting(alert, true);
                });
            }
            catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM34", true); }

            // Re-reads every bound property, whether the loop finished or not.
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// False before Initialize; afterwards true if any of the nine Other alerts is writable.
        /// </summary>
        private bool CanRestoreOtherDefaults()
        {
            return _isEnabled != null && GROUP_OTHER != null && _values != null &&
                GROUP_OTHER.Any(alert => _isEnabled[alert]);
        }

        /// <summary>
        /// Cached state for UsbDeviceNotRecognized. Failures on set are logged as GUI-AVM35.
        /// </summary>
        public bool UsbDeviceNotRecognized
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.UsbDeviceNotRecognized];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.UsbDeviceNotRecognized, value);
                        _values[AlertType.UsbDeviceNotRecognized] = value;
                        RaisePropertyChanged(() => this.UsbDeviceNotRecognized);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM35", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for UsbDeviceNotRecognized.
        /// </summary>
        public bool UsbDeviceNotRecognizedIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.UsbDeviceNotRecognized];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for UsbPortIncompatibility. Errors are logged as GUI-AVM36, with the old
        /// cached value kept.
        /// </summary>
        public bool UsbPortIncompatibility
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.UsbPortIncompatibility];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.UsbPortIncompatibility, value);
                        _values[AlertType.UsbPortIncompatibility] = value;
                        RaisePropertyChanged(() => this.UsbPortIncompatibility);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM36", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for UsbPortIncompatibility.
        /// </summary>
        public bool UsbPortIncompatibilityIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.UsbPortIncompatibility];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for DisplayPortIncompatibility. Errors are logged as GUI-AVM37.
        /// </summary>
        public bool DisplayPortIncompatibility
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.DisplayPortIncompatibility];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.DisplayPortIncompatibility, value);
                        _values[AlertType.DisplayPortIncompatibility] = value;
                        RaisePropertyChanged(() => this.DisplayPortIncompatibility);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM37", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for DisplayPortIncompatibility.
        /// </summary>
        public bool DisplayPortIncompatibilityIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.DisplayPortIncompatibility];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for PowerPortIncompatibility. Failures on set are logged as GUI-AVM38.
        /// </summary>
        public bool PowerPortIncompatibility
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.PowerPortIncompatibility];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.PowerPortIncompatibility, value);
                        _values[AlertType.PowerPortIncompatibility] = value;
                        RaisePropertyChanged(() => this.PowerPortIncompatibility);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM38", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for PowerPortIncompatibility.
        /// </summary>
        public bool PowerPortIncompatibilityIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.PowerPortIncompatibility];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for DockPortDeviceIncompatibility. Despite the name it is in the Other
        /// list, so the Other restore resets it. Errors are logged as GUI-AVM39.
        /// </summary>
        public bool DockPortDeviceIncompatibility
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.DockPortDeviceIncompatibility];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.DockPortDeviceIncompatibility, value);
                        _values[AlertType.DockPortDeviceIncompatibility] = value;
                        RaisePropertyChanged(() => this.DockPortDeviceIncompatibility);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM39", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for DockPortDeviceIncompatibility; it counts toward
        /// CanRestoreOtherDefaults, not the docking-station check.
        /// </summary>
        public bool DockPortDeviceIncompatibilityIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.DockPortDeviceIncompatibility];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for PortPowerCapabilityBelowDeviceRequirement. Errors are logged as
        /// GUI-AVM40.
        /// </summary>
        public bool PortPowerCapabilityBelowDeviceRequirement
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.PortPowerCapabilityBelowDeviceRequirement];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.PortPowerCapabilityBelowDeviceRequirement, value);
                        _values[AlertType.PortPowerCapabilityBelowDeviceRequirement] = value;
                        RaisePropertyChanged(() => this.PortPowerCapabilityBelowDeviceRequirement);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM40", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for PortPowerCapabilityBelowDeviceRequirement.
        /// </summary>
        public bool PortPowerCapabilityBelowDeviceRequirementIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.PortPowerCapabilityBelowDeviceRequirement];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for DockAttachmentDisabledSystemPort, another Dock-named alert in the Other
        /// list. Failures on set are logged as GUI-AVM25.
        /// </summary>
        public bool DockAttachmentDisabledSystemPort
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.DockAttachmentDisabledSystemPort];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.DockAttachmentDisabledSystemPort, value);
                        _values[AlertType.DockAttachmentDisabledSystemPort] = value;
                        RaisePropertyChanged(() => this.DockAttachmentDisabledSystemPort);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM25", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for DockAttachmentDisabledSystemPort.
        /// </summary>
        public bool DockAttachmentDisabledSystemPortIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.DockAttachmentDisabledSystemPort];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for WirelessChargingThermalIssue. It sits in the Other list rather than the
        /// thermal list, so the thermal restore does not touch it. Errors are logged as GUI-AVM46.
        /// </summary>
        public bool WirelessChargingThermalIssue
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.WirelessChargingThermalIssue];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.WirelessChargingThermalIssue, value);
                        _values[AlertType.WirelessChargingThermalIssue] = value;
                        RaisePropertyChanged(() => this.WirelessChargingThermalIssue);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM46", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for WirelessChargingThermalIssue.
        /// </summary>
        public bool WirelessChargingThermalIssueIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.WirelessChargingThermalIssue];
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Cached state for WirelessChargingCoilOffset, the last alert property in this class. A
        /// failed set is logged as GUI-AVM47 and leaves _values unchanged.
        /// </summary>
        public bool WirelessChargingCoilOffset
        {
            get
            {
                bool isOn = false;
                if (IsInitialized)
                {
                    isOn = _values[AlertType.WirelessChargingCoilOffset];
                }
                return isOn;
            }
            set
            {
                if (IsInitialized)
                {
                    try
                    {
                        _provider.SetAlertUserSetting(AlertType.WirelessChargingCoilOffset, value);
                        _values[AlertType.WirelessChargingCoilOffset] = value;
                        RaisePropertyChanged(() => this.WirelessChargingCoilOffset);
                    }
                    catch (Exception e) { App.ProcessError(AppErrorType.Error, e, "GUI-AVM47", true); }
                }
            }
        }

        /// <summary>
        /// Writable flag for WirelessChargingCoilOffset. It is false before Initialize and
        /// otherwise the negated read-only answer captured at load time.
        /// </summary>
        public bool WirelessChargingCoilOffsetIsEnabled
        {
            get
            {
                bool isEnabled = false;
                if (IsInitialized)
                {
                    isEnabled = _isEnabled[AlertType.WirelessChargingCoilOffset];
                }
                return isEnabled;
            }
        }

        #endregion
        #endregion
    }
}
