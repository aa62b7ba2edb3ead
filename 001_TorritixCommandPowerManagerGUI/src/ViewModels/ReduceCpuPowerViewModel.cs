using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// Stores and manages the Reduce CPU Power setting data and checkbox behavior.
    /// </summary>
    public class ReduceCpuPowerViewModel : BatteryExtenderSettingViewModelGeneric<int>
    {
        // Private members
        private const int REDUCE_CPU_POWER_FIXED_USER_VALUE = 4; // Fixed user value of 4 States. 

        #region ObjectLibraryMembers
        private ReduceCPUPowerSetting _reduceCpuPowerSetting;
        #endregion ObjectLibraryMembers

        #region ctors
        ///
        /// Constructor
        /// 
        /// Retrieve setting from battery extender and set props properly.
        ///
        public ReduceCpuPowerViewModel(ReduceCPUPowerSetting reduceCpuPowerSetting)
        {
            _reduceCpuPowerSetting = reduceCpuPowerSetting;

            // fill in our ViewModel properties with data from the setting object.
            SettingLabel = System.Windows.Application.Current.FindResource("localReduceCpuPowerLabel") as string;

            LoadIsSelectedValue();
            LoadUserValue();
        }
        #endregion ctors

        #region Overridden functions to relay functionality between the ViewModel class and ObjectLibrary.BatteryExtender.ReduceCPUPowerSetting class
        // PreprocessUserValueChange and LoadDefatulUserValue are not overridden as we currently want no special
        // bahavior with these methods

        protected override bool GetIsSupportedValueFromProvider()
        {
            return _reduceCpuPowerSetting.IsSupported;
        }

        protected override bool GetIsSelectedValueFromProvider()
        {
            return _reduceCpuPowerSetting.IsSelected;
        }

        protected override bool GetDefaultIsSelectedValueFromProvider()
        {
            return _reduceCpuPowerSetting.DefaultIsSelectedValue;
        }

        protected override int GetUserValueFromProvider()
        {
            return REDUCE_CPU_POWER_FIXED_USER_VALUE;
        }

        protected override int GetDefaultUserValueFromProvider()
        {
            return REDUCE_CPU_POWER_FIXED_USER_VALUE;
        }

        protected override BatteryExtenderStatusCode SaveSettingValuesToProvider()
        {
            return _reduceCpuPowerSetting.SetBatteryExtenderSetting(IsSelected, UserValue);
        }

        #endregion
    }
}
