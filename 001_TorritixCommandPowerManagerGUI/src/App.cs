/*
 * The application object merges the style dictionaries, loads localized strings, and creates the
 * single-instance coordinator and an alert URI handler, all in the constructor before startup.
 * OnStartup then routes on its arguments. A toast-activated launch returns at once. No arguments,
 * or a bare link in the app's own scheme, goes through single-instance startup. Any other absolute
 * URI is given to the alert handler and the process exits. When the coordinator raises
 * ArgumentsReady, the handler creates the main window if none exists and brings it forward. Static
 * helpers read and save registry settings, look up resources, show localized alerts and log
 * errors, shutting down on fatal types.
 */
using Torritix.Asimov.FrameworkCore.RequestHandler;
using Torritix.Asimov.FrameworkCore.Shell;
using Torritix.Clarity.Controls;
using Torritix.CommandPowerManager.Common;
using Torritix.CommandPowerManager.GUI.Toast;
using Torritix.CommandPowerManager.GUI.ViewModels;
using Torritix.CommandPowerManager.Objects;
using Torritix.CommandPowerManager.Utilities;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
namespace Torritix.CommandPowerManager.GUI
{
    public partial class App : Application
    {
        #region Private constants
        /// <summary>
        /// Takes only the build number of the entry assembly, so build 42 gives "1.0.42". The
        /// constructor parses it into clientVersion.
        /// </summary>
        private readonly string CLIENT_VERSION = $"1.0.{Assembly.GetEntryAssembly().GetName().Version.Build}";
        private readonly string MIN_COM_SERVICE_VERSION = "1.0.0";
        /// <summary>
        /// The Global prefix makes the mutex name visible across sessions, and the current user's
        /// SID makes it differ per user.
        /// </summary>
        private readonly string PROCESS_START_MUTEX_NAME = $@"Global\DPM-{WindowsIdentity.GetCurrent().User.ToString()}";
        /// <summary>
        /// Passed to every RegistryEx call. It stays false until the constructor sets it, so the
        /// registry reads made while localization loads use false.
        /// </summary>
        private static bool _UseInterop = false;
        private const uint SW_RESTORE = 9;
        private readonly Version clientVersion;
        private readonly Version minSupportComServiceVersion;
        #endregion

        #region Private members
        /// <summary>
        /// Created in the constructor, but its Startup is only called from OnStartup.
        /// </summary>
        private readonly SingleInstance _SingleInstance;
        /// <summary>
        /// Bound in the constructor to the alert host name. OnStartup hands it every
        /// single-argument absolute URI that is not a bare launch link.
        /// </summary>
        private readonly UriHandler _ToastHandler;
        #endregion

