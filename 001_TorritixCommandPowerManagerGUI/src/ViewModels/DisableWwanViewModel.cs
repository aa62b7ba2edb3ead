using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// Stores and manages the Disable Wwan setting data and checkbox behavior.
    /// </summary>
    public class DisableWwanViewModel : BatteryExtenderSettingViewModelGeneric<bool>
    {
        // private members

        private const bool DISABLE_WWAN_FIXED_USER_VALUE = true;

        #region ObjectLibraryMembers
        private DisableWWANSetting _disableWwanSetting;
        #endregion ObjectLibraryMembers

        #region ctors
        ///
        /// Constructor
        /// 
        /// Retrieve setting from battery extender and set props properly.
        ///
        public DisableWwanViewModel(DisableWWANSetting disableWwanSetting)
        {
            _disableWwanSetting = disableWwanSetting;

            // fill in our ViewModel properties with data from the setting object.
            SettingLabel = System.Windows.Application.Current.FindResource("localDisableWwanLabel") as string;

            LoadIsSelectedValue();
            LoadUserValue();
        }
        #endregion ctors

        #region Overridden functions to relay functionality between the ViewModel class and ObjectLibrary.BatteryExtender.DisableWwanSetting class
        // PreprocessUserValueChange and LoadDefatulUserValue are not overridden as we currently want no special
        // bahavior with these methods
        protected override bool GetIsSupportedValueFromProvider()
        {
            return _disableWwanSetting.IsSupported;
        }
        protected override bool GetIsSelectedValueFromProvider()
        {
            return _disableWwanSetting.IsSelected;
        }
        protected override bool GetDefaultIsSelectedValueFromProvider()
        {
            return _disableWwanSetting.DefaultIsSelectedValue;
        }
        protected override bool GetUserValueFromProvider()
        {
            return DISABLE_WWAN_FIXED_USER_VALUE;
        }
        protected override bool GetDefaultUserValueFromProvider()
        {
            return DISABLE_WWAN_FIXED_USER_VALUE;
        }
        protected override BatteryExtenderStatusCode SaveSettingValuesToProvider()
        {
            return _disableWwanSetting.SetBatteryExtenderSetting(IsSelected, UserValue);
        }
        #endregion
    }
}
