using Torritix.CommandPowerManager.Objects;
using System.Windows;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// Base ViewModel class for displaying a single battery extender setting.
    /// Caches user changes of 2 properties (IsSelected and UserValue) and
    /// validates user input for the UserValue setting. 
    /// </summary>
    /// <typeparam name="T">Type of value stored in user setting.</typeparam>
    public abstract class BatteryExtenderSettingViewModelGeneric<T> : Clarity.MVVM.ViewModel
    {
        protected string _settingLabel = string.Empty;

        protected bool _cachedIsSelected;
        protected T _cachedUserValue;

        protected bool _isSupported;
        protected bool _isSelected;
        protected T _userValue;

        ///
        /// Protected constructor.
        ///
        protected BatteryExtenderSettingViewModelGeneric()
        {
        }

        ///
        /// Property to contain the title of the setting.
        ///
        public string SettingLabel
        {
            get { return _settingLabel; }
            set
            {
                _settingLabel = value;
                RaisePropertyChanged(() => SettingLabel);
            }
        }

        ///
        /// Indicates whether setting is supported.
        /// 
        /// If the setting isn't supported, then the view will not load or display it.
        ///
        public bool IsSupported
        {
            get { return _isSupported; }
            set 
            { 
                _isSupported = value;
                RaisePropertyChanged(() => IsSupported);
            }
        }

        ///
        /// Indicates whether the setting needs enforcing or not.
        ///
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value; 
                RaisePropertyChanged(() => IsSelected);
            }
        }

        ///
        /// Stores the user preference that is used when the setting is enforced.
        ///
        public T UserValue
        {
            get { return _userValue; }
            set
            {
                _userValue = PreprocessUserValueChange(value);
                RaisePropertyChanged(() => UserValue);
            }
        }

        ///
        /// Allows the UI to indicate whether or not we are in preview mode.
        ///
        public bool InPreviewMode { get; set; }
        ///
        /// Allows the UI to indicate whether or not
        /// the restore defaults action was pressed
        ///
        public bool InRestoreDefaultsPressed { get; set; }

        ///
        /// Load whether the setting is supported.
        ///
        private void LoadIsSupportedValue()
        {
            IsSupported = GetIsSupportedValueFromProvider();
        }

        ///
        /// Load default is selected value and show it in the window to the user.
        ///
        private void LoadDefaultIsSelectedValue()
        {
            IsSelected = GetDefaultIsSelectedValueFromProvider();
        }

        ///
        /// Cache is selected value incase user changes their mind while in the window.
        ///
        private void CacheIsSelectedValue()
        {
            _cachedIsSelected = _isSelected;
        }

        ///
        /// Cancel what has been selected and do not enforce setting.
        ///
        private void CancelIsSelectedValueChange()
        {
            if (_isSelected != _cachedIsSelected)
            {
                IsSelected = _cachedIsSelected;
            }
        }

        ///
        /// Load default user value and show it in the window to the user.
        ///
        private void LoadDefaultUserValue()
        {
            UserValue = GetDefaultUserValueFromProvider();
        }

        ///
        /// Cache user value incase user changes their mind while in the window.
        ///
        private void CacheUserValue()
        {
            _cachedUserValue = _userValue;
        }

        ///
        /// Restore the cached user value if it was changed.
        ///
        private void CancelUserValueChange()
        {
            if (!_userValue.Equals(_cachedUserValue))
            {
                UserValue = _cachedUserValue;
            }
        }

        protected void LoadIsSelectedValue()
        {
            IsSelected = GetIsSelectedValueFromProvider();
            _cachedIsSelected = _isSelected;
        }

        protected void LoadUserValue()
        {
            UserValue = GetUserValueFromProvider();
            _cachedUserValue = _userValue;
        }

        ///
        /// Validates that a given user value is in the correct domain, that is
        /// that it is within an acceptable range, represents a valid point
        /// on a continuous slider range, or has some other property
        /// required by it being tracked.  This is a base method only, derived
        /// classes should override should they need any validation
        /// of user defined values.
        ///
        /// For example, a slider control typically has a value range that
        /// uses a medium-high granularity, where a user may drag the slider 
        /// and generate numerous "valid" slider positions, but still end up
        /// with a value that isn't acceptable from a functionality standpoint.
        ///
        /// This method is here primarily to provide a hook that derived classes
        /// can override for whatever validation is needed.  For many settings, such
        /// as the true/false settings and enumerated values, this base class will
        /// suffice.  Similarly, general work-flow methods that call this one don't
        /// need to be overridden, as they're very generic in design. But there
        /// will be settings that require additional attention, particular to those
        /// featuring scrolling and continuous value tracking.
        ///
        /// It should only return the adjusted value, if required.
        ///
        /// <param name="value">New user value.</param>
        /// <returns>The new value, after validation.</returns>
        protected virtual T PreprocessUserValueChange(T value)
        {
            // on callers called this version of the method, then
            // assume the base class is used or don't need to validate
            // the incoming value.
            return value;
        }

        ///
        /// This virtual method should be overridden by the derived classes to get the current system value from the 
        /// provider and return it. 
        /// Returns the default value in the default implementation which is being used as a result of a derived version not existing.
        /// <returns>default value - in this default implementation.</returns>
        ///
        protected virtual T GetSystemValueFromProvider()
        {
            return default(T);
        }

        ///
        /// This virtual method should be overridden by the derived classes to set the current system value via 
        /// provider.
        /// 
        /// If there is no provider (e.g. the derived class version of this function doesn't exist) then this
        /// method will act as a placeholder and do nothing. 
        ///
        /// <param name="value">The value to set as a system value via the provider.</param>
        ///
        protected virtual void SetSystemValueViaProvider(T value)
        {
        }

        ///
        /// This virtual method should be overridden by the derived classes to set the cached system value via 
        /// provider.
        /// 
        /// If there is no provider (e.g. the derived class version of this function doesn't exist) then this
        /// method will act as a placeholder and do nothing. 
        ///
        /// <param name="value">The value to set as the cached system value via the provider.</param>
        ///
        protected virtual void SetCachedSystemValueViaProvider(T value)
        {
        }

        ///
        /// Initialize instance.
        ///
        public void LoadValues()
        {
            LoadIsSupportedValue();
            if (!IsSupported)
            {
                return; // no point to continue
            }

            LoadIsSelectedValue();
            LoadUserValue();
        }

        ///
        /// Initializes values to manufacturing defaults
        ///
        public void LoadDefaultValues()
        {
            if (!IsSupported)
            {
                return;
            }

            // Load default select state and default user value to GUI
            LoadDefaultIsSelectedValue();
            LoadDefaultUserValue();
        }

        ///
        /// Write selection state and value to system.
        /// 
        /// Cache values for reload later should user cancel changes.
        ///
        public BatteryExtenderStatusCode SaveValues()
        {
            if (!IsSupported)
            {
                return BatteryExtenderStatusCode.SUCCESSFUL;
            }

            CacheIsSelectedValue();
            CacheUserValue();

            return SaveSettingValuesToProvider();
        }

        ///
        /// Cancels any changes made in the current window by restoring
        /// the cached values.
        /// 
        /// Work is only performed in this method if there is actually an
        /// change required to the properties.
        ///
        public void CancelChanges()
        {
            if (!IsSupported)
            {
                return;
            }

            CancelIsSelectedValueChange();
            CancelUserValueChange();
        }

        ///
        /// Write selection state and value to system.
        ///
        protected abstract BatteryExtenderStatusCode SaveSettingValuesToProvider();

        ///
        /// Retrieve from provider if setting is supported or not. 
        ///
        protected abstract bool GetIsSupportedValueFromProvider();

        ///
        /// Retrieve from provider if setting is selected. 
        ///
        protected abstract bool GetIsSelectedValueFromProvider();

        ///
        /// Retrieve default value for 'IsSelected'. 
        ///
        protected abstract bool GetDefaultIsSelectedValueFromProvider();

        ///
        /// Retrieve value user selected. 
        ///
        protected abstract T GetUserValueFromProvider();

        /// 
        /// Retrieve default user value. 
        ///
        protected abstract T GetDefaultUserValueFromProvider();
    }
}
