/*
 * Entry point of the object library: hands out the providers and answers the feature flags. The
 * providers of a feature the device does not support are null. The battery extender provider is
 * shared, because its working flag and mutex serialise every caller. The useInterop flags choose
 * a native channel to the service; there is one channel here, and the second flag of
 * GetBatteryExtenderProvider has no observable meaning either.
 */
using System;
using System.Linq;

namespace Torritix.CommandPowerManager.Objects
{
    public static class MainProvider
    {
        private static readonly Lazy<BatteryExtenderProvider> _batteryExtender = new Lazy<BatteryExtenderProvider>(() => new BatteryExtenderProvider());

        public static bool IsFeatureSupported(PowerManagerFeatures feature)
        {
            return Has("Features.Supported", feature);
        }

        public static bool IsFeatureEnabled(PowerManagerFeatures feature)
        {
            return Has("Features.Enabled", feature);
        }

        /// <summary>True while the service stand-in, not the real service, answers.</summary>
        public static bool IsSimulationMode(bool useInterop = false)
        {
            return Device.Service.IsSimulation;
        }

        public static BatteryInfoProvider GetBatteryInfoProvider()
        {
            return new BatteryInfoProvider();
        }

        public static LinksProvider GetLinksProvider()
        {
            return new LinksProvider();
        }

        public static AlertsProvider GetAlertsProvider(bool useInterop)
        {
            return new AlertsProvider();
        }

        public static AdvancedChargeProvider GetAdvancedChargeProvider(bool useInterop)
        {
            return IsFeatureSupported(PowerManagerFeatures.AdvancedCharge) ? new AdvancedChargeProvider() : null;
        }

        public static PeakShiftProvider GetPeakShiftProvider(bool useInterop = false)
        {
            return IsFeatureSupported(PowerManagerFeatures.PeakShift) ? new PeakShiftProvider() : null;
        }

        public static ThermalManagementProvider GetThermalManagementProvider(bool useInterop)
        {
            return IsFeatureSupported(PowerManagerFeatures.ThermalManagement) ? new ThermalManagementProvider() : null;
        }

        public static BatteryExtenderProvider GetBatteryExtenderProvider(bool useInterop = false, bool flag = false)
        {
            return IsFeatureSupported(PowerManagerFeatures.BatteryExtender) ? _batteryExtender.Value : null;
        }

        private static bool Has(string key, PowerManagerFeatures feature)
        {
            return Device.GetList(key).Any(name => Enum.Parse(typeof(PowerManagerFeatures), name).Equals(feature));
        }
    }
}
