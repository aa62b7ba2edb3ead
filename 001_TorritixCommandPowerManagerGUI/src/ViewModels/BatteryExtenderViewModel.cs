/*
 * Drives the battery extender page and its settings dialog. The constructor looks up a provider,
 * and Initialize then wraps each of the provider's eight settings in a setting view model. These
 * are grouped into bool, int and double lists so that load, save, cancel and restore-defaults can
 * loop over them. Navigating to the page reloads state, starts a 5000 ms polling timer and
 * subscribes to power-status changes; navigating away stops both. Launching the settings dialog
 * takes the provider's working flag and mutex, and save or cancel releases them.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Torritix.Clarity.Controls;
using Torritix.Clarity.MVVM;
using Torritix.CommandPowerManager.GUI.Views;
using Torritix.CommandPowerManager.Objects;
using Torritix.CommandPowerManager.GUI.Utility;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
	public class BatteryExtenderViewModel : ViewModel
	{

		/// <summary>
		/// Stays null if the lookup in the constructor throws; Initialize, the load methods, the
		/// refresh callback and StartPowerStatusWatch then do nothing.
		/// </summary>
		private BatteryExtenderProvider _provider;
		/// <summary>
		/// Created stopped; OnApplicationPageChange starts and stops it, and its callback runs on a
		/// thread-pool thread.
		/// </summary>
		private Timer _timerBatteryExtenderInfoRefresh;
		private const int BATTERY_EXTENDER_INFO_REFRESH_TIMER_INTERVAL = 5000;
		/// <summary>
		/// Milliseconds the timer callback waits for the provider mutex before skipping that tick.
		/// </summary>
		private const int BATTERY_EXTENDER_INFO_REFRESH_INTERVAL_MUTEX_WAIT = 500;
		private bool _isPowerAdapterConnected;
		/// <summary>
		/// Keeps StartPowerStatusWatch from subscribing the handler twice and lets
		/// StopPowerStatusWatch skip providers it never started.
		/// </summary>
		private bool _watchingPowerStatus;
		private bool _isSimulationMode;

		private bool _isActive;
		private ScreenBrightnessViewModel _screenBrightness;
		private KeyboardIlluminationViewModel _keyboardIllumination;
		private ReduceCpuPowerViewModel _reduceCpuPower;
		private MuteSoundViewModel _muteSound;
		private DisableBluetoothViewModel _disableBluetooth;
		private DisableWlanViewModel _disableWlan;
		private DisableWwanViewModel _disableWwan;
		private DisableWiGigViewModel _disableWiGig;

		/// <summary>
		/// The three lists hold the same eight view models as the properties below, grouped by
		/// value type: five bool, one int and two double.
		/// </summary>
		private List<BatteryExtenderSettingViewModelGeneric<bool>> _boolSettingsList = new List<BatteryExtenderSettingViewModelGeneric<bool> >();
		private List<BatteryExtenderSettingViewModelGeneric<int>> _intSettingsList = new List<BatteryExtenderSettingViewModelGeneric<int> >();
		private List<BatteryExtenderSettingViewModelGeneric<double>> _doubleSettingsList = new List<BatteryExtenderSettingViewModelGeneric<double> >();
		private DelegateCommand<Torritix_Window> _launchBatteryExtenderSettingsWindowCmd;
		private DelegateCommand<Torritix_Window> _saveChangesCmd;
		private DelegateCommand<Torritix_Window> _cancelChangesCmd;
		private DelegateCommand _restoreDefaultsCmd;
		private string _errorMessage = string.Empty;
		private string _settingsErrorMessage = string.Empty;
		private bool _isEnabled = true;
		/// <summary>
		/// Only UpdateIsSelectedCount sets this, and that runs only when a setting raises an
		/// IsSelected change. Until then it stays 0, so CanSaveChanges returns false.
		/// </summary>
		private int _isSelectedCount = 0;

		/// <summary>
		/// A failure to get the provider is reported and leaves _provider null, but the timer and
		/// both application event subscriptions are still set up.
		/// </summary>
		public BatteryExtenderViewModel()
		{
			try {
				_provider = MainProvider.GetBatteryExtenderProvider(true);
				IsSimulationMode = MainProvider.IsSimulationMode(true);

			} catch (Exception ex) {
				App.ProcessError(AppErrorType.Error, ex, "GUI-BEVM01");
			}

			// Infinite due time and period mean no callback fires until Change is called.
			_timerBatteryExtenderInfoRefresh = new Timer(RefreshBatteryExtenderInfo, null, Timeout.Infinite, Timeout.Infinite);

			App.OnShutdown += OnApplicationShutdown;
			App.OnPageNavigation += OnApplicationPageChange;
		}

		/// <summary>
		/// Must run after construction before any setting property is non-null. A second call
		/// appends another set of view models to the lists, so every loop would then run over both
		/// sets.
		/// </summary>
		public void Initialize()
		{
			if (_provider == null)
				return;
			try {
				ScreenBrightness = new ScreenBrightnessViewModel(_provider.ScreenBrightnessSetting);
				KeyboardIllumination = new KeyboardIlluminationViewModel(_provider.KeyboardIlluminationSetting);
				ReduceCpuPower = new ReduceCpuPowerViewModel(_provider.ReduceCpuPowerSetting);
				MuteSound = new MuteSoundViewModel(_provider.MuteSoundSetting);
				DisableBluetooth = new DisableBluetoothViewModel(_provider.DisableBluetoothSetting);
				DisableWlan = new DisableWlanViewModel(_provider.DisableWlanSetting);
				DisableWwan = new DisableWwanViewModel(_provider.DisableWwanSetting);
				DisableWiGig = new DisableWiGigViewModel(_provider.DisableWiGigSetting);

				// Limit to 8 supported BE Settings for now
				_boolSettingsList.Add(MuteSound);
				_boolSettingsList.Add(DisableBluetooth);
				_boolSettingsList.Add(DisableWlan);
				_boolSettingsList.Add(DisableWwan);
				_boolSettingsList.Add(DisableWiGig);
				_intSettingsList.Add(ReduceCpuPower);
				_doubleSettingsList.Add(ScreenBrightness);
				_doubleSettingsList.Add(KeyboardIllumination);

				// Lets a change to any setting's IsSelected recount the selected settings and
				// update the save guard.
				ScreenBrightness.PropertyChanged += BatteryExtenderSetting_PropertyChanged;
				KeyboardIllumination.PropertyChanged += BatteryExtenderSetting_PropertyChanged;
				ReduceCpuPower.PropertyChanged += BatteryExtenderSetting_PropertyChanged;
				MuteSound.PropertyChanged += BatteryExtenderSetting_PropertyChanged;
				DisableBluetooth.PropertyChanged += BatteryExtenderSetting_PropertyChanged;
				DisableWlan.PropertyChanged += BatteryExtenderSetting_PropertyChanged;
				DisableWwan.PropertyChanged += BatteryExtenderSetting_PropertyChanged;
				DisableWiGig.PropertyChanged += BatteryExtenderSetting_PropertyChanged;

				ErrorMessage = string.Empty;
				// Reads the active state, adapter state and current setting values now that the
				// lists are filled.
				LoadBatteryExtenderInformation();
			}
			catch (Exception ex)
			{
				App.ProcessError(AppErrorType.Error, ex, "GUI-BEVM02");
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

		public string SettingsErrorMessage
		{
			get
			{
				return _settingsErrorMessage;
			}
			set
			{
				_settingsErrorMessage = value;
				RaisePropertyChanged(() => SettingsErrorMessage);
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

		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			private set
			{
				_isEnabled = value;
				RaisePropertyChanged(() => IsEnabled);
			}
		}

		/// <summary>
		/// Setting this asks the provider to switch the mode; the cached value changes only if the
		/// switch took effect.
		/// </summary>
		public bool IsActive {
			get {
				return _isActive;
			}
			set {
				ErrorMessage = string.Empty;
				BatteryExtenderStatusCode status = _provider.TurnOnOrOffBatteryExtenderMode(value ? BatteryExtenderActionType.TurnOn : BatteryExtenderActionType.TurnOff, true, true);
				// On this status the method returns without touching _isActive, raising a change
				// or updating IsEnabled.
				if (status == BatteryExtenderStatusCode.BatteryExtenderModeWMIMethodImplementationReported) {
					return;
				}
				// On failure a warning is shown, and the provider's actual state decides the
				// outcome. For example, with value true, a failed status and provider IsActive
				// still false, the method returns. With provider IsActive true anyway, the warning
				// stays and _isActive still becomes true.
				if (status != BatteryExtenderStatusCode.Success) {
					if (value) {
						ErrorMessage = System.Windows.Application.Current.FindResource("localBatteryExtenderProblemTurningOnWarning") as string + " " + System.Windows.Application.Current.FindResource("localSeeEventLogForFailureInformation");
						if (!_provider.IsActive)
							return;
					} else {
						ErrorMessage = System.Windows.Application.Current.FindResource("localBatteryExtenderProblemTurningOffWarning") as string + " " + System.Windows.Application.Current.FindResource("localSeeEventLogForFailureInformation");
						if (_provider.IsActive)
							return;
					}
				}
				_isActive = value;
				RaisePropertyChanged(() => IsActive);
				UpdateIsEnabled();
			}
		}

		public ScreenBrightnessViewModel ScreenBrightness
		{
			get
			{
				return _screenBrightness;
			}
			set
			{
				_screenBrightness = value;
				RaisePropertyChanged(() => ScreenBrightness);
			}
		}

		public KeyboardIlluminationViewModel KeyboardIllumination
		{
			get
			{
				return _keyboardIllumination;
			}
			set
			{
				_keyboardIllumination = value;
				RaisePropertyChanged(() => KeyboardIllumination);
			}
		}

		public ReduceCpuPowerViewModel ReduceCpuPower
		{
			get
			{
				return _reduceCpuPower;
			}
			set
			{
				_reduceCpuPower = value;
				RaisePropertyChanged(() => ReduceCpuPower);
			}
		}

		public MuteSoundViewModel MuteSound
		{
			get
			{
				return _muteSound;
			}
			set
			{
				_muteSound = value;
				RaisePropertyChanged(() => MuteSound);
			}
		}

		public DisableBluetoothViewModel DisableBluetooth
		{
			get
			{
				return _disableBluetooth;
			}
			set
			{
				_disableBluetooth = value;
				RaisePropertyChanged(() => DisableBluetooth);
			}
		}

		public DisableWlanViewModel DisableWlan
		{
			get
			{
				return _disableWlan;
			}
			set
			{
				_disableWlan = value;
				RaisePropertyChanged(() => DisableWlan);
			}
		}

		public DisableWwanViewModel DisableWwan
		{
			get
			{
				return _disableWwan;
			}
			set
			{
				_disableWwan = value;
				RaisePropertyChanged(() => DisableWwan);
			}
		}

		public DisableWiGigViewModel DisableWiGig
		{
			get
			{
				return _disableWiGig;
			}
			set
			{
				_disableWiGig = value;
				RaisePropertyChanged(() => DisableWiGig);
			}
		}

		/// <summary>
		/// Each command is created on first access and the same instance is returned afterwards.
		/// </summary>
		public ICommand LaunchBatteryExtenderSettingsWindowCommand
		{
			get
			{
				if (_launchBatteryExtenderSettingsWindowCmd == null) {
					_launchBatteryExtenderSettingsWindowCmd = new DelegateCommand<Torritix_Window>(DoLaunchBatteryExtenderSettingsWindow);
				}
				return _launchBatteryExtenderSettingsWindowCmd;
			}
		}

		public ICommand SaveChangesCommand
		{
			get
			{
				if (_saveChangesCmd == null) {
					// Save is enabled only while at least one supported setting is selected.
					_saveChangesCmd = new DelegateCommand<Torritix_Window>(DoSaveChanges, CanSaveChanges);
				}
				return _saveChangesCmd;
			}
		}

		public ICommand CancelChangesCommand
		{
			get
			{
				if (_cancelChangesCmd == null) {
					_cancelChangesCmd = new DelegateCommand<Torritix_Window>(DoCancelChanges);
				}
				return _cancelChangesCmd;
			}
		}

		public ICommand RestoreDefaultsCommand
		{
			get
			{
				if (_restoreDefaultsCmd == null) {
					_restoreDefaultsCmd = new DelegateCommand(DoRestoreDefaults);
				}
				return _restoreDefaultsCmd;
			}
		}

		/// <summary>
		/// Writes _isActive directly and raises the change itself, because going through the
		/// IsActive setter would ask the provider to switch the mode.
		/// </summary>
		private void LoadBatteryExtenderInformation()
		{
			if (_provider == null)
				return;
			try {
				_isActive = _provider.IsActive;
				RaisePropertyChanged(() => IsActive);
				_isPowerAdapterConnected = _provider.IsPowerAdapterConnected;
				UpdateIsEnabled();
				LoadBatteryExtenderSettings();
			}
			catch (Exception ex)
			{
				App.ProcessError(AppErrorType.Error, ex, "GUI-BEVM03");
			}
		}

		/// <summary>
		/// Each setting view model reloads its own values; one exception stops the remaining
		/// settings from loading.
		/// </summary>
		private void LoadBatteryExtenderSettings()
		{
			if (_provider != null) {
				try {
					foreach (BatteryExtenderSettingViewModelGeneric<bool> b in _boolSettingsList) {
						b.LoadValues();
					}
					foreach (BatteryExtenderSettingViewModelGeneric<int> b in _intSettingsList) {
						b.LoadValues();
					}
					foreach (BatteryExtenderSettingViewModelGeneric<double> b in _doubleSettingsList) {
						b.LoadValues();
					}
				}
				catch (Exception ex)
				{
					App.ProcessError(AppErrorType.Error, ex, "GUI-BEVM04");
				}
			}
		}

		/// <summary>
		/// Runs on the timer thread and reloads only when the provider's active state differs from
		/// the cached one. If the lock pair can't be taken within 500 ms, for instance because the
		/// settings dialog holds them, the tick is skipped until the next one.
		/// </summary>
		private void RefreshBatteryExtenderInfo(object state)
		{
			if (_provider != null && _provider.IsActive != _isActive) {
				if (!AcquireIsWorkingFlagAndMutex(BATTERY_EXTENDER_INFO_REFRESH_INTERVAL_MUTEX_WAIT))
					return;
				LoadBatteryExtenderInformation();
				ReleaseMutexAndFreeIsWorkingFlag();
			}
		}

		/// <summary>
		/// Only IsSelected changes matter here; other property changes from the settings are
		/// ignored.
		/// </summary>
		private void BatteryExtenderSetting_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName) {
				case "IsSelected":
					UpdateIsSelectedCount();
					break;
			}
		}

		/// <summary>
		/// Counts settings that are both supported and selected. For example, with MuteSound and
		/// ScreenBrightness selected, plus DisableWiGig selected but unsupported, the count is 2. A
		/// count of 0 shows the nothing-selected warning and disables save.
		/// </summary>
		private void UpdateIsSelectedCount()
		{
			int count = 0;
			foreach (BatteryExtenderSettingViewModelGeneric<bool> bes in _boolSettingsList) {
				if (bes.IsSupported && bes.IsSelected) {
					count++;
				}
			}
			foreach (BatteryExtenderSettingViewModelGeneric<int> bes in _intSettingsList) {
				if (bes.IsSupported && bes.IsSelected) {
					count++;
				}
			}
			foreach (BatteryExtenderSettingViewModelGeneric<double> bes in _doubleSettingsList) {
				if (bes.IsSupported && bes.IsSelected) {
					count++;
				}
			}
			_isSelectedCount = count;
			if (_isSelectedCount == 0) {
				SettingsErrorMessage = System.Windows.Application.Current.FindResource("localBatteryExtenderSettingsNothingSelectedWarning") as string;
			} else {
                SettingsErrorMessage = string.Empty;
            }
		}

		/// <summary>
		/// Takes the working flag first, then the mutex with the given timeout. If the mutex isn't
		/// obtained, the flag is freed again, so the caller ends up holding both or neither. Each
		/// true result must be paired with ReleaseMutexAndFreeIsWorkingFlag.
		/// </summary>
		private bool AcquireIsWorkingFlagAndMutex(int mutexWaitTimeout)
		{
			bool result = false;
			bool acquiringIsWorkingFlagSucceeded = false;
			bool acquiringMutexSucceeded = false;

			try {
				if (_provider.AcquireWorkingFlag()) {
					acquiringIsWorkingFlagSucceeded = true;
					if (_provider.AcquireBatteryExtenderMutex(mutexWaitTimeout) == BatteryExtenderStatusCode.Success) {
						acquiringMutexSucceeded = true;
						result = true;
					} else {
						_provider.FreeIsWorkingFlag();
						acquiringIsWorkingFlagSucceeded = false;
					}
				}

			} catch {
				if (acquiringMutexSucceeded) {
					_provider.ReleaseBatteryExtenderMutex();
				}
				if (acquiringIsWorkingFlagSucceeded) {
					_provider.FreeIsWorkingFlag();
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Releases in the reverse order of AcquireIsWorkingFlagAndMutex.
		/// </summary>
		private void ReleaseMutexAndFreeIsWorkingFlag()
		{
			_provider.ReleaseBatteryExtenderMutex();
			_provider.FreeIsWorkingFlag();
		}

		/// <summary>
		/// Uses a timeout of 0, so the dialog isn't opened at all while the timer callback or
		/// another operation holds the locks.
		/// </summary>
		private void DoLaunchBatteryExtenderSettingsWindow(Torritix_Window owner)
		{
			if (owner == null)
				return;
			try {
				// The locks taken here stay held after this method returns and are released by
				// DoSaveChanges or DoCancelChanges; the catch below frees them only if launching
				// throws.
				if (!AcquireIsWorkingFlagAndMutex(0)) {
					return;
				}

				// Brightness and keyboard illumination enter preview with the current active state
				// before the dialog opens.
				EnterPreviewMode();
				BatteryExtenderSettingsView batteryExtenderSettingsWindow = new BatteryExtenderSettingsView();
				// The dialog binds to this same instance, so its commands and setting view models
				// are the ones held here.
				batteryExtenderSettingsWindow.DataContext = this;
				owner.ShadeDown();
				batteryExtenderSettingsWindow.ShowDialog(owner);
			} catch {
				ReleaseMutexAndFreeIsWorkingFlag();
			}
		}

		private bool CanSaveChanges(Torritix_Window dialog)
		{
			return _isSelectedCount > 0;
		}

		/// <summary>
		/// Releases the locks taken at launch. The finally block reloads provider state and
		/// releases them whether saving succeeds, partly fails or throws.
		/// </summary>
		private void DoSaveChanges(Torritix_Window dialog)
		{
			ErrorMessage = string.Empty;
			try {
				BatteryExtenderStatusCode saveStatus = BatteryExtenderStatusCode.Success;
				int errorCount = 0;
				// Preview mode ends before the settings are saved.
				ExitPreviewMode(false);
				foreach (BatteryExtenderSettingViewModelGeneric<bool> bes in _boolSettingsList) {
					// Every setting is saved even after earlier failures, and errorCount counts
					// how many failed.
					saveStatus = bes.SaveValues();
					if (saveStatus != BatteryExtenderStatusCode.Success) {
						errorCount++;
						SetSaveSettingErrorMessage(errorCount, saveStatus, bes.SettingLabel);
					}
				}
				foreach (BatteryExtenderSettingViewModelGeneric<int> bes in _intSettingsList) {
					saveStatus = bes.SaveValues();
					if (saveStatus != BatteryExtenderStatusCode.Success) {
						errorCount++;
						SetSaveSettingErrorMessage(errorCount, saveStatus, bes.SettingLabel);
					}
				}
				foreach (BatteryExtenderSettingViewModelGeneric<double> bes in _doubleSettingsList) {
					saveStatus = bes.SaveValues();
					if (saveStatus != BatteryExtenderStatusCode.Success) {
						errorCount++;
						SetSaveSettingErrorMessage(errorCount, saveStatus, bes.SettingLabel);
					}
				}
				// With two or more failures, the general message replaces the specific one written
				// for the first failure. With exactly one failure, that specific message stays.
				if (errorCount > 1) {
					ErrorMessage = System.Windows.Application.Current.FindResource("localBatteryExtenderProblemsDuringSave") as string + " " + System.Windows.Application.Current.FindResource("localSeeEventLogForFailureInformation");
				}
			}catch (Exception ex)
			{
				App.ProcessError(AppErrorType.Error, ex, "GUI-BEVM03");
				ErrorMessage = System.Windows.Application.Current.FindResource("localBatteryExtenderProblemsDuringSave") as string + " " + System.Windows.Application.Current.FindResource("localSeeEventLogForFailureInformation");
			}
			finally {
				LoadBatteryExtenderInformation();
				ReleaseMutexAndFreeIsWorkingFlag();
			}
			// The dialog closes with a true result even when some saves failed; ErrorMessage
			// carries the failure.
			if (dialog != null) {
				dialog.DialogResult = true;
				dialog.Close();
			}
		}

		/// <summary>
		/// Only the first failure writes a message; later calls return at once. The setting label
		/// is formatted into a warning that depends on whether the status is the
		/// implementation-reported one.
		/// </summary>
		private void SetSaveSettingErrorMessage(int errorCount, BatteryExtenderStatusCode status, string settingLabel)
		{
			if (errorCount > 1)
				return;
			if (status == BatteryExtenderStatusCode.BatteryExtenderSettingImplementationReported) {
				ErrorMessage = string.Format(System.Windows.Application.Current.FindResource("localBatteryExtenderUnableToApplySettingWarning") as string, settingLabel)
					+ " " + System.Windows.Application.Current.FindResource("localSeeEventLogForFailureInformation");
			} else {
				ErrorMessage = string.Format(System.Windows.Application.Current.FindResource("localBatteryExtenderUnableToSaveSettingWarning") as string, settingLabel)
					+ " " + System.Windows.Application.Current.FindResource("localSeeEventLogForFailureInformation");
			}
		}

		/// <summary>
		/// Exceptions from ending preview or cancelling settings are swallowed. The locks are still
		/// released in finally and the dialog closes with a false result.
		/// </summary>
		private void DoCancelChanges(Torritix_Window dialog)
		{
			ErrorMessage = string.Empty;
			try {
				ExitPreviewMode(true);
				foreach (BatteryExtenderSettingViewModelGeneric<bool> bes in _boolSettingsList) {
					bes.CancelChanges();
				}
				foreach (BatteryExtenderSettingViewModelGeneric<int> bes in _intSettingsList) {
					bes.CancelChanges();
				}
				foreach (BatteryExtenderSettingViewModelGeneric<double> bes in _doubleSettingsList) {
					bes.CancelChanges();
				}
			} catch {
				/* Ignore the exception */
			}
			finally {
				ReleaseMutexAndFreeIsWorkingFlag();
			}
			if (dialog != null) {
				dialog.DialogResult = false;
				dialog.Close();
			}
		}

		/// <summary>
		/// Both preview-capable settings carry the InRestoreDefaultsPressed flag only while their
		/// defaults load, and it is cleared afterwards.
		/// </summary>
		private void DoRestoreDefaults()
		{
			SetInRestoreDefaultsFlags(true);
			foreach (BatteryExtenderSettingViewModelGeneric<bool> bes in _boolSettingsList) {
				bes.LoadDefaultValues();
			}
			foreach (BatteryExtenderSettingViewModelGeneric<int> bes in _intSettingsList) {
				bes.LoadDefaultValues();
			}
			foreach (BatteryExtenderSettingViewModelGeneric<double> bes in _doubleSettingsList) {
				bes.LoadDefaultValues();
			}
			SetInRestoreDefaultsFlags(false);
		}

		/// <summary>
		/// Stops the power watch and disposes the timer so no further callbacks run after shutdown.
		/// </summary>
		private void OnApplicationShutdown(object sender, EventArgs ea)
		{
			StopPowerStatusWatch();
			_timerBatteryExtenderInfoRefresh.Dispose();
		}

		/// <summary>
		/// Entering the battery extender page clears the error, reloads state, schedules the first
		/// refresh 5000 ms later and then every 5000 ms, and starts the power watch. Any other page
		/// stops both.
		/// </summary>
		private void OnApplicationPageChange(object sender, EventArgs<NavigationItemType> ea)
		{
			if (ea.Data == NavigationItemType.BatteryExtender) {
				ErrorMessage = string.Empty;
				LoadBatteryExtenderInformation();
				_timerBatteryExtenderInfoRefresh.Change(BATTERY_EXTENDER_INFO_REFRESH_TIMER_INTERVAL, BATTERY_EXTENDER_INFO_REFRESH_TIMER_INTERVAL);
				StartPowerStatusWatch();
			} else {
				StopPowerStatusWatch();
				_timerBatteryExtenderInfoRefresh.Change(Timeout.Infinite, Timeout.Infinite);
			}
		}

		/// <summary>
		/// Only brightness and keyboard illumination take part in preview mode.
		/// </summary>
		private void EnterPreviewMode()
		{
			ScreenBrightness.EnterPreviewMode(_isActive);
			KeyboardIllumination.EnterPreviewMode(_isActive);
		}

		public void ExitPreviewMode(bool userCancelledChanges)
		{
			ScreenBrightness.ExitPreviewMode(userCancelledChanges);
			KeyboardIllumination.ExitPreviewMode(userCancelledChanges);
		}

		private void SetInRestoreDefaultsFlags(bool value)
		{
			ScreenBrightness.InRestoreDefaultsPressed = value;
			KeyboardIllumination.InRestoreDefaultsPressed = value;
		}

		/// <summary>
		/// When the provider reports AllowBEonAC, IsEnabled keeps its current value, which starts
		/// as true. Otherwise it is true when the mode is active or the adapter is unplugged. For
		/// example, on AC with the mode off it becomes false, and on AC with the mode on it stays
		/// true.
		/// </summary>
		private void UpdateIsEnabled()
		{
			try {
				if (_provider.AllowBEonAC) {
					return;
				}
				IsEnabled = _isActive || !_isPowerAdapterConnected;
			} catch (Exception ex)
			{
				App.ProcessError(AppErrorType.Error, ex, "GUI-BEVM03");
			}
		}

		/// <summary>
		/// Refreshes the adapter state every time, but raises IsActive only when the provider's
		/// state actually differs from the cached one.
		/// </summary>
		private void OnPowerStatusChangedHandler(object sender, System.EventArgs e)
		{
			_isPowerAdapterConnected = _provider.IsPowerAdapterConnected;
			if (_provider.IsActive != _isActive) {
				_isActive = _provider.IsActive;
				RaisePropertyChanged(() => IsActive);
			}
			UpdateIsEnabled();
		}

		/// <summary>
		/// Subscribes before starting the provider's watch so that no change is missed.
		/// </summary>
		private void StartPowerStatusWatch()
		{
			if (!_watchingPowerStatus && _provider != null) {
				_provider.OnPowerStatusChanged += OnPowerStatusChangedHandler;
				_provider.StartPowerStatusWatch(true);
				_watchingPowerStatus = true;
			}
		}

		/// <summary>
		/// Stops the provider's watch before unsubscribing the handler and clears the flag so the
		/// watch can start again.
		/// </summary>
		private void StopPowerStatusWatch()
		{
			if (_watchingPowerStatus) {
				_provider.StopPowerStatusWatch();
				_provider.OnPowerStatusChanged -= OnPowerStatusChangedHandler;
				_watchingPowerStatus = false;
			}
		}
	}
}
