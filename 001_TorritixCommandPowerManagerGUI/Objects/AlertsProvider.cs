/*
 * Which alerts the user wants to see. The user's on/off choice of an alert is kept under
 * RegistryPath.Alerts.UserSettingFormat, and an alert without a choice is on. A value set by
 * policy under RegistryPath.Alerts.PolicyFormat decides instead and makes the alert read-only.
 * Alerts are named in the registry by their AlertType name. useInterop as in MainProvider.
 */
using System;
using Torritix.CommandPowerManager.Common;

namespace Torritix.CommandPowerManager.Objects
{
    public class AlertsProvider
    {
        internal AlertsProvider()
        {
        }

        public bool IsAlertOn(AlertType type, bool useInterop = true)
        {
            return RegistryEx.ReadValue(Policy(type), RegistryEx.ReadValue(User(type), true));
        }

        public bool IsAlertReadOnly(AlertType type, bool useInterop = true)
        {
            return RegistryEx.ReadValue<object>(Policy(type)) != null;
        }

        /// <summary>Keeps the user's choice; with one argument the alert is turned off ("do not show again").</summary>
        public void SetAlertUserSetting(AlertType type, bool isOn = false)
        {
            if (IsAlertReadOnly(type))
                throw new InvalidOperationException("The alert " + type + " is set by policy.");
            RegistryEx.SaveValue(User(type), isOn);
        }

        /// <summary>Forgets the user's choice and returns whether the alert is now on.</summary>
        public bool RestoreDefaultAlertSetting(AlertType type, bool useInterop)
        {
            if (!IsAlertReadOnly(type))
                RegistryEx.RemoveValue(User(type));
            return IsAlertOn(type);
        }

        private static string User(AlertType type)
        {
            return string.Format(RegistryPath.Alerts.UserSettingFormat, type);
        }

        private static string Policy(AlertType type)
        {
            return string.Format(RegistryPath.Alerts.PolicyFormat, type);
        }
    }
}
