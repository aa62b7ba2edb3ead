/*
 * Backs one battery's display and its charge-mode settings dialog in a WPF view. The constructor
 * copies a BatteryInfo snapshot into observable properties and builds the list of selectable
 * charge modes, with the custom mode moved last and its limits copied into a
 * CustomChargeModeParameters object. Launching the settings dialog copies the saved mode and
 * custom limits into working values that the dialog edits. Saving copies them back, writes the
 * selected option through BatteryInfo and re-reads the saved mode, while cancelling only closes
 * the dialog. UpdateChargeValues refreshes charge state on demand, and CustomChargeModeParameters
 * clamps start and stop against its minimum, maximum and dead band as they are set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Torritix.Clarity.Controls;
using Torritix.Clarity.MVVM;
using Torritix.CommandPowerManager.GUI.Views;
using Torritix.CommandPowerManager.Objects;


namespace Torritix.CommandPowerManager.GUI.ViewModels
    {
    /// <summary>
    /// Holds the BatteryInfo it was built from, so save and refresh calls read live values from it,
    /// while most display properties are copied only once in the constructor.
    /// </summary>
    public class BatteryViewModel : ViewModel
        {
        /// <summary>
        /// May be null. The constructor, DoSaveChargeMode, CanSaveChargeMode and UpdateChargeValues
        /// all check it before use.
        /// </summary>
        private BatteryInfo _info;
        private BatteryInformationFeatures _supportedInfoFeatures;
        private int _id;
        private int _charge;
        private bool _isCharging;
        private bool _isPowerAdapterConnected;
        private bool _isBatteryExpanded;
        private BatteryHealthState _health = BatteryHealthState.Unknown;
        private BatteryManufacturerType _batteryManufacturerType;
        private BatteryChargeMode _chargeMode;
        /// <summary>
        /// The mode the settings dialog edits. It becomes ChargeMode only when the dialog is saved,
        /// so a cancelled dialog leaves ChargeMode unchanged.
        /// </summary>
        private BatteryChargeMode _workingChargeMode;
        private BatteryChargeModeModifyFlag _batteryChargeModeModifyState;
        private BatteryConnection _connection = BatteryConnection.Unknown;
        /// <summary>
        /// Each item pairs a charge mode option object with its enum value. Lookups in this file
        /// match on Value.
        /// </summary>
        private ObservableCollection<SelectionItem<BatteryChargeModeOption, BatteryChargeMode>> _availableChargeModes;
        private BatteryType _batteryType;
        private bool _isTorritix;
        /// <summary>
        /// These three labels start as the localized unknown text, so they show that text when info
        /// is null or the constructor fails before reaching their setters.
        /// </summary>
        private string _manufacturer = Application.Current.FindResource("localValueUnknown") as string;
        private string _serialNumber = Application.Current.FindResource("localValueUnknown") as string;
        private string _piecePartId = Application.Current.FindResource("localValueUnknown") as string;

        private bool _isNewInstancePending;
        private DelegateCommand<Torritix_Window> _launchBatterySettingsCmd;
        private DelegateCommand<Torritix_Window> _SaveChargeModeCommand;
        private DelegateCommand<Torritix_Window> _cancelChargeModeChangesCmd;
        private DelegateCommand _showMoreInfoCmd;
        private DelegateCommand _showLessInfoCmd;

        private bool _isShowMoreInfo;

        /// <summary>
        /// IsSystemPluggedIn comes from the caller rather than from info, and UpdateChargeValues
        /// later takes the same flag the same way.
        /// </summary>
        public BatteryViewModel(BatteryInfo info, bool IsSystemPluggedIn)
            {
            _info = info;

            // When info is null, every property keeps its default and AvailableChargeModes stays
            // null.
            if (info != null)
                {
                // If any assignment here throws, the ones after it are skipped and keep their
                // defaults. The error is reported and construction goes on to the charge modes.
                try
                    {
                    // these properties are only initialized once, since they should be static
                    Id = info.BiosId;
                    ManufacturerType = info.BatteryManufacturerType;
                    Charge = info.ChargeLevel;
                    IsTorritix = info.IsTorritixBattery;
                    Manufacturer = info.Manufacturer;
                    SerialNumber = info.SerialNumber;
                    IsCharging = info.IsCharging;
                    PiecePartId = info.PiecePartId;
                    Health = info.Health;
                    BatteryType = info.Type;
                    Connection = info.Connection;
                    BatteryChargeModeModifyState = info.ChargeModeModifyState;
                    ChargeMode = info.ChargeMode.Value;
                    IsPowerAdapterConnected = IsSystemPluggedIn;
                    }
                catch (Exception ex)
                    {
                    // The error is reported under its own code, and the last argument is false, so
                    // the constructor continues rather than stopping at the first failure.
                    App.ProcessError(AppErrorType.Error, ex, "GUI-BVM1", false);
                    }

                List<BatteryChargeModeOption> modes = null;

                try
                    {
                    // The collection is created before modes is read, so it exists even when
                    // reading ChargeModeOptions fails and modes stays null.
                    AvailableChargeModes = new ObservableCollection<SelectionItem<BatteryChargeModeOption, BatteryChargeMode>>();
                    modes = info.ChargeModeOptions;
                    }
                catch (Exception ex)
                    {
                    App.ProcessError(AppErrorType.Error, ex, "GUI-BVM2", false);
                    }

                if (modes != null)
                    {
                    SelectionItem<BatteryChargeModeOption, BatteryChargeMode> customOption = null;
                    // Each option is wrapped as it is read, and the custom one is remembered so it
                    // can be moved after the loop.
                    foreach (BatteryChargeModeOption mode in modes)
                        {
                        SelectionItem<BatteryChargeModeOption, BatteryChargeMode> option = null;

                        try
                            {
                            option = new SelectionItem<BatteryChargeModeOption, BatteryChargeMode>() { Item = mode, Value = mode.Value };
                            }
                        catch (Exception ex)
                            {
                            App.ProcessError(AppErrorType.Error, ex, "GUI-BVM3", false);
                            }

                        AvailableChargeModes.Add(option);

                        if (option.Value == BatteryChargeMode.Custom)
                            {
                            customOption = option;
                            }
                        }

                    //move the custom charge mode to the bottom of the radio button options
                    if (customOption != null)
                        {
                        // Example: options in the order A, Custom, B give an index of 1, and
                        // Move(1, 2) leaves A, B, Custom.
                        int itemIndex = AvailableChargeModes.IndexOf(customOption);
                        AvailableChargeModes.Move(itemIndex, AvailableChargeModes.Count - 1);

                        //add the parameters of the custom charge mode if it is defined
                        CustomChargeModeOption customMode = null;

                        try
                            {
                            // The cast assumes the option with value Custom is a
                            // CustomChargeModeOption. If it is not, the error is reported and
                            // CustomChargeModeValue may stay null or only partly filled.
                            customMode = (CustomChargeModeOption) customOption.Item;
                            // DeadBand, MinValue and MaxValue are set before Start and Stop
                            // because the Start and Stop setters clamp against them. Set in the
                            // other order, the defaults of 1 and 10 would be used instead.
                            // Example: with minimum 20, maximum 100 and dead band 5, Start = 50
                            // meets Stop still at 0 and raises Stop to 55. Stop = 80 then passes
                            // every check.
                            CustomChargeModeValue = new CustomChargeModeParameters();
                            CustomChargeModeValue.DeadBand = customMode.DeadBand;
                            CustomChargeModeValue.MinValue = customMode.Minimum;
                            CustomChargeModeValue.MaxValue = customMode.Maximum;
                            CustomChargeModeValue.Start = customMode.Start;
                            CustomChargeModeValue.Stop = customMode.Stop;
                            }
                        catch (Exception ex)
                            {
                            App.ProcessError(AppErrorType.Error, ex, "GUI-BVM4", false);
                            }
                        }
                    }
                }

            }

        public BatteryInformationFeatures SupportedInfoFeatures
            {
            get { return _supportedInfoFeatures; }
            set
                {
                _supportedInfoFeatures = value;
                RaisePropertyChanged(() => SupportedInfoFeatures);
                }
            }

        public int Id
            {
            get { return _id; }
            set
                {
                _id = value;
                RaisePropertyChanged(() => Id);
                }
            }

        /// <summary>
        /// Computed on each read from Health and Id. Battery 1 reads as the localized battery word
        /// followed by 1, with the not-present text added after a dash when Health is NotPresent.
        /// </summary>
        public string BatteryLabel
            {
            get
                {
                string lbl = string.Empty;

                if (Health == BatteryHealthState.NotPresent)
                    {
                    lbl = string.Format("{0} {1} - {2}", Application.Current.FindResource("localBattery"),
                        Id, Application.Current.FindResource("localBatteryNotPresent"));
                    }
                else
                    {
                    lbl = string.Format("{0} {1}", Application.Current.FindResource("localBattery"), Id);
                    }

                return lbl;
                }
            }

        public int Charge
            {
            get { return _charge; }
            set
                {
                _charge = value;
                RaisePropertyChanged(() => Charge);
                }
            }

        public bool IsCharging
            {
            get { return _isCharging; }
            set
                {
                _isCharging = value;
                RaisePropertyChanged(() => IsCharging);
                }
            }

        public bool IsPowerAdapterConnected
            {
            get { return _isPowerAdapterConnected; }
            set
                {
                _isPowerAdapterConnected = value;
                RaisePropertyChanged(() => IsPowerAdapterConnected);
                }
            }

        public bool IsBatteryExpanded
        {
            get { return _isBatteryExpanded; }
            set
            {
                _isBatteryExpanded = value;
                RaisePropertyChanged(() => IsBatteryExpanded);
            }
        }

        public BatteryHealthState Health
            {
            get { return _health; }
            set
                {
                _health = value;
                RaisePropertyChanged(() => Health);
                }
            }

        public BatteryManufacturerType ManufacturerType
            {
            get { return _batteryManufacturerType; }
            set
                {
                _batteryManufacturerType = value;
                RaisePropertyChanged(() => ManufacturerType);
                }
            }

        public BatteryChargeMode ChargeMode
            {
            get { return _chargeMode; }
            set
                {
                _chargeMode = value;
                RaisePropertyChanged(() => ChargeMode);
                }
            }

        /// <summary>
        /// Bound by the settings dialog and compared by CanSaveChargeMode. The value Unknown there
        /// means no selection has been made yet.
        /// </summary>
        public BatteryChargeMode WorkingChargeMode
        {

            get { return _workingChargeMode; }
            set
            {
                _workingChargeMode = value;
                RaisePropertyChanged(() => WorkingChargeMode);
            }

        }

        public BatteryChargeModeModifyFlag BatteryChargeModeModifyState
        {
            get { return _batteryChargeModeModifyState; }
            set
            {
                _batteryChargeModeModifyState = value;
                RaisePropertyChanged(() => BatteryChargeModeModifyState);
            }
        }

        public ObservableCollection<SelectionItem<BatteryChargeModeOption, BatteryChargeMode>> AvailableChargeModes
            {
            get { return _availableChargeModes; }
            set
                {
                _availableChargeModes = value;
                RaisePropertyChanged(() => AvailableChargeModes);
                }
            }
        private CustomChargeModeParameters _customChargeModeValue;
        public CustomChargeModeParameters CustomChargeModeValue
            {
            get { return _customChargeModeValue; }
            set
                {
                _customChargeModeValue = value;
                RaisePropertyChanged(() => CustomChargeModeValue);
                }
            }

       
        /// <summary>
        /// The dialog's editable copy of CustomChargeModeValue, rebuilt by
        /// InitWorkingChargeModeValues each time the dialog opens.
        /// </summary>
        private CustomChargeModeParameters _WorkingCustomChargeModeValue;
        public CustomChargeModeParameters WorkingCustomChargeModeValue
        {
            get { return _WorkingCustomChargeModeValue;}
            set
            {
                _WorkingCustomChargeModeValue = value;
                RaisePropertyChanged(() => WorkingCustomChargeModeValue);
            }
        }


        public BatteryConnection Connection
            {
            get { return _connection; }
            set
                {
                _connection = value;
                RaisePropertyChanged(() => Connection);
                }
            }

        public BatteryType BatteryType
            {
            get { return _batteryType; }
            set
                {
                _batteryType = value;
                RaisePropertyChanged(() => BatteryType);
                }
            }

        public bool IsTorritix
            {
            get { return _isTorritix; }
            set
                {
                _isTorritix = value;
                RaisePropertyChanged(() => IsTorritix);
                }
            }

        

        /// <summary>
        /// A null or empty value is replaced with the localized unknown text before the change is
        /// raised, so bindings never see an empty manufacturer. SerialNumber and PiecePartId below
        /// follow the same rule.
        /// </summary>
        public string Manufacturer
            {
            get { return _manufacturer; }
            set
                {
                _manufacturer = value;

                if (string.IsNullOrEmpty(_manufacturer))
                    {
                    _manufacturer = (string)Application.Current.FindResource("localValueUnknown");
                    }

                RaisePropertyChanged(() => Manufacturer);
                }
            }

        public string SerialNumber
            {
            get { return _serialNumber; }
            set
                {
                _serialNumber = value;

                if (string.IsNullOrEmpty(_serialNumber))
                    {
                    _serialNumber = (string)Application.Current.FindResource("localValueUnknown");
                    }

                RaisePropertyChanged(() => SerialNumber);
                }
            }

        public string PiecePartId
            {
            get { return _piecePartId; }
            set
                {
                _piecePartId = value;

                if (string.IsNullOrEmpty(_piecePartId))
                    {
                    _piecePartId = (string)Application.Current.FindResource("localValueUnknown");
                    }

                RaisePropertyChanged(() => PiecePartId);
                }
            }

        public bool IsNewInstancePending
            {
            get { return _isNewInstancePending; }
            set
                {
                _isNewInstancePending = value;
                RaisePropertyChanged(() => IsNewInstancePending);
                }
            }

        public bool IsShowMoreInfo
        {
            get { return _isShowMoreInfo; }
            set
            {
                _isShowMoreInfo = value;
                RaisePropertyChanged(() => IsShowMoreInfo);
            }
        }


        /// <summary>
        /// Raises change notifications for these properties without altering any values, so bound
        /// views re-read them. BatteryLabel, the working values and the custom parameters are not
        /// included.
        /// </summary>
        internal void RefreshAll()
            {
            RaisePropertyChanged(() => BatteryChargeModeModifyState);
            RaisePropertyChanged(() => BatteryType);
            RaisePropertyChanged(() => Charge);
            RaisePropertyChanged(() => ChargeMode);
            RaisePropertyChanged(() => Connection);
            RaisePropertyChanged(() => Health);
            RaisePropertyChanged(() => Id);
            RaisePropertyChanged(() => IsCharging);
            RaisePropertyChanged(() => IsTorritix);
            RaisePropertyChanged(() => IsNewInstancePending);
            RaisePropertyChanged(() => Manufacturer);
            RaisePropertyChanged(() => PiecePartId);
            RaisePropertyChanged(() => SerialNumber);
            RaisePropertyChanged(() => SupportedInfoFeatures);
            }

        /// <summary>
        /// A command that launches the battery settings view
        /// </summary>
        public ICommand LaunchBatterySettingsCommand
            {
            get
                {
                if (_launchBatterySettingsCmd == null)
                    {
                    // Each command is created on first read and then reused, so every binding
                    // shares one instance.
                    _launchBatterySettingsCmd = new DelegateCommand<Torritix_Window>(DoLaunchBatterySettings, null);
                    }
                return _launchBatterySettingsCmd;
                }
            }

        /// <summary>
        /// A command that saves the selected battery charge mode
        /// </summary>
        public ICommand SaveChargeModeCommand
            {
            get
                {
                if (_SaveChargeModeCommand == null)
                    {
                    _SaveChargeModeCommand = new DelegateCommand<Torritix_Window>(DoSaveChargeMode, CanSaveChargeMode);
                    }
                return _SaveChargeModeCommand;
                }
            }

        /// <summary>
        /// A command that cancels changes to the battery charge mode
        /// </summary>
        public ICommand CancelChargeModeChangesCommand
            {
            get
                {
                if (_cancelChargeModeChangesCmd == null)
                    {
                    _cancelChargeModeChangesCmd = new DelegateCommand<Torritix_Window>(DoCancelChargeModeChanges, CanCancelChargeModeChanges);
                    }
                return _cancelChargeModeChangesCmd;
                }
            }

        /// <summary>
        /// A command that shows more battery info
        /// </summary>
        public ICommand ShowMoreInfoCommand
        {
            get
            {
                if (_showMoreInfoCmd == null)
                {
                    _showMoreInfoCmd = new DelegateCommand(DoShowMoreInfo, null);
                }
                return _showMoreInfoCmd;
            }
        }

        /// <summary>
        /// A command that shows less battery info
        /// </summary>
        public ICommand ShowLessInfoCommand
        {
            get
            {
                if (_showLessInfoCmd == null)
                {
                    _showLessInfoCmd = new DelegateCommand(DoShowLessInfo, null);
                }
                return _showLessInfoCmd;
            }
        }

        /// <summary>
        /// Nothing happens without an owner window. The view's DataContext is this same instance,
        /// so the dialog binds to the working properties here.
        /// </summary>
        private void DoLaunchBatterySettings(Torritix_Window owner)
            {
            if (owner != null)
                {
                BatterySettingsView view = new BatterySettingsView();
                view.DataContext = this;

                owner.ShadeDown();
                // The working values are copied before ShowDialog, so the dialog opens on the
                // saved mode and limits, not on edits left over from a cancelled session.
                InitWorkingChargeModeValues();

                view.ShowDialog(owner);
                }

            }

        private void DoSaveChargeMode(Torritix_Window dialog)
            {

            // Working values are applied first, so ChargeMode and CustomChargeModeValue now hold
            // what the dialog edited before the option is looked up.
            if (_info != null && _availableChargeModes != null)
                {
                ApplyWorkingChargeModeValues();
                // If no available option has the chosen value, the method returns here and the
                // dialog stays open.
                SelectionItem<BatteryChargeModeOption, BatteryChargeMode> selectedOption = AvailableChargeModes.FirstOrDefault(option => option.Value == this.ChargeMode);
                if (selectedOption == null)
                    {
                    return;
                    }

                if (selectedOption.Item.Value == BatteryChargeMode.Custom)
                    {
                    CustomChargeModeOption customMode = (CustomChargeModeOption) selectedOption.Item;

                    // Example: if the option holds start 40 and stop 80, a new pair of 85 and 95
                    // writes stop first, passing through 40 and 95. A new pair of 20 and 30 writes
                    // start first, passing through 20 and 80. Either way start stays below stop in
                    // between.
                    try
                        {
                        //values can be distorted by a spin box if the stop value is moved to a position greater than the start
                        if (CustomChargeModeValue.Start > customMode.Start)
                            {
                            //stop needs to be saved to the battery firt
                            customMode.Stop = Convert.ToInt16(CustomChargeModeValue.Stop);
                            // Convert.ToInt16 rounds a fractional double to the nearest whole
                            // number and throws OverflowException outside the short range. Such an
                            // error is reported and the save below still runs.
                            customMode.Start = Convert.ToInt16(CustomChargeModeValue.Start);
                            }

                        else
                            {
                            customMode.Start = Convert.ToInt16(CustomChargeModeValue.Start);
                            customMode.Stop = Convert.ToInt16(CustomChargeModeValue.Stop);
                            }
                        }
                    catch (Exception ex)
                        {
                        App.ProcessError(ex, "GUI-BVM8");
                        }

                    }

                try
                    {
                    // The option object, with any custom start and stop just written to it, is
                    // handed to BatteryInfo for saving.
                    _info.SaveBatteryChargeMode(selectedOption.Item, true);

                    // reflect the newly saved charge mode in the UI
                    this.ChargeMode = _info.ChargeMode.Value;

                    // For a custom mode, the saved start and stop are read back into
                    // CustomChargeModeValue, which runs its clamping setters again.
                    if (ChargeMode == BatteryChargeMode.Custom)
                        {
                        CustomChargeModeOption customMode = (CustomChargeModeOption) _info.ChargeMode;
                        CustomChargeModeValue.Start = customMode.Start;
                        CustomChargeModeValue.Stop = customMode.Stop;
                        }
                    }

                catch (Exception ex)
                    {
                    App.ProcessError(ex, "GUI-BVM5");
                    }
                }

            // The dialog closes with a true result even when _info is null or saving failed, since
            // those errors are only reported.
            if (dialog != null)
                {
                dialog.DialogResult = true;
                dialog.Close();
                }
            }

        /// <summary>
        /// Enables Save only when a battery is present and WorkingChargeMode is not Unknown and
        /// matches one of the available options. Any exception, such as a null
        /// AvailableChargeModes, is reported and disables Save.
        /// </summary>
        private bool CanSaveChargeMode(Torritix_Window dialog)
            {
            bool isValid = false;

            try
                {
                if (_info == null)
                    {
                    return isValid;
                    }

                if (this.WorkingChargeMode == BatteryChargeMode.Unknown)
                    {
                    //"unknown" means custom dialog has been opened but no new selection has been yet made
                    return isValid;
                    }

                SelectionItem<BatteryChargeModeOption, BatteryChargeMode> selectedOption = AvailableChargeModes.FirstOrDefault(option => option.Value == this.WorkingChargeMode);
                if (selectedOption == null)
                    {
                    //no charge mode selected. Cannot save option.
                    return isValid;
                    }

                isValid = true;
                }

            catch (Exception ex)
                {
                App.ProcessError(AppErrorType.Error, ex, "GUI-BVM6", false);
                }
            return isValid;
            }

        /// <summary>
        /// Closing with a false result is all cancelling does. The working values are left as they
        /// are and are overwritten on the next launch.
        /// </summary>
        private void DoCancelChargeModeChanges(Torritix_Window dialog)
            {
            if (dialog != null)
                {
                dialog.DialogResult = false;
                dialog.Close();
                }
            }

        private bool CanCancelChargeModeChanges(Torritix_Window dialog)
            {
            return true;
            }


        /// <summary>
        /// With no custom mode defined, CustomChargeModeValue is null and the working copy keeps
        /// whatever it held before.
        /// </summary>
        private void InitWorkingChargeModeValues()
            {
            this.WorkingChargeMode = ChargeMode;
            if(CustomChargeModeValue != null)
                {
                // a copy, so edits that are cancelled leave the saved values alone
                this.WorkingCustomChargeModeValue = new CustomChargeModeParameters()
                    {
                    DeadBand = CustomChargeModeValue.DeadBand,
                    MinValue = CustomChargeModeValue.MinValue,
                    MaxValue = CustomChargeModeValue.MaxValue,
                    Start = CustomChargeModeValue.Start,
                    Stop = CustomChargeModeValue.Stop
                    };
                }
            }

        /// <summary>
        /// The working object itself is assigned rather than copied, so after a save both
        /// properties refer to one instance until the next launch makes a new copy.
        /// </summary>
        private void ApplyWorkingChargeModeValues()
            {
            this.ChargeMode = WorkingChargeMode;
            if (WorkingCustomChargeModeValue != null)
                {
                this.CustomChargeModeValue = WorkingCustomChargeModeValue;
                }
            }

        /// <summary>
        /// Returns true only when charge level, charging state or adapter state differs from the
        /// current values. All three are then overwritten together. Example: a charge of 50 and a
        /// new reading of 51 sets all three and returns true, while equal readings return false and
        /// raise nothing.
        /// </summary>
        public bool UpdateChargeValues(bool IsSystemPluggedIn)
            {
            bool areValuesUpdated = false;

            if (this._info != null)
                {
                try
                    {
                    // Reading _info.ChargeLevel and IsCharging may throw. Such errors are reported
                    // and the method returns false.
                    if (this.Charge != _info.ChargeLevel ||
                        this.IsCharging != _info.IsCharging ||
                        this.IsPowerAdapterConnected != IsSystemPluggedIn)
                        {
                        this.Charge = _info.ChargeLevel;
                        this.IsCharging = _info.IsCharging;
                        this.IsPowerAdapterConnected = IsSystemPluggedIn;
                        areValuesUpdated = true;
                        }
                    }
                catch (Exception ex)
                    {
                    App.ProcessError(AppErrorType.Error, ex, "GUI-BVM7", false);
                    }

                }

            return areValuesUpdated;
            }

        private void DoShowMoreInfo()
            {
                IsShowMoreInfo = true;
            }

        private void DoShowLessInfo()
            {
                IsShowMoreInfo = false;
            }
        }

    // temporary class to allow binding to the custom charge mode options values from the view
    public class CustomChargeModeParameters : ViewModel
        {
        /// <summary>
        /// Start and stop begin at 0, as does the minimum. MaxValue and DeadBand default to 10 and
        /// 1 until set.
        /// </summary>
        private double _start;
        private double _stop;
        private double _minValue;
        /// <summary>
        /// Each setter stores the value, runs its check and then raises the change. Any correction
        /// made by the check goes through the setter again, so nested checks and notifications fire
        /// before the outer notification.
        /// </summary>
        public double Start
            {
            get { return _start; }
            set
                {
                _start = value;
                StartChanged();
                RaisePropertyChanged(() => Start);
                }
            }

        public double Stop
            {
            get { return _stop; }
            set
                {
                _stop = value;
                StopChanged();
                RaisePropertyChanged(() => Stop);
                }
            }

        public double MinValue
            {
            get { return _minValue; }
            set
                {
                _minValue = value;
                RaisePropertyChanged(() => MinValue);
                }
            }
        private double _maxValue = 10;
        public double MaxValue
            {
            get { return _maxValue; }
            set
                {
                _maxValue = value;
                RaisePropertyChanged(() => MaxValue);
                }
            }
        private double _deadBand = 1;
        public double DeadBand
            {
            get { return _deadBand; }
            set
                {
                _deadBand = value;
                RaisePropertyChanged(() => DeadBand);
                }
            }

        private string _errorMessage = string.Empty;
        public string ErrorMessage
            {
            get { return _errorMessage; }
            set
                {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
                }
            }

        /// <summary>
        /// The error message is cleared first, so only the last correction's message remains.
        /// Nested setter calls clear it again before the outer call writes its own message.
        /// </summary>
        protected void StartChanged()
            {
            ErrorMessage = string.Empty;
            // Example: with a minimum of 20, setting Start to 10 sets it to 20 and reports the
            // minimum.
            if (_start < _minValue)
                {
                Start = _minValue;
                ErrorMessage = string.Format(Application.Current.FindResource("localStartTooLow") as string, _minValue);
                }

            // Pushes Stop up to keep at least the dead band above Start, unless Stop is already at
            // the maximum. Example: with Stop at 8 and a dead band of 1, Start 7.5 gives Stop 8.5.
            // That set runs StopChanged, which finds nothing to fix.
            if (_start + _deadBand > _stop && _stop != _maxValue)
                {
                Stop = _start + _deadBand;
                ErrorMessage = string.Format(Application.Current.FindResource("localDeadbandToSmall") as string, _deadBand);
                }

            // When Stop sits at the maximum, Start is pulled down instead. Example: with a maximum
            // of 10, Stop at 10 and a dead band of 1, Start 9.5 becomes 9, and the message reports
            // 9.
            if (_stop == _maxValue && _start > _stop - _deadBand)
                {
                Start = _stop - _deadBand;
                ErrorMessage = string.Format(Application.Current.FindResource("localStartTooHigh") as string, _stop - _deadBand);
                }
            }

        /// <summary>
        /// Mirrors StartChanged: it clamps to the maximum, then keeps the dead band by moving
        /// Start, or moves Stop back up when Start is at the minimum.
        /// </summary>
        protected void StopChanged()
            {
            ErrorMessage = string.Empty;
            // Example: with a maximum of 10, setting Stop to 12 sets it to 10 and reports 10.
            if (_stop > _maxValue)
                {
                Stop = _maxValue;
                ErrorMessage = string.Format(Application.Current.FindResource("localStopTooHigh") as string, _maxValue);
                }

            // Pulls Start down to keep the dead band below Stop, unless Start is already at the
            // minimum. Example: with Start at 5 and a dead band of 1, Stop 5.5 gives Start 4.5.
            if (_stop - _deadBand < _start && _start != _minValue)
                {
                Start = _stop - _deadBand;
                ErrorMessage = string.Format(Application.Current.FindResource("localDeadbandToSmall") as string, _deadBand);
                }

            // When Start sits at the minimum, Stop is raised instead. Example: with Start at 0 and
            // a dead band of 1, Stop 0.5 becomes 1, and the message reports 1.
            if (_start == _minValue && _stop < _start + _deadBand)
                {
                Stop = _start + _deadBand;
                ErrorMessage = string.Format(Application.Current.FindResource("localStopTooLow") as string, _start + _deadBand);
                }

            }


        }
    }
