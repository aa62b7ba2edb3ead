using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// Stores and manages the Disable WiGig setting data and checkbox behavior.
    /// </summary>
    public class DisableWiGigViewModel : BatteryExtenderSettingViewModelGeneric<bool>
    {
        // private members

        private const bool DISABLE_WIGIG_FIXED_USER_VALUE = true;

        #region ObjectLibraryMembers
        private DisableWiGigSetting _disableWiGigSetting;
        #endregion ObjectLibraryMembers

        #region ctors
        ///
        /// Constructor
        /// 
        /// Retrieve setting from battery extender and set props properly.
        ///
        public DisableWiGigViewModel(DisableWiGigSetting disableWiGigSetting)
        {
            _disableWiGigSetting = disableWiGigSetting;

            // fill in our ViewModel properties with data from the setting object.
            SettingLabel = System.Windows.Application.Current.FindResource("localDisableWiGigLabel") as string;

            LoadIsSelectedValue();
            LoadUserValue();
        }
        #endregion ctors

        #region Overridden functions to relay functionality between the ViewModel class and ObjectLibrary.BatteryExtender.DisableWiGigSetting class
        // PreprocessUserValueChange and LoadDefatulUserValue are not overridden as we currently want no special
        // bahavior with these methods
        protected override bool GetIsSupportedValueFromProvider()
        {
            return _disableWiGigSetting.IsSupported;
        }
        protected override bool GetIsSelectedValueFromProvider()
        {
            return _disableWiGigSetting.IsSelected;
        }
        protected override bool GetDefaultIsSelectedValueFromProvider()
        {
            return _disableWiGigSetting.DefaultIsSelectedValue;
        }
        protected override bool GetUserValueFromProvider()
        {
            return DISABLE_WIGIG_FIXED_USER_VALUE;
        }
        protected override bool GetDefaultUserValueFromProvider()
        {
            return DISABLE_WIGIG_FIXED_USER_VALUE;
        }
        protected override BatteryExtenderStatusCode SaveSettingValuesToProvider()
        {
            return _disableWiGigSetting.SetBatteryExtenderSetting(IsSelected, UserValue);
        }
        #endregion
    }
}
