using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// Stores and manages the Mute Sound setting data and checkbox behavior.
    /// </summary>
    public class MuteSoundViewModel : BatteryExtenderSettingViewModelGeneric<bool>
    {
        // Private members
        private const bool MUTE_SOUND_FIXED_USER_VALUE = true;

        #region ObjectLibraryMembers
        private MuteSoundSetting _muteSoundSetting;
        #endregion ObjectLibraryMembers

        #region ctors
        ///
        /// Constructor
        /// 
        /// Retrieve setting from battery extender and set props properly.
        ///
        public MuteSoundViewModel(MuteSoundSetting muteSoundSetting)
        {
           _muteSoundSetting = muteSoundSetting;

            // fill in our ViewModel properties with data from the setting object.
            SettingLabel = System.Windows.Application.Current.FindResource("localMuteSoundLabel") as string;

            LoadIsSelectedValue();
            LoadUserValue();
        }
        #endregion ctors

        #region Overridden functions to relay functionality between the ViewModel class and ObjectLibrary.BatteryExtender.MuteSoundSetting class
        // PreprocessUserValueChange and LoadDefatulUserValue are not overridden as we currently want no special
        // bahavior with these methods

        protected override bool GetIsSupportedValueFromProvider()
        {
            return _muteSoundSetting.IsSupported;
        }
        protected override bool GetIsSelectedValueFromProvider()
        {
            return _muteSoundSetting.IsSelected;
        }
        protected override bool GetDefaultIsSelectedValueFromProvider()
        {
            return _muteSoundSetting.DefaultIsSelectedValue;
        }
        protected override bool GetUserValueFromProvider()
        {
            return MUTE_SOUND_FIXED_USER_VALUE;
        }

        protected override bool GetDefaultUserValueFromProvider()
        {
            return MUTE_SOUND_FIXED_USER_VALUE;
        }
        protected override BatteryExtenderStatusCode SaveSettingValuesToProvider()
        {
            return _muteSoundSetting.SetBatteryExtenderSetting(IsSelected, UserValue);
        }

        #endregion
    }
}
