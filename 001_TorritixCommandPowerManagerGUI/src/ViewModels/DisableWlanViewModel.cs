using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// Stores and manages the Disable Wlan setting data and checkbox behavior.
    /// </summary>
    public class DisableWlanViewModel : BatteryExtenderSettingViewModelGeneric<bool>
    {
       // private members

        private const bool DISABLE_WLAN_FIXED_USER_VALUE = true;

        #region ObjectLibraryMembers
        private DisableWLANSetting _disableWlanSetting;
        #endregion ObjectLibraryMembers

        #region ctors
        ///
        /// Constructor
        /// 
        /// Retrieve setting from battery extender and set props properly.
        ///
        public DisableWlanViewModel(DisableWLANSetting disableWlanSetting)
        {
            _disableWlanSetting = disableWlanSetting;

            // fill in our ViewModel properties with data from the setting object.
            SettingLabel = System.Windows.Application.Current.FindResource("localDisableWlanLabel") as string;

            LoadIsSelectedValue();
            LoadUserValue();
        }
        #endregion ctors

        #region Overridden functions to relay functionality between the ViewModel class and ObjectLibrary.BatteryExtender.DisableWlanSetting class
        // PreprocessUserValueChange and LoadDefatulUserValue are not overridden as we currently want no special
        // bahavior with these methods
        protected override bool GetIsSupportedValueFromProvider()
        {
            return _disableWlanSetting.IsSupported;
        }
        protected override bool GetIsSelectedValueFromProvider()
        {
            return _disableWlanSetting.IsSelected;
        }
        protected override bool GetDefaultIsSelectedValueFromProvider()
        {
            return _disableWlanSetting.DefaultIsSelectedValue;
        }
        protected override bool GetUserValueFromProvider()
        {
            return DISABLE_WLAN_FIXED_USER_VALUE;
        }
        protected override bool GetDefaultUserValueFromProvider()
        {
            return DISABLE_WLAN_FIXED_USER_VALUE;
        }
        protected override BatteryExtenderStatusCode SaveSettingValuesToProvider()
        {
            return _disableWlanSetting.SetBatteryExtenderSetting(IsSelected, UserValue);
        }
        #endregion
    }
}
