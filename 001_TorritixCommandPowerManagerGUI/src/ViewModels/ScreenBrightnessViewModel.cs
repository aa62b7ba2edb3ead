using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// Stores and manages the Screen Brightness setting data, sliders, and checkbox behavior.
    /// </summary>
    public class ScreenBrightnessViewModel : BatteryExtenderSliderSettingViewModel
    {
        // Private members
        private const double BRIGHTNESS_PREVIEW_SLIDER_VALUE_TOLERANCE = 5;

        private ScreenBrightnessSetting _screenBrightnessSetting;

        #region ctors
        ///
        /// Constructor
        /// 
        /// Retrieve setting from battery extender and set props properly.
        ///
        public ScreenBrightnessViewModel(ScreenBrightnessSetting screenBrightnessSetting)
        {
            _screenBrightnessSetting = screenBrightnessSetting;

            // fill in our ViewModel properties with data from the setting object.
            SettingLabel = System.Windows.Application.Current.FindResource("localScreenBrightness") as string;
            SliderData.SmallChange = 1;
            SliderData.LargeChange = 10;
            
            SliderData.Minimum = _screenBrightnessSetting.SliderData.Minimum;
            SliderData.Maximum = _screenBrightnessSetting.SliderData.Maximum;
            SliderData.TickFrequency = _screenBrightnessSetting.SliderData.TickFrequency;

            _lastAppliedValueThreshold = BRIGHTNESS_PREVIEW_SLIDER_VALUE_TOLERANCE;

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
            _screenBrightnessSetting.EnterPreviewMode(isBeActive);
            InPreviewMode = true;
        }

        ///
        /// Inform the setting it's no longer in its main view.
        ///
        public override void ExitPreviewMode(bool userCancelledChanges)
        {
            InPreviewMode = false;
            _screenBrightnessSetting.ExitPreviewMode(userCancelledChanges);
        }

        #region Overridden functions to relay functionality between the ViewModel class and Objects.BatteryExtender.ScreenBrightnessSetting class
        // PreprocessUserValueChange and LoadDefatulUserValue are not overridden as we currently want no special
        // bahavior with these methods

        protected override double GetSystemValueFromProvider()
        {
            int screenBrightness = 50;
            if (!_screenBrightnessSetting.GetSystemValue(ref screenBrightness))
            {
                screenBrightness = 50;
            }

            return screenBrightness;
        }

        protected override void SetSystemValueViaProvider(double value)
        {
            _screenBrightnessSetting.SetSystemValue((int)value);
        }

        protected override void SetCachedSystemValueViaProvider(double value)
        {
            _screenBrightnessSetting.SetCachedSystemValue((int)value);
        }

        protected override bool GetIsSupportedValueFromProvider()
        {
            return _screenBrightnessSetting.IsSupported;
        }

        protected override bool GetIsSelectedValueFromProvider()
        {
            return _screenBrightnessSetting.IsSelected;
        }

        protected override bool GetDefaultIsSelectedValueFromProvider()
        {
            return _screenBrightnessSetting.DefaultIsSelectedValue;
        }

        protected override double GetUserValueFromProvider()
        {
            return _screenBrightnessSetting.UserValue;
        }

        protected override double GetDefaultUserValueFromProvider()
        {
            return _screenBrightnessSetting.DefaultUserValue;
        }

        protected override BatteryExtenderStatusCode SaveSettingValuesToProvider()
        {
            // send the setting data to battery extender
            return _screenBrightnessSetting.SetBatteryExtenderSetting(IsSelected, (int)UserValue);
        }

        #endregion
    }
}
