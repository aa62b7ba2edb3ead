/*
 * Shows battery and power state to the UI by wrapping each battery record from the provider in a
 * BatteryViewModel and placing it into six fixed slots, which are also exposed together as the
 * Batteries list. Three timers drive updates: a periodic power-state poll, a one-shot peak-shift
 * refresh timed from the reported idle span, and a stabilization watcher that reloads batteries
 * only after add/remove events have gone quiet. _batterylock serializes battery reloads with the
 * add/remove handlers, and _powerlock serializes power-state updates. The constructor leaves every
 * timer stopped; Initialize starts the poll and reruns on page navigation and resume. Expander
 * open/closed states persist per battery id in settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torritix.CommandPowerManager.GUI.Utility;
using Torritix.CommandPowerManager.Objects;
using Microsoft.Win32;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    public class BatteryInfoViewModel : Torritix.Clarity.MVVM.ViewModel
    {
        private BatteryInfoProvider _provider;
        private System.Threading.Timer _timerPeakShiftStateRefresh;
        private System.Threading.Timer _timerPowerStateRefresh;
        private System.Threading.Timer _timerBatteryInfoUpdate;
        /// <summary>
        /// True from the first add/remove event of a burst until the stabilization watcher has
        /// reloaded; while set, further events only move _ticksLastBatteryEvent forward instead of
        /// restarting the watcher.
        /// </summary>
        private bool _pendingBatteryInfoChange;

        /// <summary>
        /// Sizes _savedBatteryHealthState and matches the six BatteryN slot properties; any
        /// batteries past the sixth are dropped by the Batteries setter.
        /// </summary>
        private const int MAXIMUM_BATTERY_COUNT = 6;
        /// <summary>
        /// Assigned to SystemChargeLevel in place of the provider's reading whenever a non-Torritix
        /// battery is detected.
        /// </summary>
        private const int NONDELL_BATTERY_SYSTEMCHARGE = 101;
        /// <summary>
        /// The battery slot id is appended to form each setting key, so slot 2 is stored under
        /// "BatteryExpanders\2".
        /// </summary>
        private const string REGKEY_BATTERY_EXPANDERS = "BatteryExpanders\\";

        /// <summary>
        /// Slot fields: the slot's position sets the Id the model carries, through the property
        /// setters below.
        /// </summary>
        private BatteryViewModel _battery1;
        private BatteryViewModel _battery2;
        private BatteryViewModel _battery3;
        private BatteryViewModel _battery4;
        private BatteryViewModel _battery5;
        private BatteryViewModel _battery6;
        private int _systemChargeLevel;
        private PowerChargerState _powerStatus;
        private PeakShiftState _peakShiftStatus;
        private bool _isSystemCharging;
        private bool _isPowerAdapterConnected;
        private bool _isBatteryExtenderActive;
        private bool _isSimulationMode;
        private bool _nonTorritixBatteryDetected;

        /// <summary>
        /// Empty when no non-Torritix battery is present; cleared at the start of each load and
        /// power update, then filled from a resource string when one is found.
        /// </summary>
        private string _errorMessage = string.Empty;
        public string NonTorritixBatteryErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                this.RaisePropertyChanged(() => NonTorritixBatteryErrorMessage);
            }
        }

        /// <summary>
        /// Taken only by UpdateSystemPowerState, which runs both from the poll timer's thread and
        /// directly from other handlers.
        /// </summary>
        private object _powerlock = new object();
        /// <summary>
        /// Initial values here are replaced in the constructor by settings, defaulting to 5*1024 =
        /// 5120 ms for the poll and 512 ms for the watcher period.
        /// </summary>
        private int _intervalPowerStateRefresh = 5 * 1024; //ms
        private int _intervalBatteryInfoUpdate = 256;   //ms
        /// <summary>
        /// Quiet time after the last add/remove event before the watcher reloads; unlike the two
        /// intervals above, it is not read from settings.
        /// </summary>
        private int _lastBatteryEventStabilizeTime = 2048;  //ms

        private object _batterylock = new object();
        /// <summary>
        /// Environment.TickCount of the most recent add/remove event, compared against the current
        /// tick count by BatteryInfoStabilizationWatcher.
        /// </summary>
        private int _ticksLastBatteryEvent = System.Environment.TickCount;
        /// <summary>
        /// Health per slot index as last snapshotted by KeepBatteryHealthState;
        /// ExpandChangedBattery compares against it to find the batteries whose state changed.
        /// </summary>
        private BatteryHealthState[] _savedBatteryHealthState = new BatteryHealthState[MAXIMUM_BATTERY_COUNT];

        /// <summary>
        /// Obtains the provider, creates all three timers in the stopped state (Infinite due time
        /// and period), reads the intervals and subscribes to provider, application and system
        /// power events. A provider failure is reported as a startup fatal error.
        /// </summary>
        public BatteryInfoViewModel()
        {
            try
            {
                _provider = MainProvider.GetBatteryInfoProvider();
                IsSimulationMode = MainProvider.IsSimulationMode();
            }
            catch (Exception e)
            {
                App.ProcessError(AppErrorType.StartupFatalError, e, "GUI-BIMV2");
            }

            // Stays stopped until UpdatePeakShiftState schedules it from an idle span.
            _timerPeakShiftStateRefresh = new System.Threading.Timer(UpdatePeakShiftState, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

            _provider.BatteryAdded += Provider_OnBatteryAdded;
            _provider.BatteryRemoved += Provider_OnBatteryRemoved;

            _intervalPowerStateRefresh = App.ReadSetting<int>("power_interval", 5 * 1024);
            _timerPowerStateRefresh = new System.Threading.Timer(UpdateSystemPowerState, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

            _intervalBatteryInfoUpdate = App.ReadSetting<int>("battery_interval", 512);
            _timerBatteryInfoUpdate = new System.Threading.Timer(BatteryInfoStabilizationWatcher, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            // Every slot starts as NotAvailable, so the first change comparison treats any
            // available battery as changed.
            for (int i = 0; i < MAXIMUM_BATTERY_COUNT; i++)
            {
                _savedBatteryHealthState[i] = BatteryHealthState.NotAvailable;
            }

            // Of these subscriptions, only PowerModeChanged is removed in OnApplicationShutdown.
            App.OnShutdown += OnApplicationShutdown;
            App.OnPageNavigation += OnApplicationPageChange;
            Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
        }

        /// <summary>
        /// Reloads batteries under _batterylock, then refreshes peak-shift and power state outside
        /// it, and finally starts or stops the poll. Runs with true at startup, and with false from
        /// page navigation and system resume.
        /// </summary>
        public void Initialize(bool isAppStartup)
        {
            lock (_batterylock)
            {
                LoadBatteryInformation();
                
                // The snapshot is taken right after the load, so a later ExpandChangedBattery
                // compares against the health seen at this point.
                KeepBatteryHealthState();
                // Restore must come before SetBatteryExpandersStartupState, which adjusts the
                // restored flags.
                RestoreBatteryExpanderStatus();
                if (isAppStartup)
                {
                    SetBatteryExpandersStartupState();
                }
            }


            UpdatePeakShiftState();
            UpdateSystemPowerState();

            // ZeroBatteriesPresent has just been recomputed by UpdateSystemPowerState; with no
            // batteries the poll stays off until the watcher or a later Initialize restarts it.
            if (ZeroBatteriesPresent)
            {
                _timerPowerStateRefresh.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            }
            else
            {
                _timerPowerStateRefresh.Change(_intervalPowerStateRefresh, _intervalPowerStateRefresh);
            }
        }

        /// <summary>
        /// Assigning a model stamps it with the slot number and refreshes it, so the slot overrides
        /// the provider's Id: batteries with ids 2 and 5 are sorted and land in slots 1 and 2,
        /// becoming Ids 1 and 2. Battery2 through Battery6 follow the same pattern.
        /// </summary>
        public BatteryViewModel Battery1
        {
            get { return _battery1; }
            set
            {
                _battery1 = value;
                this.RaisePropertyChanged(() => Battery1);
                if (_battery1 != null)
                {
                    _battery1.Id = 1;
                    _battery1.RefreshAll();
                }
            }
        }

        public BatteryViewModel Battery2
        {
            get { return _battery2; }
            set
            {
                _battery2 = value;
                this.RaisePropertyChanged(() => Battery2);
                if (_battery2 != null)
                {
                    _battery2.Id = 2;
                    _battery2.RefreshAll();
                }
            }
        }

        public BatteryViewModel Battery3
        {
            get { return _battery3; }
            set
            {
                _battery3 = value;
                this.RaisePropertyChanged(() => Battery3);
                if (_battery3 != null)
                {
                    _battery3.Id = 3;
                    _battery3.RefreshAll();
                }
            }
        }

        public BatteryViewModel Battery4
        {
            get { return _battery4; }
            set
            {
                _battery4 = value;
                this.RaisePropertyChanged(() => Battery4);
                if (_battery4 != null)
                {
                    _battery4.Id = 4;
                    _battery4.RefreshAll();
                }
            }
        }

        public BatteryViewModel Battery5
        {
            get { return _battery5; }
            set
            {
                _battery5 = value;
                this.RaisePropertyChanged(() => Battery5);
                if (_battery5 != null)
                {
                    _battery5.Id = 5;
                    _battery5.RefreshAll();
                }
            }
        }

        public BatteryViewModel Battery6
        {
            get { return _battery6; }
            set
            {
                _battery6 = value;
                this.RaisePropertyChanged(() => Battery6);
                if (_battery6 != null)
                {
                    _battery6.Id = 6;
                    _battery6.RefreshAll();
                }
            }
        }


        /// <summary>
        /// Holds the provider's SystemChargeLevel, or NONDELL_BATTERY_SYSTEMCHARGE when a
        /// non-Torritix battery is present.
        /// </summary>
        public int SystemChargeLevel
        {
            get { return _systemChargeLevel; }
            set
            {
                _systemChargeLevel = value;
                this.RaisePropertyChanged(() => SystemChargeLevel);
            }
        }

        /// <summary>
        /// Derived in UpdateSystemPowerState from the charging and adapter flags.
        /// </summary>
        public PowerChargerState PowerStatus
        {
            get { return _powerStatus; }
            set
            {
                _powerStatus = value;
                this.RaisePropertyChanged(() => PowerStatus);
            }
        }

        /// <summary>
        /// Stays OnAC whenever peak shifting is unsupported, disabled or inactive.
        /// </summary>
        public PeakShiftState PeakShiftStatus
        {
            get { return _peakShiftStatus; }
            set
            {
                _peakShiftStatus = value;
                this.RaisePropertyChanged(() => PeakShiftStatus);
            }
        }

        public bool IsSystemCharging
        {
            get { return _isSystemCharging; }
            set
            {
                _isSystemCharging = value;
                this.RaisePropertyChanged(() => IsSystemCharging);
            }
        }

        public bool IsPowerAdapterConnected
        {
            get { return _isPowerAdapterConnected; }
            set
            {
                _isPowerAdapterConnected = value;
                this.RaisePropertyChanged(() => IsPowerAdapterConnected);
            }
        }

        public bool IsBatteryExtenderActive
        {
            get { return _isBatteryExtenderActive; }
            set
            {
                _isBatteryExtenderActive = value;
                RaisePropertyChanged(() => IsBatteryExtenderActive);
            }
        }

        public bool IsSimulationMode
        {
            get { return _isSimulationMode; }
            set
            {
                _isSimulationMode = value;
                RaisePropertyChanged(() => IsSimulationMode);
            }
        }

        /// <summary>
        /// Starts true, so the UI treats the system as battery-less until the first load or power
        /// update has run.
        /// </summary>
        private bool _zeroBatteriesPresent = true;
        public bool ZeroBatteriesPresent
        {
            get { return _zeroBatteriesPresent; }
            set { _zeroBatteriesPresent = value; RaisePropertyChanged(() => ZeroBatteriesPresent); }
        }

        public bool NonTorritixBatteryDetected
        {
            get { return _nonTorritixBatteryDetected; }
            set { _nonTorritixBatteryDetected = value; RaisePropertyChanged(() => NonTorritixBatteryDetected); }
        }
        
        /// <summary>
        /// The getter builds a new list from the non-null slots in order 1 to 6 on every read, so
        /// adding to or removing from the returned list leaves the slots unchanged, although
        /// changes made to the models themselves do show. Loops that use Batteries.Count or
        /// Batteries[i] rebuild this list on each access.
        /// </summary>
        public List<BatteryViewModel> Batteries
        {
            get
            {
                List<BatteryViewModel> batteries = new List<BatteryViewModel>();

                if (Battery1 != null)
                    batteries.Add(Battery1);

                if (Battery2 != null)
                    batteries.Add(Battery2);

                if (Battery3 != null)
                    batteries.Add(Battery3);

                if (Battery4 != null)
                    batteries.Add(Battery4);

                if (Battery5 != null)
                    batteries.Add(Battery5);

                if (Battery6 != null)
                    batteries.Add(Battery6);

                return batteries;
            }
            // Slots at or beyond the new count are cleared first, then slots 1 through count are
            // filled in order. For example, two items set Battery3 to Battery6 to null and assign
            // Battery1 and Battery2; any items past six are ignored. Every assignment raises its
            // own change notification.
            set
            {
                var count = value.Count();
                if (count < 1)
                    Battery1 = null;
                if (count < 2)
                    Battery2 = null;
                if (count < 3)
                    Battery3 = null;
                if (count < 4)
                    Battery4 = null;
                if (count < 5)
                    Battery5 = null;
                if (count < 6)
                    Battery6 = null;

                if (count >= 1)
                    Battery1 = value.ElementAt(0);
                if (count >= 2)
                    Battery2 = value.ElementAt(1);
                if (count >= 3)
                    Battery3 = value.ElementAt(2);
                if (count >= 4)
                    Battery4 = value.ElementAt(3);
                if (count >= 5)
                    Battery5 = value.ElementAt(4);
                if (count >= 6)
                    Battery6 = value.ElementAt(5);
            }
        }

        /// <summary>
        /// Also serves as the peak-shift timer callback. With the feature active and a nonzero idle
        /// span, it schedules a single refresh at idle plus 3 seconds; a 10-minute idle fires after
        /// 10:03, and a zero period makes the timer one-shot. When the feature is unsupported or
        /// disabled, the timer is left as it was.
        /// </summary>
        private void UpdatePeakShiftState(object state = null)
        {
            var psstate = PeakShiftState.OnAC;

            if (MainProvider.IsFeatureSupported(PowerManagerFeatures.PeakShifting) && MainProvider.IsFeatureEnabled(PowerManagerFeatures.PeakShifting))
            {
                var psprovider = MainProvider.GetPeakShiftProvider();
                if (psprovider != null && psprovider.IsActive)
                {
                    var idle = TimeSpan.Zero;
                    psstate = psprovider.GetCurrentState(out idle);

                    if (idle != TimeSpan.Zero)
                    {
                        var when = idle.Add(new TimeSpan(0, 0, 3));   // Idle time on battery + a few seconds to accommodate OS
                        _timerPeakShiftStateRefresh.Change(when, TimeSpan.Zero);
                    }
                    else
                    {
                        _timerPeakShiftStateRefresh.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                    }
                }
                else
                {
                    _timerPeakShiftStateRefresh.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                }
            }

            PeakShiftStatus = psstate;
        }

        /// <summary>
        /// Poll-timer callback, also called directly. It decides battery presence first, then
        /// handles a non-Torritix battery with fixed values, and otherwise reads the adapter,
        /// charge level and per-battery charging state to derive PowerStatus.
        /// </summary>
        private void UpdateSystemPowerState(object state = null)
        {
            lock (_powerlock)
            {
                try
                {
                    // If the provider throws, the error is logged and ZeroBatteriesPresent keeps
                    // its previous value.
                    ZeroBatteriesPresent = !_provider.IsBatteryConnected;
                }
                catch (Exception e)
                {
                    App.ProcessError(AppErrorType.Error, e, "GUI-BIMV7");
                }
                NonTorritixBatteryErrorMessage = string.Empty;
                if (ZeroBatteriesPresent)
                {
                    // With no batteries, every slot is marked unavailable and the poll stops
                    // itself.
                    Batteries.ForEach(battery => { battery.Health = BatteryHealthState.NotAvailable; });
                    _timerPowerStateRefresh.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

                    IsBatteryExtenderActive = false;
                    return;
                }

                // A non-Torritix battery short-circuits the provider reads and publishes fixed
                // values; the poll keeps running, so the check repeats on each tick.
                NonTorritixBatteryDetected = Batteries.Any(item => item.ManufacturerType == BatteryManufacturerType.NonTorritix);
                if (NonTorritixBatteryDetected)
                {
                    NonTorritixBatteryErrorMessage = App.LoadResource<string>("localNonTorritixBatteryDetectedError");
                    IsPowerAdapterConnected = false;
                    SystemChargeLevel = NONDELL_BATTERY_SYSTEMCHARGE;
                    PowerStatus = PowerChargerState.BatteryPower;
                    IsSystemCharging = false;
                    return;
                }

                // Each group of provider reads has its own try, so one failure is logged and the
                // status is still derived from whatever values were read.
                try
                {
                    IsPowerAdapterConnected = _provider.IsSystemPluggedIn;
                    SystemChargeLevel = _provider.SystemChargeLevel;

                    UpdateBatteryExtenderState();
                }
                catch (Exception e)
                {
                    App.ProcessError(AppErrorType.Error, e, "GUI-BIMV4");
                }
                bool isCharging = false;

                try
                {
                    // Slots marked NotAvailable are skipped. When UpdateChargeValues reports a
                    // change, a notification is raised for the slot's property name, such as
                    // "Battery2", so bindings re-read it. With no models loaded, the provider's
                    // system-wide charging flag is used instead.
                    if (Batteries.Count > 0)
                    {
                        foreach (var battery in Batteries)
                        {
                            if (battery.Health != BatteryHealthState.NotAvailable)
                            {
                                if (battery.UpdateChargeValues(_provider.IsSystemPluggedIn))
                                {
                                    this.RaisePropertyChanged(string.Format("Battery{0}", battery.Id));
                                }
                                if (!isCharging && battery.IsCharging)
                                    isCharging = true;
                            }
                        }
                    }
                    else
                        isCharging = _provider.IsSystemCharging;
                }
                catch (Exception e)
                {
                    App.ProcessError(AppErrorType.Error, e, "GUI-BIMV8");
                }


                IsSystemCharging = isCharging;

                // Charging takes priority over adapter presence, so a charging system always shows
                // ACPowerCharging.
                if (IsSystemCharging)
                {
                    PowerStatus = PowerChargerState.ACPowerCharging;
                }
                else if (IsPowerAdapterConnected)
                {
                    PowerStatus = PowerChargerState.ACPowerNotCharging;
                }
                else
                {
                    PowerStatus = PowerChargerState.BatteryPower;
                }
            }
        }

        /// <summary>
        /// Leaves IsBatteryExtenderActive unchanged when no extender provider is returned.
        /// </summary>
        private void UpdateBatteryExtenderState()
        {
            var provider = MainProvider.GetBatteryExtenderProvider();
            if (provider != null)
            {
                IsBatteryExtenderActive = provider.IsActive;
            }
        }

        /// <summary>
        /// Does nothing when the provider is null, when it reports zero batteries, or when the read
        /// fails (logged as fatal), so the slots keep their previous models in those cases.
        /// Otherwise it wraps each record, sorts by Id, decides presence and non-Torritix status,
        /// and fills the slots.
        /// </summary>
        private void LoadBatteryInformation()
        {
            if (_provider == null)
                return;

            if (_provider.BatteryCount > 0)
            {
                List<BatteryInfo> batteryInfos = null;
                BatteryInformationFeatures featuresSupported = 0;
                try
                {
                    batteryInfos = _provider.BatteryInformation;
                    featuresSupported = _provider.AvailableBatteryInformationFeatures;
                }
                catch (Exception e)
                {
                    App.ProcessError(AppErrorType.FatalError, e, "GUI-BIMV1");
                }
                if (batteryInfos != null)
                {
                    List<BatteryViewModel> batteries = new List<BatteryViewModel>();
                    
                    foreach (BatteryInfo binfo in batteryInfos)
                    {
                        var battery = new BatteryViewModel(binfo, _provider.IsSystemPluggedIn);
                        battery.SupportedInfoFeatures = featuresSupported;                        
                        batteries.Add(battery);
                    }
                    // Sorts by ascending provider Id before slotting, so slot order follows
                    // battery Id order.
                    batteries.Sort((battery, battery2) =>
                    {
                        return battery.Id - battery2.Id;
                    });

                    // All returns true for an empty list, so no records also counts as zero
                    // batteries.
                    ZeroBatteriesPresent = batteries.All(battery => (battery.Health == BatteryHealthState.NotAvailable)) || !_provider.IsBatteryConnected;
                    NonTorritixBatteryErrorMessage = string.Empty;
                    if (ZeroBatteriesPresent)
                    {
                        batteries.ForEach(battery => { battery.Health = BatteryHealthState.NotAvailable; });
                    }
                    else
                    {
                        NonTorritixBatteryDetected = batteries.Any(item => item.ManufacturerType == BatteryManufacturerType.NonTorritix);
                        if (NonTorritixBatteryDetected)
                        {
                            NonTorritixBatteryErrorMessage = App.LoadResource<string>("localNonTorritixBatteryDetectedError");
                        }
                    }
                    Batteries = batteries;
                }
            }
        }

        /// <summary>
        /// Copies each slot's health by index; Batteries never holds more than six items, so it
        /// fits the array.
        /// </summary>
        private void KeepBatteryHealthState()
        {
            for (int i = 0; i < Batteries.Count; i++)
            {
                _savedBatteryHealthState[i] = Batteries[i].Health;
            }
        }

        /// <summary>
        /// Reads each battery's expander flag from settings by slot Id, defaulting to collapsed.
        /// </summary>
        private void RestoreBatteryExpanderStatus()
        {
            foreach (var battery in Batteries)
            {
                battery.IsBatteryExpanded = App.ReadSetting<bool>(REGKEY_BATTERY_EXPANDERS + battery.Id, false);
            }
        }

        /// <summary>
        /// Writes each battery's expander flag to settings by slot Id, which
        /// RestoreBatteryExpanderStatus reads back.
        /// </summary>
        private void SaveBatteryExpanderStatus()
        {
            foreach (var battery in Batteries)
            {
                App.SaveSetting<bool>(REGKEY_BATTERY_EXPANDERS + battery.Id, battery.IsBatteryExpanded);
            }
        }

        /// <summary>
        /// Collapses unavailable batteries. If none remains expanded, it expands the first
        /// available one, or slot 1 when all are unavailable. For example, with slot 1 unavailable,
        /// slot 2 healthy and nothing saved as expanded, slot 2 opens.
        /// </summary>
        private void SetBatteryExpandersStartupState()
        {
            foreach (var battery in Batteries)
            {
                if (battery.Health == BatteryHealthState.NotAvailable)
                {
                    battery.IsBatteryExpanded = false;
                }
            }

            if (Batteries.Count > 0)
            {
                if (!Batteries.Any(b => b.IsBatteryExpanded))
                {
                    BatteryViewModel battery = Batteries.Find(o => o.Health != BatteryHealthState.NotAvailable);
                    if (battery != null)
                    {
                        battery.IsBatteryExpanded = true;
                    }
                    else
                    {
                        Batteries[0].IsBatteryExpanded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Expands every slot whose health differs from the last snapshot. It runs after
        /// RestoreBatteryExpanderStatus, so a changed battery opens even if it was saved as
        /// collapsed; the snapshot itself is not updated here.
        /// </summary>
        private void ExpandChangedBattery()
        {
            for (int i = 0; i < Batteries.Count; i++)
            {
                if (Batteries[i].Health != _savedBatteryHealthState[i])
                {
                    Batteries[i].IsBatteryExpanded = true;
                }
            }
        }

        // This is the main method of receiving the battery change events, i.e. add or remove
        private void Provider_OnBatteryRemoved()
        {
            // Only the first event of a burst starts the watcher. Later events just push the quiet
            // window forward.
            lock (_batterylock)
            {
                _ticksLastBatteryEvent = Environment.TickCount;

                if (!_pendingBatteryInfoChange)
                {
                    NewBatteryChangeEvent();
                }
            }
        }

        private void Provider_OnBatteryAdded()
        {
            // Handled the same way as a removal.
            lock (_batterylock)
            {
                _ticksLastBatteryEvent = Environment.TickCount;

                if (!_pendingBatteryInfoChange)
                {
                    NewBatteryChangeEvent();
                }
            }
        }

        // Handling the new battery change events here, 
        private void NewBatteryChangeEvent()
        {
            // The current expander flags are saved first, so RestoreBatteryExpanderStatus can
            // reapply them by Id once the models are replaced.
            SaveBatteryExpanderStatus();

            _pendingBatteryInfoChange = true;

            // The poll is stopped during the change and restarted by the watcher only if batteries
            // remain.
            _timerPowerStateRefresh.Change(Timeout.Infinite, Timeout.Infinite);

            Batteries.ForEach(battery => { battery.IsNewInstancePending = true; });

            // Runs periodically at _intervalBatteryInfoUpdate until the watcher stops itself.
            _timerBatteryInfoUpdate.Change(_intervalBatteryInfoUpdate, _intervalBatteryInfoUpdate);
        }

        /// <summary>
        /// On each tick, it reloads only once more than _lastBatteryEventStabilizeTime has passed
        /// since the last event. With a 512 ms period and an event at 0, ticks at 512 through 2048
        /// wait and the tick at 2560 reloads; an extra event at 1000 moves the reload to the tick
        /// at 3072. _powerlock is taken here while _batterylock is held.
        /// </summary>
        private void BatteryInfoStabilizationWatcher(object state)
        {
            lock (_batterylock)
            {
                if (Environment.TickCount - _ticksLastBatteryEvent > _lastBatteryEventStabilizeTime)
                {
                    LoadBatteryInformation();
                    RestoreBatteryExpanderStatus();
                    ExpandChangedBattery();
                    UpdateSystemPowerState();
                    if (!ZeroBatteriesPresent)
                    {
                        _timerPowerStateRefresh.Change(_intervalPowerStateRefresh, _intervalPowerStateRefresh);
                    }

                    _pendingBatteryInfoChange = false;
                    _timerBatteryInfoUpdate.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Saves expander flags, detaches from power mode events, and disposes the timers and
        /// provider; _provider becomes null, which makes LoadBatteryInformation a no-op.
        /// </summary>
        private void OnApplicationShutdown(object sender, EventArgs ea)
        {
            SaveBatteryExpanderStatus();
            Microsoft.Win32.SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;

            _timerBatteryInfoUpdate.Dispose();
            _timerPowerStateRefresh.Dispose();
            _timerPeakShiftStateRefresh.Dispose();

            _provider.Dispose();
            _provider = null;
        }

        /// <summary>
        /// Entering the battery page queues Initialize(false) on the UI dispatcher at Background
        /// priority, so it runs asynchronously. Leaving saves the expander flags and stops the
        /// poll, while the peak-shift timer keeps its schedule.
        /// </summary>
        private void OnApplicationPageChange(object sender, EventArgs<NavigationItemType> ea)
        {
            if (ea.Data == NavigationItemType.BatteryInformation)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<bool>(Initialize), System.Windows.Threading.DispatcherPriority.Background, false);
            }
            else
            {
                SaveBatteryExpanderStatus();

                _timerPowerStateRefresh.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// On StatusChange, it snapshots health under _batterylock and then refreshes power state.
        /// On Suspend, it saves expander flags on a thread-pool task, so the handler does not wait
        /// for it. On Resume, it reruns Initialize without the startup expander adjustment.
        /// Exceptions are logged rather than rethrown.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            try
            {
                switch (e.Mode)
                {
                    case PowerModes.StatusChange:
                        lock (_batterylock)
                        {
                            KeepBatteryHealthState();
                        }
                        UpdateSystemPowerState();
                        break;

                    case PowerModes.Suspend:
                        System.Threading.Tasks.Task.Run(() => SaveBatteryExpanderStatus());
                        break;

                    case PowerModes.Resume:
                        Initialize(isAppStartup: false);
                        break;
                }
            }
            catch (Exception exception)
            {
                App.ProcessError(AppErrorType.Error, exception, "GUI-BIMV5");
            }
        }

        #region Order Extra Batteries Link
        /// <summary>
        /// Set as a side effect of each CanLaunchOrderBatteryUrl evaluation.
        /// </summary>
        private bool _isOrderBatteryLinkAvailable;
        public bool IsOrderBatteryLinkAvailable
        {
            get { return _isOrderBatteryLinkAvailable; }
            set
            {
                _isOrderBatteryLinkAvailable = value;
                this.RaisePropertyChanged(() => IsOrderBatteryLinkAvailable);
            }
        }

        /// <summary>
        /// Created on the first read of OrderBatteryCommand and reused afterwards.
        /// </summary>
        private Torritix.Clarity.MVVM.DelegateCommand _orderBatteryCmd;
        public System.Windows.Input.ICommand OrderBatteryCommand
        {
            get
            {
                if (_orderBatteryCmd == null)
                    _orderBatteryCmd = new Torritix.Clarity.MVVM.DelegateCommand(LaunchOrderBatteryUrl, CanLaunchOrderBatteryUrl);
                return _orderBatteryCmd;
            }
        }

        /// <summary>
        /// Opens the provider's order URL through Process.Start and does nothing when it is empty;
        /// on failure the URL is attached to the exception data before reporting.
        /// </summary>
        private void LaunchOrderBatteryUrl()
        {
            var url = string.Empty;
            try
            {
                url = MainProvider.GetLinksProvider().OrderBatteryUrl;
                if (!string.IsNullOrEmpty(url))
                {
                    System.Diagnostics.Process.Start(url);
                }
            }
            catch (Exception e)
            {
                e.Data.Add("URL", url);
                App.ProcessError(e, "GUI-MVM2");
            }
        }

        /// <summary>
        /// Valid only when the links provider returns a non-empty URL; any exception makes it
        /// false. Each evaluation also updates IsOrderBatteryLinkAvailable.
        /// </summary>
        private bool CanLaunchOrderBatteryUrl()
        {
            var valid = false;
            var url = string.Empty;

            try
            {
                url = MainProvider.GetLinksProvider().OrderBatteryUrl;

                valid = !string.IsNullOrEmpty(url);
            }
            catch (Exception e)
            {
                e.Data.Add("URL", url);
                App.ProcessError(AppErrorType.Error, e, "GUI-MVM3");
            }

            IsOrderBatteryLinkAvailable = valid;
            return valid;
        }

        #endregion
    }
}
