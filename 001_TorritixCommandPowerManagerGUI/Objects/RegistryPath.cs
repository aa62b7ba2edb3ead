/*
 * Full registry paths of the app's settings: the user's choices under HKCU, the machine-wide
 * settings and policies under HKLM. Paths end in the value name; see RegistryEx.
 */
namespace Torritix.CommandPowerManager.Common
{
    public static class RegistryPath
    {
        public const string UserRoot = @"HKCU\Software\Torritix\CommandPowerManager\";
        public const string MachineRoot = @"HKLM\Software\Torritix\CommandPowerManager\";
        public const string PolicyRoot = @"HKLM\Software\Policies\Torritix\CommandPowerManager\";

        public static class UserInterface
        {
            /// <summary>{0} = value path relative to the user-interface root, e.g. MainWindow\Width.</summary>
            public const string ValueFromRootFormat = UserRoot + @"UI\{0}";
        }

        public static class Alerts
        {
            /// <summary>Seconds a toast stays; 0 or missing means the alert's own default.</summary>
            public const string Timeout = UserRoot + @"Alerts\Timeout";
            public const string UnknownBatteryAlertLastDisplayed = UserRoot + @"Alerts\UnknownBatteryAlertLastDisplayed";
            /// <summary>{0} = AlertType name; bool, the user's on/off choice.</summary>
            public const string UserSettingFormat = UserRoot + @"Alerts\{0}";
            /// <summary>{0} = AlertType name; bool set by policy, which makes the alert read-only.</summary>
            public const string PolicyFormat = PolicyRoot + @"Alerts\{0}";
        }

        public static class Links
        {
            public const string FeedbackUrl = MachineRoot + @"Links\FeedbackUrl";
            public const string OrderBatteryUrl = MachineRoot + @"Links\OrderBatteryUrl";
        }
    }
}
