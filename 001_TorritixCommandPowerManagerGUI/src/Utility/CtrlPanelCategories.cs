namespace Torritix.CommandPowerManager.GUI.Utility
{
    /// <summary>
    /// Enumeration containing the categories of the Control Panel
    /// items
    /// </summary>
    public enum CtrlPanelCategories
    {
        /// <summary>
        /// All Control Panel Items
        ///
        /// </summary>
        AllCtrlPanelItems = 0,

        /// <summary>
        /// Appearance and Personalization 
        /// </summary>
        AppearanceAndPersonalization,

        /// <summary>
        /// Hardware and Sound
        /// </summary>
        HardwareAndSound,

        /// <summary>
        /// Network and Internet Settings
        /// </summary>
        NetworkAndInternet,

        /// <summary>
        /// System and Security
        /// </summary>
        SystemAndSecurity = 5,

        /// <summary>
        /// Clock, Language and Region
        /// </summary>
        ClockLanguageAndRegion,

        /// <summary>
        /// Ease of Access
        /// </summary>
        EaseOfAccess,

        /// <summary>
        /// Programs
        /// </summary>
        Programs,

        /// <summary>
        /// User Accounts and Management
        /// </summary>
        UserAccounts,
    } // enum CtrlPanelCategories
}
