using System.Linq;
using System.Windows.Media;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// Encapsulates all values required to configure a slider control.   
    /// 
    /// This class exists to decouple the actual slider values from the views that 
    /// display them, and keeps them in a single container object. 
    /// </summary>
    public class SliderData:Clarity.MVVM.ViewModel
    {
        private double _maximum = 100, _smallChange = 1, _largeChange = 1;
        private int _tickFrequencyAsInteger = 1;
        private double _tickFrequency = 1;
        private double _minimum = 0;

        public double Minimum
        {
            get
            {
                return _minimum;
            }
            set
            {
                _minimum = value;
                this.RaisePropertyChanged(() => Minimum);
            }
        }

        public double Maximum
        {
            get
            {
                return _maximum;
            }
            set
            {
                _maximum = value;
                this.RaisePropertyChanged(() => Maximum);
            }
        }

        /// <summary>
        /// Get and set TickFrequency as double. 
        /// Also internally keeps track of TickFrequencyAsInteger ( Frequency as int to be used by RoundToTicks function).
        /// </summary>
        public double TickFrequency
        {
            get
            {
                return _tickFrequency;
            }
            set
            {
                _tickFrequency = value;
                _tickFrequencyAsInteger = (int)value;
                this.RaisePropertyChanged(() => TickFrequency);
            }
        }

        public double SmallChange
        {
            get
            {
                return _smallChange;
            }
            set
            {
                _smallChange = value;
                this.RaisePropertyChanged(() => SmallChange);
            }
        }

        public double LargeChange
        {
            get
            {
                return _largeChange;
            }
            set
            {
                _largeChange = value;
                this.RaisePropertyChanged(() => LargeChange);
            }
        }
        
        /// <summary>
        /// Datastructure to store all the ticks values, the value in each tick represents the distance from origin ( Left corner of the slider)
        /// Example: If there are 3 ticks and they are loacted 10, 290, 580 away from the slider left corner then Ticks[0] = 10, Ticks[1] = 290, Ticks[2] = 580.
        /// </summary>
        public DoubleCollection Ticks { get; } = new DoubleCollection();

        ///
        /// Enforces that slider data stays within legal ranges.
        ///
        public double ValidateRange(double value)
        {
            if (value < Minimum)
            {
                value = Minimum;
            }
            else if (value > Maximum)
            {
                value = Maximum;
            }

            return value;
        }

        ///
        /// Sets slider position to tick mark specified.
        ///
        public double RoundToTicks(double value)
        {
            value = (((int)value) / _tickFrequencyAsInteger) * _tickFrequencyAsInteger;

            if (Ticks.Count > 0)
            {
                double max = double.MinValue;
                foreach (double tick in Ticks)
                {
                    if ((tick <= value) && tick > max)
                    {
                        max = tick;
                    }
                }

                if (max != double.MinValue)
                {
                    value = max;
                }
            }

            return value;
        }
    }

    // This class extends BatteryExtenderSettingViewModelGeneric and customizes it for use by slider based settings like 
    // Screen Brightness and Keyboard Illumination settings in Battery Extender
    public abstract class BatteryExtenderSliderSettingViewModel : BatteryExtenderSettingViewModelGeneric<double>
    {
        // private members
        private bool _hasUserValueBeenChangedPreviously = false;
        private double _lastAppliedValue = 0.0;
        // protected member that will be initialized by derived constructors
        protected double _lastAppliedValueThreshold;

        private SliderData _sliderData;

        ///
        /// Constructor
        ///
        public BatteryExtenderSliderSettingViewModel()
        {
            // by default we allow arbitrary values between 0 and 100
            SliderData = new SliderData();
        }

        public SliderData SliderData
        {
            get
            {
                return _sliderData;
            }
            set
            {
                _sliderData = value;
                this.RaisePropertyChanged(() => SliderData);
            }
        }

        ///
        /// Informs the setting that it is entering preview mode.
        ///
        public abstract void EnterPreviewMode(bool isBeActive);
        ///
        /// Informs the setting that it is leaving preview mode.
        ///
        public abstract void ExitPreviewMode(bool userCancelledChanges);

        /// <summary>
        /// This is called from the settings files (one for each slider setting) during EnterPreviewMode
        /// </summary>
        protected void InitValuesPriorToPreviewMode()
        {
            this._hasUserValueBeenChangedPreviously = false;
            this._lastAppliedValue = -_lastAppliedValueThreshold;
        }

        ///
        /// Applies the value to the system while in preview mode.
        ///
        private void SetSystemValueDuringPreviewMode(double value)
        {
            // only perform this logic when the dialog is being shown too. Otherwise
            // we'll never apply the actual setting change.
            if (InPreviewMode)
            {
                bool applySetting = false;
                // There are 2 states to consider here. 1. Previously user did not make any changes and then later pressed 'Restore Default Values'. 
                // In this case we should always set or apply the system value because we will want to reset the last applied values to their defaults.
                // 2. User made changes previously and then pressed 'Restore Default Values'. In this case we should consider the new default value
                // only if the default value is different from current, the older and the new default value should atleast differ by the threshold we set
                // 
                // If InRestoreDefaultsPressed is True then we are in case 1 or 2
                // Otherwise we will handle the "general mode of operation" where the user tries to move the slider to see its ffect on the actual system (Case 3)
                //
                if (InRestoreDefaultsPressed)
                {
                    if (value != _userValue || !_hasUserValueBeenChangedPreviously)
                    {
                        // In this case we will always consider new value because we are trying to set system to new default values regardless
                        // Also if a previous change was made and now we are trying to reset the system to the factory default, we should always apply it
                        applySetting = true;
                        this._hasUserValueBeenChangedPreviously = true;
                    }
                    else
                    {
                        // in this case, consider the new input as most recent value so that, future small change made by user will also be applied on the system
                        this._lastAppliedValue = -_lastAppliedValueThreshold;
                    }
                }
                else if (!this._hasUserValueBeenChangedPreviously ||    // If user has made no changes previously or...
                    (value >= this._lastAppliedValue + _lastAppliedValueThreshold) ||    // We have moved the slider at least a threshold away from last value or...
                    (value <= this._lastAppliedValue - _lastAppliedValueThreshold) )  // We have moved the slider down by at least a threshold from the last value...
                {
                    // so set it, because the value change is worth applying. Essentially this condition is for deciding
                    // alteration of settings based on the thhreshold. We currently use a threshold, because we find it quite annoying to
                    // see the screen going too dim/bright unexpectedly as slider value is adjusted and also
                    // because users are not too worried about small changes in brightness as opposed to large changes
                    applySetting = true;
                    this._hasUserValueBeenChangedPreviously = true;
                }

                // Call provider to apply the settings
                if (applySetting)
                {
                    this.SetSystemValueViaProvider(value);
                    _lastAppliedValue = value; // Set this as last set system value for comparison the next time a new value is set
                }
            }
        }

        protected override double PreprocessUserValueChange(double value)
        {
            // for reasons related to the underly implementation of a slider, these steps 
            // should be performed in the following order;
            // Step 1: adjust value to ensure it is properly ranged by slider min/max
            // Step 2: adjust value to ensure it is aligned to a tick increment. 

            value = SliderData.ValidateRange(value);
            if (SliderData.TickFrequency != 1)
            {
                value = SliderData.RoundToTicks(value);
            }

            // Now actually apply to system, because we have preview semantics.
            // of the calling window stays up while we update the system behavior.
            SetSystemValueDuringPreviewMode(value);

            return value;
        }
    }
}