        #region Constructor
        /// <summary>
        /// The order matters. Dictionaries and localization must be merged before the FindResource
        /// calls below, or those calls throw for missing keys.
        /// </summary>
        public App()
        {
            Resources = new ResourceDictionary();
            // In WPF, later merged dictionaries win on lookup, so Global.xaml overrides the
            // Clarity library, and the localized strings added afterwards override both.
            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("/Clarity;component/ResourceLibrary.xaml", UriKind.Relative) });
            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("/Resources/Styles/Global.xaml", UriKind.Relative) });

            if (IsDPM)
            {
                Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("/Resources/Styles/DPM/Default.xaml", UriKind.Relative) });
            }

            // Runs before _UseInterop is set, so every registry read it makes passes false.
            SetupLocalization();
            _UseInterop = true;
            // The session-aware id is computed once here. Each session's id carries its own
            // session number, such as "DPM-1".
            _SingleInstance = new SingleInstance(PROCESS_START_MUTEX_NAME, SessionAwareId);
            _SingleInstance.ArgumentsReady += SingleInstance_ArgumentsReady;
            _ToastHandler = new UriHandler();
            _ToastHandler.AddBinding(ALERT_HOST_NAME, new ToastPathHandlerFactory());

            // FindResource throws if a key is missing, while "as" yields null if the resource is
            // not of the expected type.
            Torritix_MessageBox.DefaultTitle = FindResource("localApplicationTitle") as string;
            Torritix_MessageBox.DefaultIcon = FindResource("productIcon") as ImageSource;
            Torritix_MessageBox.OkText = FindResource("localOKButton") as string;
            Torritix_MessageBox.CancelText = FindResource("localCancelButton") as string;
            Torritix_MessageBox.YesText = FindResource("localYesButton") as string;
            Torritix_MessageBox.NoText = FindResource("localNoButton") as string;

            // Version throws on a malformed string, so both constants must stay in
            // major.minor[.build] form.
            clientVersion = new Version(CLIENT_VERSION);
            minSupportComServiceVersion = new Version(MIN_COM_SERVICE_VERSION);
        }

        /// <summary>
        /// Invoke is synchronous, so the thread that raises the event waits until the window work
        /// on the UI thread finishes.
        /// </summary>
        private void SingleInstance_ArgumentsReady(object sender, ArgumentsReadyEventArgs e)
        {
            //This event will not get triggered until the single instance pieces are initialized in the App OnStartup.
            Current.Dispatcher.Invoke(() =>
            {
                // The window is created only once. Later activations only bring the existing one
                // forward.
                if (Current.MainWindow == null)
                {
                    LaunchMainWindow();
                }
                SetMainWindowToForeground();
            });
        }

        private static void SetMainWindowToForeground()
        {
            // The type check also rules out null, and it skips any other window that is the
            // current MainWindow.
            if (Current.MainWindow != null && Current.MainWindow is MainWindow)
            {
                if (Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    // Uses the Win32 ShowWindow restore command on the window handle to
                    // un-minimize it.
                    ShowWindow(
                        new WindowInteropHelper(Current.MainWindow).Handle,
                        SW_RESTORE
                    );
                }
                Current.MainWindow.Activate();
                // Setting Topmost to true and then false lifts the window above the others without
                // leaving it pinned on top.
                Current.MainWindow.Topmost = true;
                Current.MainWindow.Show();
                Current.MainWindow.Focus();
                Current.MainWindow.Topmost = false;
            }
        }

        [DllImport("user32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, uint nCmdShow);
        #endregion

        #region Static properties
        /// <summary>
        /// Fixed values, so every brand branch that tests IsOEM and IsDPM takes the DPM path.
        /// </summary>
        public static bool IsDPM
        {
            get { return true; }
        }
        public static bool IsOEM
        {
            get { return false; }
        }
        /// <summary>
        /// Assigned at the end of SetupLocalization with the full tag when one is known, for
        /// example "de-DE".
        /// </summary>
        public static string Language { get; private set; }
        public static string ExeName { get { return Path.GetFileNameWithoutExtension(ExePath); } }
        public static string ExePath
        {
            get
            {
                using (Process currentProc = Process.GetCurrentProcess())
                {
                    // A new Process handle is queried on each access. Removing ".vshost" turns
                    // "App.vshost.exe" into "App.exe".
                    return currentProc.MainModule.FileName.Replace(".vshost", string.Empty);
                }
            }
        }
        public static string ExeDirectory
        {
            get
            {
                return Path.GetDirectoryName(ExePath);
            }
        }
        #endregion

        #region Instance properties
        private string SessionAwareId
        {
            get
            {
                using (Process p = Process.GetCurrentProcess())
                {
                    return $"DPM-{p.SessionId.ToString()}";
                }
            }
        }
        #endregion

        #region Protocol constants
        /// <summary>
        /// Host name that the alert handler binding in the constructor is keyed on.
        /// </summary>
        private const string ALERT_HOST_NAME = "alerthandler";
        /// <summary>
        /// Compared case-insensitively with the URI scheme in OnStartup.
        /// </summary>
        private const string APP_LAUNCH_PROTOCOL = "torritix.powersettings";
        #endregion

        #region Public events
        /// <summary>
        /// Public static delegate fields rather than events. OnShutdown is invoked from OnExit
        /// after base handling.
        /// </summary>
        public static EventHandler<EventArgs> OnShutdown;
        public static EventHandler<Utility.EventArgs<NavigationItemType>> OnPageNavigation;
        #endregion

        /// <summary>
        /// Returns true only for Success. The three known failures return false. An unknown value
        /// throws inside the try, is logged and also yields false.
        /// </summary>
        private static bool HandleStartUpEvent(StartupResult startupResult, Application application)
        {
            var shouldStartUp = false;
            try
            {
                switch (startupResult)
                {
                    case StartupResult.Success:
                        shouldStartUp = true;
                        break;
                    case StartupResult.MutexCreationError:
                    case StartupResult.SingleInstanceAlreadyStarted:
                    case StartupResult.IPCChannelCreationError:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(startupResult));
                }
            }
            catch (Exception ex)
            {
                Logger.TryWriteLogText($"Error Occurred.", ex, "GUI-APP2");
            }
            return shouldStartUp;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Registration happens before any argument check, so it also runs for toast-activated
            // launches.
            ToastNotificationDesktopManager.Register<AlertsToastActivator>("TorritixCommandPowerManagerGUI.AlnoBex");

            // Returns without single-instance startup and without shutting down.
            if (e.Args.Contains(ToastNotificationDesktopManager.TOAST_ACTIVATED_LAUNCH_ARG))
            {
                return;
            }
            else
            {
                // A plain launch with no arguments goes through single-instance startup.
                if (e.Args.Length == 0)
                {
                    var startupResult = _SingleInstance.Startup(e.Args);
                    if (!HandleStartUpEvent(startupResult, Application.Current))
                    {
                        // The process exit code is the integer value of the failed StartupResult.
                        Application.Current.Shutdown((int)startupResult);
                        return;
                    }
                }
                else if (e.Args.Length == 1)
                {
                    if (Uri.TryCreate(e.Args[0], UriKind.Absolute, out Uri uri))
                    {
                        if (uri.Scheme.Equals(APP_LAUNCH_PROTOCOL, StringComparison.InvariantCultureIgnoreCase) && uri.Host.Length == 0)
                        {
                            var startupResult = _SingleInstance.Startup(e.Args);
                            if (!HandleStartUpEvent(startupResult, Application.Current))
                            {
                                Application.Current.Shutdown((int)startupResult);
                                return;
                            }
                            // After a successful startup the process keeps running and waits for
                            // ArgumentsReady.
                            return;
                        }
                        else
                        {
                            try
                            {
                                // Handler failures are only logged. Either way, control falls
                                // through to the shutdown below.
                                _ToastHandler.Handle(uri);
                            }
                            catch (Exception ex)
                            {
                                Logger.TryWriteLogText($"Error during startup.", ex, "GUI-APP1");
                            }
                        }
                    }
                    // Also reached when the single argument is not an absolute URI, so such a
                    // process only dispatches or discards and then exits.
                    Application.Current.Shutdown();
                    return;
                }
                else
                {
                    // Two or more arguments are not supported and end the process at once.
                    Application.Current.Shutdown();
                    return;
                }
            }
        }

        /// <summary>
        /// Show(true) lets WPF close the splash automatically once the application has loaded.
        /// </summary>
        public void LaunchMainWindow()
        {
            SplashScreen splash = null;
            // splash screen image loading
            if (IsOEM)
            {
                splash = new SplashScreen(".\\Resources\\Images\\OEM\\splash.png");
            }
            else if (IsDPM)
            {
                splash = new SplashScreen(".\\Resources\\Images\\Torritix\\splash_DPM.png");
            }
            else
            {
                splash = new SplashScreen(".\\Resources\\Images\\Torritix\\splash.png");
            }

            if (splash != null)
            {
                splash.Show(true);
            }
            // Must run before MainWindow is constructed, because the views take their DataContext
            // from MainViewModel's static properties in their constructors.
            MainViewModel.InitializeViewModels();

            var mainWindow = new MainWindow();
            mainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            OnShutdown?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Requires MainWindow to be set. A minimized window is restored to Normal before
        /// activation.
        /// </summary>
        public void Activate()
        {
            if (MainWindow.WindowState == WindowState.Minimized)
                MainWindow.WindowState = WindowState.Normal;
            MainWindow.Activate();
        }

        #region Initialization
        /// <summary>
        /// Loads the dictionaries in order, default first, then the short language, then the full
        /// culture, so later ones override earlier keys. With "de-DE" stored, it loads default,
        /// "de" and "de-de", and Language becomes "de-DE". With no setting and a UI culture of
        /// en-US, it loads default, "en" and "en-us".
        /// </summary>
        private void SetupLocalization()
        {
            //Never localized values will be localized from the English text
            Boolean useExternalFiles = ReadSetting("Localization\\External", false);

            TryLoadLocalization("default", useExternalFiles);

            // The path is relative to the user-interface registry root. The admin value is read
            // with a fully specified path only when this one is empty.
            string language = ReadSetting("Localization\\Language", string.Empty);
            if (string.IsNullOrEmpty(language))
            {
                //non-impersonated call to see if admin set language
                language = ReadSetting(@"HKLM\Software\Torritix\CommandPowerManager\Language", string.Empty, true);
            }

            string shortLang = string.Empty;
            if (!string.IsNullOrEmpty(language))
            {

                // Keeps only the part before the first hyphen, so "pt-BR" becomes "pt".
                shortLang = language;
                if (shortLang.Contains("-"))
                    shortLang = shortLang.Split('-')[0];
            }
            else
            {
                shortLang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            }

            TryLoadLocalization(shortLang, useExternalFiles);

            //full Culture name loc if provided
            shortLang = language;
            // The third pass uses the raw setting, or the IETF tag of the UI culture when the
            // setting is empty.
            if (string.IsNullOrEmpty(shortLang))
                shortLang = Thread.CurrentThread.CurrentUICulture.IetfLanguageTag;

            // A tag without a hyphen, such as "de", was already loaded in the second pass and is
            // skipped here.
            if (shortLang.Contains("-"))
                TryLoadLocalization(shortLang, useExternalFiles);

            Language = shortLang;

        }

        /// <summary>
        /// Tries three dictionaries per name: common strings, alerts, and brand strings. Each file
        /// is tried in its own try, so a missing or broken file is skipped silently and the others
        /// still load. Names are lowercased. With external files, the siteoforigin pack URI
        /// resolves against the application's launch location instead of embedded resources.
        /// </summary>
        private void TryLoadLocalization(string name, bool useExternalFiles = false)
        {
            //Common resources
            string uri = $"/Resources/Strings/{name.ToLower()}.xaml";
            try
            {
                Uri file = new Uri(uri, UriKind.Relative);
                if (useExternalFiles)
                    file = new Uri($@"pack://siteoforigin:,,,{uri}", UriKind.Absolute);
                Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = file });
            }
            catch
            { }
            uri = $"/Resources/Alerts/{name.ToLower()}.xaml";
            try
            {
                Uri file = new Uri(uri, UriKind.Relative);
                if (useExternalFiles)
                    file = new Uri($@"pack://siteoforigin:,,,{uri}", UriKind.Absolute);
                Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = file });
            }
            catch
            { }

            //Client resources
            if (IsOEM)
            {
                uri = $"/Resources/Strings/OEM/{name.ToLower()}.xaml";
            }
            else if (IsDPM)
            {
                uri = $"/Resources/Strings/DPM/{name.ToLower()}.xaml";
            }
            else
            {
                uri = $"/Resources/Strings/Torritix/{name.ToLower()}.xaml";
            }

            try
            {
                Uri file = new Uri(uri, UriKind.Relative);
                if (useExternalFiles)
                    file = new Uri($@"pack://siteoforigin:,,,{uri}", UriKind.Absolute);
                Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = file });
            }
            catch
            { }
        }
        #endregion

        #region Utility methods
        /// <summary>
        /// Hand, Asterisk and Exclamation are the same enum values as Error, Information and
        /// Warning. Any other value, such as Question or None, gets the warning title and its icon
        /// is also forced to Warning.
        /// </summary>
        public static void ShowWindowAlertText(string text, MessageBoxImage msgBoxType = MessageBoxImage.Warning)
        {
            var title = string.Empty;

            //add icon types
            switch (msgBoxType)
            {
                case MessageBoxImage.Hand: //MessageBoxImage.Error
                    title = Current.TryFindResource("localError") as string;
                    break;
                case MessageBoxImage.Asterisk: //MessageBoxImage.Information
                    title = Current.TryFindResource("localInformation") as string;
                    break;
                case MessageBoxImage.Exclamation: //MessageBoxImage.Warning
                    title = Current.TryFindResource("localWarning") as string;
                    break;
                default:
                    title = Current.TryFindResource("localWarning") as string;
                    msgBoxType = MessageBoxImage.Warning;
                    break;
            }
            Torritix_MessageBox.Show(title, text, MessageBoxButton.OK, msgBoxType);
        }
        public static void ShowWindowAlert(string resourceKey, MessageBoxImage msgBoxType = MessageBoxImage.Warning)
        {
            // A missing or empty resource means no alert is shown and nothing is reported.
            var alertText = Current.TryFindResource(resourceKey) as string;
            
            if (!string.IsNullOrEmpty(alertText))
            {
                ShowWindowAlertText(alertText, msgBoxType);
            }
        }
        /// <summary>
        /// Unlike ShowWindowAlert, this throws when the format resource is missing. A format "{0}
        /// failed" with the value "Save" shows "Save failed".
        /// </summary>
        public static void ShowWindowAlertFormat(string messageFormatResourceKey, MessageBoxImage type = MessageBoxImage.Warning, params object[] values)
        {
            var message = Current.TryFindResource(messageFormatResourceKey) as string;
            if (string.IsNullOrEmpty(message))
                throw new ArgumentException($"Message resource {messageFormatResourceKey} not found");
            ShowWindowAlertText(string.Format(message, values), type);
        }

        /// <summary>
        /// Unless pathFullSpec is set, the name is placed into the user-interface root format.
        /// defval is passed through to RegistryEx unchanged.
        /// </summary>
        public static T ReadSetting<T>(string valuePath, T defval = default(T), bool pathFullSpec = false)
        {
            if (!pathFullSpec)
                valuePath = string.Format(RegistryPath.UserInterface.ValueFromRootFormat, valuePath);
            return RegistryEx.ReadValue<T>(valuePath, defval, _UseInterop);
        }
        /// <summary>
        /// Always writes under the user-interface root. No full-path form exists here, unlike
        /// ReadSetting.
        /// </summary>
        public static void SaveSetting<T>(string name, T value)
        {
            string path = string.Format(RegistryPath.UserInterface.ValueFromRootFormat, name);
            RegistryEx.SaveValue(path, value, _UseInterop);
        }
        #endregion

        #region Exception handling
        /// <summary>
        /// Every overload ends in the four-argument form. All of them pass showUserAlert as true.
        /// </summary>
        public static void ProcessError(Exception error, string location)
        {
            ProcessError(AppErrorType.Error, error, location, true);
        }
        public static void ProcessError(AppErrorType type, string location)
        {
            ProcessError(type, null, location);
        }
        public static void ProcessError(AppErrorType type, Exception error, string location)
        {
            ProcessError(type, error, location, true);
        }
        /// <summary>
        /// Under a debugger it logs, shows the exception type, location and message, and returns
        /// before the shutdown check, so even fatal types do not end the app there.
        /// </summary>
        public static void ProcessError(AppErrorType appErrorType, Exception error, string appLocation, bool showUserAlert)
        {
            if (Debugger.IsAttached)
            {
                Logger.TryWriteLog(appErrorType == AppErrorType.Error ? "localApplicationActionError" : "localFatalApplicationError", error, appLocation);
                // detailed output during debugging with duplicated info from Log Viewer
                ShowWindowAlertText(string.Format("{0} at {1}:\n {2}", error?.GetType(), appLocation, error?.Message), MessageBoxImage.Warning);
                return;
            }
            else
            {
                // 'localApplicationActionError' is the default and may be ignored during run-time
                var exceptionText = appErrorType == AppErrorType.Error ? "localApplicationActionError" : "localFatalApplicationError";
                Logger.TryWriteLog(exceptionText, error, appLocation);
                // Fatal types always show an alert. Plain errors show one only when showUserAlert
                // is set.
                if (showUserAlert || appErrorType != AppErrorType.Error)
                    ShowWindowAlert(exceptionText);
            }

            // Only these two types shut the application down. A plain Error never does.
            if (appErrorType == AppErrorType.FatalError || appErrorType == AppErrorType.StartupFatalError)
            {
                Application.Current.Shutdown();
            }
        }
        #endregion

        /// <summary>
        /// Returns null when the key is missing or the resource is not a T.
        /// </summary>
        public static T TryLoadResource<T>(string resourceId) where T : class
        {
            return Current.TryFindResource(resourceId) as T;
        }
        /// <summary>
        /// Throws when the key is missing or the resource cannot be cast to T.
        /// </summary>
        public static T LoadResource<T>(string resourceId)
        {
            return (T)Current.FindResource(resourceId);
        }
    }
}
