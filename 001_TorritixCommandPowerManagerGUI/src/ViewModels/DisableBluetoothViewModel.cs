using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// Stores and manages the Disable Bluetooth setting data and checkbox behavior.
    /// </summary>
    public class DisableBluetoothViewModel : BatteryExtenderSettingViewModelGeneric<bool>
    {
        // private members

        private const bool DISABLE_BLUETOOTH_FIXED_USER_VALUE = true;

        #region ObjectLibraryMembers
        private DisableBluetoothSetting _disableBluetoothSetting;
        #endregion ObjectLibraryMembers

        #region ctors
        ///
        /// Constructor
        /// 
        /// Retrieve setting from battery extender and set props properly.
        ///
        public DisableBluetoothViewModel(DisableBluetoothSetting disableBluetoothSetting)
        {
            _disableBluetoothSetting = disableBluetoothSetting;

            // fill in our ViewModel properties with data from the setting object.
            SettingLabel = System.Windows.Application.Current.FindResource("localDisableBluetoothLabel") as string;

            LoadIsSelectedValue();
            LoadUserValue();
        }
        #endregion ctors

        #region Overridden functions to relay functionality between the ViewModel class and ObjectLibrary.BatteryExtender.DisableBluetoothSetting class
        // PreprocessUserValueChange and LoadDefatulUserValue are not overridden as we currently want no special
        // bahavior with these methods
        protected override bool GetIsSupportedValueFromProvider()
        {
            return _disableBluetoothSetting.IsSupported;
        }
        protected override bool GetIsSelectedValueFromProvider()
        {
            return _disableBluetoothSetting.IsSelected;
        }
        protected override bool GetDefaultIsSelectedValueFromProvider()
        {
            return _disableBluetoothSetting.DefaultIsSelectedValue;
        }
        protected override bool GetUserValueFromProvider()
        {
            return DISABLE_BLUETOOTH_FIXED_USER_VALUE;
        }
        protected override bool GetDefaultUserValueFromProvider()
        {
            return DISABLE_BLUETOOTH_FIXED_USER_VALUE;
        }
        protected override BatteryExtenderStatusCode SaveSettingValuesToProvider()
        {
            return _disableBluetoothSetting.SetBatteryExtenderSetting(IsSelected, UserValue);
        }
        #endregion
    }
}
