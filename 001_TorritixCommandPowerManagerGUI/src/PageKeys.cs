namespace Torritix.CommandPowerManager.GUI
{
    /// <summary>
    /// This class encapsulates the keys that reference the pages that can be 
    /// navigated to in the application.
    /// </summary>
    public static class PageKeys
    {
        /// <summary>
        /// Allows identification of the Battery Info page 
        /// </summary>
        public const string BatteryInfoMainView = "BatteryInfoMainView";

        /// <summary>
        /// Allows identification of the Advanced Charge page 
        /// </summary>
        public const string AdvancedChargeMainView = "AdvancedChargeMainView";


        /// <summary>
        /// Allows identification of the PeakShift page 
        /// </summary>
        public const string PeakShiftMainView = "PeakShiftMainView";


        /// <summary>
        /// Allows identification of the ThermalManagement page 
        /// </summary>
        public const string ThermalManagementView = "ThermalManagementView";


        /// <summary>
        /// Allows identification of the Battery Extender page 
        /// </summary>
        public const string BatteryExtenderView = "BatteryExtenderView";

        /// <summary>
        /// Allows identification of the Alerts page 
        /// </summary>
        public const string AlertsView = "AlertsView";

   }
}
