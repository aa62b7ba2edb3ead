using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using Windows.UI.Notifications;

namespace Torritix.CommandPowerManager.GUI.Toast
{
    
    public class ToastNotificationDesktopManager
    {
        public const string TOAST_ACTIVATED_LAUNCH_ARG = "-ToastActivated";

        static string Aumid;
        static bool IsRegisteredActivator;
        static bool IsRegisteredAumidAndComServer;

		private static Version VerCurrentSystem = new Version(Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor);
		private static Version VerWin7 = new Version(6, 1);

		private const long APPMODEL_ERROR_NO_PACKAGE = 15700L;
		private const int ERROR_INSUFFICIENT_BUFFER = 122;
		
		/// <summary>
		/// Retreives the full package name associated with the current process.
		/// </summary>
		/// <param name="packageFullNameLength">The length of the <paramref name="packageFullName"/> buffer.</param>
		/// <param name="packageFullName">The value of the FullName property of the current application package.</param>
		/// <returns>
		/// One of the following property values:
		///		ERROR_INSUFFICIENT_BUFFER
		///		ERROR_NO_PACKAGE
		///		ERROR_SUCCESS
		/// </returns>
		/// <seealso href="https://msdn.microsoft.com/en-us/library/windows/desktop/hh770821(v=vs.85).aspx"/>
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);

		private static bool IsRunningAsUWP
		{
            get {
				if (VerCurrentSystem.CompareTo(VerWin7) <= 0) return false;

               int length = 0;
			    StringBuilder sb = new StringBuilder(0);
			    int rc = GetCurrentPackageFullName(ref length, sb);

			    return (rc != APPMODEL_ERROR_NO_PACKAGE);
            }
        }

        public static void Register<T>(string aumid) where T : ToastNotificationActivator
        {
            RegisterAumidAndComServer<T>(aumid);
            RegisterActivator<T>();
        }

        public static ToastNotifier CreateToastNotifier()
        {
            EnsureRegistered();
            return Aumid != null ? ToastNotificationManager.CreateToastNotifier(Aumid) : ToastNotificationManager.CreateToastNotifier();
        }

        public static ToastNotificationHistory History
        {
            get
            {
                EnsureRegistered();
                return new ToastNotificationHistory(Aumid);
            }
        }

        public static void RegisterAumidAndComServer<T>(string aumid) where T : ToastNotificationActivator
        {
            // if running as a UWP app
            if (IsRunningAsUWP)
            {
                // clear the AUMID since we don't need it and we don't have the right to change it since it's defined in the manifest
                Aumid = null;
                IsRegisteredAumidAndComServer = true;
                return;
            }

            if (String.IsNullOrWhiteSpace(aumid))
                throw new ArgumentException("AUMID must be given", nameof(aumid));

            Aumid = aumid;

            RegisterComServer<T>(Process.GetCurrentProcess().MainModule.FileName);

            IsRegisteredAumidAndComServer = true;
        }

        static void RegisterComServer<T>(string exePath) where T : ToastNotificationActivator
        {
            // We register the EXE to start up when the notification is activated
            string regString = String.Format("SOFTWARE\\Classes\\CLSID\\{{{0}}}\\LocalServer32", typeof(T).GUID);
            using (var key = Registry.CurrentUser.CreateSubKey(regString))
            {
                // Include a flag so we know this process was spawned to fulfill toast activation
                key.SetValue(null, '"' + exePath + '"' + " " + TOAST_ACTIVATED_LAUNCH_ARG);
            }
        }

        static void RegisterActivator<T>() where T : ToastNotificationActivator
        {
            // Register type
            var regSvc = new RegistrationServices();
            regSvc.RegisterTypeForComClients(typeof(T), RegistrationClassContext.LocalServer, RegistrationConnectionType.MultipleUse);

            IsRegisteredActivator = true;
        }

        static void EnsureRegistered()
        {
            if (!IsRegisteredAumidAndComServer)
            {
                if (IsRunningAsUWP)
                {
                    IsRegisteredAumidAndComServer = true;
                }
                else
                {
                    throw new Exception("Register must be called first.");
                }
            }

            if (!IsRegisteredActivator)
                throw new Exception("Register must be called first.");
        }
    }
}
