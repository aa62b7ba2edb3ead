using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

using Torritix.Clarity.MVVM;

using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// Main navigation view model
    /// </summary>
    public class MainViewModel : ViewModel
    {
        #region " Constants "


        /// <summary>
        /// Default window startup width
        /// </summary>
        private const double DEFAULT_WINDOW_WIDTH = 1060;

        /// <summary>
        /// Default window startup height
        /// </summary>
        private const double DEFAULT_WINDOW_HEIGHT = 610;

        /// <summary>
        /// Default window startup state
        /// </summary>
        private const WindowState DEFAULT_WINDOW_STATE = WindowState.Normal;

        /// <summary>
        /// Minimum allowed width of window
        /// </summary>
        private const double MIN_WINDOW_WIDTH = 750;

        /// <summary>
        /// Minimum allowed height of window
        /// </summary>
        private const double MIN_WINDOW_HEIGHT = 600;

        /// <summary>
        /// Main window registry path
        /// </summary>
        private const string REGKEY_MAIN_WINDOW = @"MainWindow\";

        /// <summary>
        /// Width of window setting key name
        /// </summary>
        private const string REGVAL_WIDTH = REGKEY_MAIN_WINDOW + @"Width";

        /// <summary>
        /// Height of window setting key name
        /// </summary>
        private const string REGVAL_HEIGHT = REGKEY_MAIN_WINDOW + @"Height";

        /// <summary>
        /// Maximize/Resotre state of window setting key name
        /// </summary>
        private const string REGVAL_WINDOW_STATE = REGKEY_MAIN_WINDOW + @"WindowState";


        #endregion " Constants "


        /// <summary>
        /// Information provider for fetching battery information
        /// </summary>
        private BatteryInfoProvider _batteryInfoProvider;

        /// <summary>
        /// Information provider for main window status links
        /// </summary>
        private LinksProvider _linksProvider;

        /// <summary>
        /// Navigation bar setup
        /// </summary>
        private NavigationViewModel _navigation;

        /// <summary>
        /// Battery View Data
        /// </summary>
        private static BatteryInfoViewModel __batteryInfo;

        /// <summary>
        /// Advanced Charge view data
        /// </summary>
        private static AdvancedChargeViewModel __advancedCharge;

        /// <summary>
        /// PeakShift view data
        /// </summary>
        private static PeakShiftViewModel __peakShift;

        /// <summary>
        /// Thermal Management view data
        /// </summary>
        private static ThermalManagementViewModel __thermalManagement;

        /// <summary>
        /// Battery Extender view data
        /// </summary>
        private static BatteryExtenderViewModel __batteryExtender;

        /// <summary>
        /// Alerts view data
        /// </summary>
        private static AlertsViewModel __alerts;

        /// <summary>
        /// Keep track of window state
        /// </summary>
        private WindowState _winState;

        /// <summary>
        /// Give feedback link
        /// </summary>
        private DelegateCommand _feedbackLinkCmd;

        /// <summary>
        /// Feedback link
        /// </summary>
        private string _feedbackWebUrl;

        /// <summary>
        /// Application window width
        /// </summary>
        private double _width = DEFAULT_WINDOW_WIDTH;

        /// <summary>
        /// Application window height
        /// </summary>
        private double _height = DEFAULT_WINDOW_HEIGHT;


        /// <summary>
        /// CTOR
        /// </summary>
        public MainViewModel() : base()
        {
            RestoreLastSavedWindowSettings();
            SetupNavigation();

            try
            {
                _batteryInfoProvider = MainProvider.GetBatteryInfoProvider();
                _linksProvider = MainProvider.GetLinksProvider();
            }
            catch (Exception ex)
            {
                App.ProcessError(
                    AppErrorType.StartupFatalError, 
                    ex, 
                    "GUI-MVM1", 
                    false
                );
            }
        }


        #region " Properties "


        /// <summary>
        /// Gets the navigation setup
        /// </summary>
        public NavigationViewModel Navigation
        {
            get
            {
                return _navigation;
            }
            private set
            {
                _navigation = value;
                RaisePropertyChanged(() => Navigation);
            }
        }

        /// <summary>
        /// Setup the navigation menu
        /// </summary>
        private void SetupNavigation()
        {
            if (Navigation == null)
            {
                List<NavigationItemType> items = new List<NavigationItemType>();
                items.Add(NavigationItemType.BatteryInformation);

                if (!UpdateRequired)
                {
                    if (MainProvider.IsFeatureSupported(PowerManagerFeatures.AdvancedCharge) && MainProvider.IsFeatureEnabled(PowerManagerFeatures.AdvancedCharge))
                        items.Add(NavigationItemType.AdvancedCharge);

                    if (MainProvider.IsFeatureSupported(PowerManagerFeatures.PeakShift) && MainProvider.IsFeatureEnabled(PowerManagerFeatures.PeakShift))
                        items.Add(NavigationItemType.PeakShift);

                    if (MainProvider.IsFeatureSupported(PowerManagerFeatures.ThermalManagement) && MainProvider.IsFeatureEnabled(PowerManagerFeatures.ThermalManagement))
                        items.Add(NavigationItemType.ThermalManagement);

                    if (MainProvider.IsFeatureSupported(PowerManagerFeatures.BatteryExtender) && MainProvider.IsFeatureEnabled(PowerManagerFeatures.BatteryExtender))
                        items.Add(NavigationItemType.BatteryExtender);

                    if (MainProvider.IsFeatureSupported(PowerManagerFeatures.Alerts) && MainProvider.IsFeatureEnabled(PowerManagerFeatures.Alerts))
                        items.Add(NavigationItemType.Alerts);
                }

                Navigation = new NavigationViewModel(items);
            }
        }

        /// <summary>
        /// Read the last settings of the window
        /// </summary>
        private void RestoreLastSavedWindowSettings()
        {
            WindowState winState = App.ReadSetting(REGVAL_WINDOW_STATE, DEFAULT_WINDOW_STATE);
            switch (winState)
            {
                case WindowState.Maximized:
                    WindowState = WindowState.Maximized;
                    break;
                case WindowState.Normal:
                    WindowState = WindowState.Normal;
                    WindowWidth = App.ReadSetting(REGVAL_WIDTH, DEFAULT_WINDOW_WIDTH);
                    WindowHeight = App.ReadSetting(REGVAL_HEIGHT, DEFAULT_WINDOW_HEIGHT);
                    break;
                default:
                    WindowState = WindowState.Normal;
                    break;
            }

            if (WindowWidth < MinWidth)
                WindowWidth = MinWidth;

            if (WindowHeight < MinHeight)
                WindowHeight = MinHeight;
        }


        /// <summary>
        /// Gets the single instance of the battery info view model
        /// </summary>
        public static BatteryInfoViewModel BatteryInfo
        {
            get
            {
                if (__batteryInfo == null)
                    __batteryInfo = new BatteryInfoViewModel();

                return __batteryInfo;
            }
        }

        /// <summary>
        /// Gets the single instance of the advanced charge view model
        /// </summary>
        public static AdvancedChargeViewModel AdvancedCharge
        {
            get
            {
                if (__advancedCharge == null)
                    __advancedCharge = new AdvancedChargeViewModel();

                return __advancedCharge;
            }
        }

        /// <summary>
        /// Gets the single instance of the peak shift view model
        /// </summary>
        public static PeakShiftViewModel PeakShift
        {
            get
            {
                if (__peakShift == null)
                    __peakShift = new PeakShiftViewModel();

                return __peakShift;
            }
        }

        /// <summary>
        /// Gets the single instance of the thermal management view model
        /// </summary>
        public static ThermalManagementViewModel ThermalManagement
        {
            get
            {
                if (__thermalManagement == null)
                    __thermalManagement = new ThermalManagementViewModel();

                return __thermalManagement;
            }
        }

        /// <summary>
        /// Gets the single instance of the battery extender view model
        /// </summary>
        public static BatteryExtenderViewModel BatteryExtender
        {
            get
            {
                if (__batteryExtender == null)
                    __batteryExtender = new BatteryExtenderViewModel();

                return __batteryExtender;
            }
        }

        /// <summary>
        /// Gets the single instance of the alerts view model
        /// </summary>
        public static AlertsViewModel Alerts
        {
            get
            {
                if (__alerts == null)
                    __alerts = new AlertsViewModel();

                return __alerts;
            }
        }

        /// <summary>
        /// Initialize all view models
        /// </summary>
        public static void InitializeViewModels()
        {
            if (MainProvider.IsFeatureSupported(PowerManagerFeatures.BatteryInformation) && MainProvider.IsFeatureEnabled(PowerManagerFeatures.BatteryInformation))
                BatteryInfo.Initialize(true);

            if (MainProvider.IsFeatureSupported(PowerManagerFeatures.AdvancedCharge) && MainProvider.IsFeatureEnabled(PowerManagerFeatures.AdvancedCharge))
                AdvancedCharge.Initialize();

            if (MainProvider.IsFeatureSupported(PowerManagerFeatures.PeakShift) && MainProvider.IsFeatureEnabled(PowerManagerFeatures.PeakShift))
                PeakShift.Initialize();

            if (MainProvider.IsFeatureSupported(PowerManagerFeatures.ThermalManagement) && MainProvider.IsFeatureEnabled(PowerManagerFeatures.ThermalManagement))
                ThermalManagement.Initialize();

            if (MainProvider.IsFeatureSupported(PowerManagerFeatures.BatteryExtender))
            {
                if (MainProvider.IsFeatureEnabled(PowerManagerFeatures.BatteryExtender))
                    BatteryExtender.Initialize();
                else
                {
                    try
                    {
                        // Check if Battery Extender Mode is currently active and Battery Extender feature has been disabled.
                        BatteryExtenderProvider beProvider = MainProvider.GetBatteryExtenderProvider(true, false);
                        if (beProvider.IsActive == true)
                        {
                            // If Battery Extender Mode is currently Active send a turn off request to BIOS.
                            beProvider.TurnOnOrOffBatteryExtenderMode(
                                    BatteryExtenderActionType.TurnOffBatteryExtender, 
                                    addToQueue: false, 
                                    clearQueue: false, 
                                    actionAfterWork: null);
                        }
                    }
                    catch(Exception exc)
                    {
                        App.ProcessError(exc, "GUI-MVM8");
                    }
                }
            }

            if (MainProvider.IsFeatureSupported(PowerManagerFeatures.Alerts) && MainProvider.IsFeatureEnabled(PowerManagerFeatures.Alerts))
                Alerts.Initialize();
        }

        /// <summary>
        /// Gets the version of the application
        /// </summary>
        public string Version
        {
            get
            {
                Version ver = Assembly.GetExecutingAssembly().GetName().Version;
                return string.Format("v {0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);
            }
        }

        /// <summary>
        /// Gets the minimum window width for the settings window
        /// </summary>
        public double MinWidth
        {
            get { return MIN_WINDOW_WIDTH; }
        }

        /// <summary>
        /// Gets or sets the window width (horizontal)
        /// </summary>
        public double WindowWidth
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
                RaisePropertyChanged(() => WindowWidth);

                if ((WindowState == WindowState.Normal) && (value >= MinWidth))
                    App.SaveSetting<double>(REGVAL_WIDTH, value);
            }
        }

        /// <summary>
        /// Gets the minimum window height fo the settings window
        /// </summary>
        public double MinHeight
        {
            get { return MIN_WINDOW_HEIGHT; }
        }


        /// <summary>
        /// Gets or sets the window height (vertical)
        /// </summary>
        public double WindowHeight
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                RaisePropertyChanged(() => WindowHeight);

                if ((WindowState == WindowState.Normal) && (value >= MinHeight))
                    App.SaveSetting<double>(REGVAL_HEIGHT, value);
            }
        }

        /// <summary>
        /// Gets or sets the window state(normal/maximized)
        /// </summary>
        public WindowState WindowState
        {
            get
            {
                return _winState;
            }
            set
            {
                _winState = value;
                RaisePropertyChanged(() => WindowState);
                App.SaveSetting<WindowState>(REGVAL_WINDOW_STATE, value);
            }
        }


        /// <summary>
        /// Gets whether or not the Service requires updating.
        /// </summary>
        public bool UpdateRequired
        {
            get
            {
                return !ServiceUpdateProvider.Instance.CheckServiceVersion();
            }
        }

        #endregion " Properties "

        #region " Give Feedback "

        /// <summary>
        /// Gets whether or not the 'Give Feedback' link is to be visible
        /// </summary>
        public bool ShowFeedback
        {
            get
            {
                bool showFeedback = true;

                if ((!_linksProvider.IsProductFeedbackLinkVisible) || App.IsOEM)
                    showFeedback = false;

                return showFeedback;
            }
        }


        /// <summary>
        /// Gets the 'Give Feedback' command
        /// </summary>
        public ICommand FeedbackCommand
        {
            get
            {
                if (_feedbackLinkCmd == null)
                    _feedbackLinkCmd = new DelegateCommand(DoLaunchFeedback);

                return _feedbackLinkCmd;
            }
        }

        /// <summary>
        /// Perform the 'Give Feedback' action
        /// </summary>
        private void DoLaunchFeedback()
        {
            if (string.IsNullOrEmpty(_feedbackWebUrl))
            {
                try
                {
                    _feedbackWebUrl = _linksProvider.GetFeedbackWebUrl(
                        App.LoadResource<string>("localHeaderTitle"),
                        App.LoadResource<int>("localFeedbackLanguageId")
                    );
                }
                catch (Exception exc)
                {
                    App.ProcessError(exc, "GUI-MVM6");
                    return;
                }
            }

            try
            {
                Process.Start(_feedbackWebUrl);
            }
            catch (Exception exc)
            {
                // This method is run by a UI event and the Mediator mechanism used to 
                // send the error back to the SERVICE has no mechanism to catch exceptions 
                // returned from SERVICE event handlers.  Therefore, we need to catch,
                // handle and report error here.
                exc.Data.Add("URL", _feedbackWebUrl);
                App.ProcessError(exc, "GUI-MVM7");
            }
        }
        #endregion " Give Feedback "
    }
}
