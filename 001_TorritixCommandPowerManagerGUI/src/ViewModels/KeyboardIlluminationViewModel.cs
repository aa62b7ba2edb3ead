using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// Stores and manages the Keyboard Illumination setting data, sliders, and checkbox behavior.
    /// </summary>
    public class KeyboardIlluminationViewModel : BatteryExtenderSliderSettingViewModel
    {
        // Private members
        private const double KEY_ILLUM_PREVIEW_SLIDER_VALUE_TOLERANCE = 1;

        private KeyboardIlluminationSetting _keyboardIlluminationSetting;

        #region ctors
        ///
        /// Constructor
        /// 
        /// Retrieve setting from battery extender and set props properly.
        ///
        public KeyboardIlluminationViewModel(KeyboardIlluminationSetting keyboardIlluminationSetting)
        {
            _keyboardIlluminationSetting = keyboardIlluminationSetting;

            // fill in our ViewModel properties with data from the setting object.
            SettingLabel = System.Windows.Application.Current.FindResource("localKeyboardIllumination") as string;
            SliderData.SmallChange = 1;
            SliderData.LargeChange = 1;
            
            SliderData.Minimum = _keyboardIlluminationSetting.SliderData.Minimum;
            SliderData.Maximum = _keyboardIlluminationSetting.SliderData.Maximum;
            SliderData.TickFrequency = _keyboardIlluminationSetting.SliderData.TickFrequency;
            foreach (double tick in _keyboardIlluminationSetting.SliderData.Ticks)
            {
                SliderData.Ticks.Add(tick);
            }

            _lastAppliedValueThreshold = KEY_ILLUM_PREVIEW_SLIDER_VALUE_TOLERANCE;

            LoadIsSelectedValue();
            LoadUserValue();
        }
        #endregion ctors

        ///
        /// Inform the setting it's in preview mode.
        /// 
        /// Calls InitValuesPriorToPreviewMode of base class to zero-init values, should be called before the setting 
        /// view is entered.
        ///
        public override void EnterPreviewMode(bool isBeActive)
        {
            InitValuesPriorToPreviewMode();
            _keyboardIlluminationSetting.EnterPreviewMode(isBeActive);
            InPreviewMode = true;
        }

        ///
        /// Inform the setting it's no longer in its main view.
        ///
        public override void ExitPreviewMode(bool userCancelledChanges)
        {
            InPreviewMode = false;
            _keyboardIlluminationSetting.ExitPreviewMode(userCancelledChanges);
        }

        #region Overridden functions to relay functionality between the ViewModel class and ObjectLibrary.BatteryExtender.KeyboardIlluminationSetting class
        // PreprocessUserValueChange and LoadDefatulUserValue are not overridden as we currently want no special
        // bahavior with these methods

        protected override double GetSystemValueFromProvider()
        {
            int keyboardIllumination = 50;
            if (!_keyboardIlluminationSetting.GetSystemValue(ref keyboardIllumination))
            {
                keyboardIllumination = 50;
            }

            return keyboardIllumination;
        }

        protected override void SetSystemValueViaProvider(double value)
        {
            _keyboardIlluminationSetting.SetSystemValue((int)value);
        }

        protected override void SetCachedSystemValueViaProvider(double value)
        {
            _keyboardIlluminationSetting.SetCachedSystemValue((int)value);
        }

        protected override bool GetIsSupportedValueFromProvider()
        {
            return _keyboardIlluminationSetting.IsSupported;
        }

        protected override bool GetIsSelectedValueFromProvider()
        {
            return _keyboardIlluminationSetting.IsSelected;
        }

        protected override bool GetDefaultIsSelectedValueFromProvider()
        {
            return _keyboardIlluminationSetting.DefaultIsSelectedValue;
        }

        protected override double GetUserValueFromProvider()
        {
            return _keyboardIlluminationSetting.UserValue;
        }

        protected override double GetDefaultUserValueFromProvider()
        {
            return _keyboardIlluminationSetting.DefaultUserValue;
        }

        protected override BatteryExtenderStatusCode SaveSettingValuesToProvider()
        {
            // send the setting data to battery extender
            return _keyboardIlluminationSetting.SetBatteryExtenderSetting(IsSelected, (int)UserValue);
        }

        #endregion
    }
}
