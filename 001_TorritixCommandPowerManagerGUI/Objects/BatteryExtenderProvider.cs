/*
 * Battery extender: a mode of the service that stretches battery life by applying eight settings
 * (screen brightness, keyboard illumination, CPU power, sound, Bluetooth, WLAN, WWAN, WiGig). The
 * mode may be turned on while on AC power only where the service allows it. Requests run at
 * once, one at a time; there is no queue for addToQueue and clearQueue to act on. A write the
 * service fails is logged and reported through the ...ImplementationReported codes. Callers
 * serialise their work on the settings with the working flag and the mutex. Between
 * StartPowerStatusWatch and StopPowerStatusWatch a change of the adapter or of the mode raises
 * OnPowerStatusChanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Torritix.CommandPowerManager.Utilities;

namespace Torritix.CommandPowerManager.Objects
{
    /// <summary>
    /// The eight setting objects are created once, but each of their values is read from the
    /// service on every access.
    /// </summary>
    public class BatteryExtenderProvider
    {
        /// <summary>
        /// Count one, maximum one, so one holder at a time; a second Wait on the same thread blocks
        /// like any other.
        /// </summary>
        private readonly SemaphoreSlim _mutex = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Keeps the adapter check and the write of one request from interleaving with another
        /// request.
        /// </summary>
        private readonly object _requestLock = new object();
        /// <summary>
        /// 0 means free and 1 means taken; it is an int so Interlocked can swap it.
        /// </summary>
        private int _working;
        private bool _watching;

        internal BatteryExtenderProvider()
        {
            ScreenBrightnessSetting = new ScreenBrightnessSetting();
            KeyboardIlluminationSetting = new KeyboardIlluminationSetting();
            ReduceCpuPowerSetting = new ReduceCPUPowerSetting();
            MuteSoundSetting = new MuteSoundSetting();
            DisableBluetoothSetting = new DisableBluetoothSetting();
            DisableWlanSetting = new DisableWLANSetting();
            DisableWwanSetting = new DisableWWANSetting();
            DisableWiGigSetting = new DisableWiGigSetting();
            // OnServiceChanged sees every change notification, but raises the event only while
            // _watching is set.
            Device.Service.Changed += OnServiceChanged;
        }

        public event EventHandler OnPowerStatusChanged;

        public ScreenBrightnessSetting ScreenBrightnessSetting { get; private set; }
        public KeyboardIlluminationSetting KeyboardIlluminationSetting { get; private set; }
        public ReduceCPUPowerSetting ReduceCpuPowerSetting { get; private set; }
        public MuteSoundSetting MuteSoundSetting { get; private set; }
        public DisableBluetoothSetting DisableBluetoothSetting { get; private set; }
        public DisableWLANSetting DisableWlanSetting { get; private set; }
        public DisableWWANSetting DisableWwanSetting { get; private set; }
        public DisableWiGigSetting DisableWiGigSetting { get; private set; }

        public bool IsActive
        {
            get { return Device.GetBool("BatteryExtender.Active"); }
        }

        public bool IsPowerAdapterConnected
        {
            get { return Device.GetBool("Adapter.Plugged"); }
        }

        public bool AllowBEonAC
        {
            get { return Device.GetBool("BatteryExtender.AllowOnAC"); }
        }

        /// <summary>
        /// Only turning on is checked against the adapter; turning off always tries the write.
        /// Write catches every failure, so the result is a status code rather than an exception.
        /// </summary>
        public BatteryExtenderStatusCode TurnOnOrOffBatteryExtenderMode(BatteryExtenderActionType action, bool addToQueue, bool clearQueue, Action actionAfterWork = null)
        {
            BatteryExtenderStatusCode status;
            lock (_requestLock)
            {
                bool on = action == BatteryExtenderActionType.TurnOn;
                // For example, TurnOn with the adapter plugged in and AllowOnAC false gives
                // NotAllowed and writes nothing; TurnOn on battery writes "true".
                status = on && IsPowerAdapterConnected && !AllowBEonAC ? BatteryExtenderStatusCode.NotAllowed
                    : Write(BatteryExtenderStatusCode.BatteryExtenderModeWMIMethodImplementationReported, "BatteryExtender.Active", on);
            }
            // Runs after the lock is released and for every outcome, NotAllowed and failure codes
            // included.
            if (actionAfterWork != null)
                actionAfterWork();
            return status;
        }

        public bool AcquireWorkingFlag()
        {
            // Only the caller that finds 0 sets it to 1 and gets true; others get false until
            // FreeIsWorkingFlag resets it.
            return Interlocked.CompareExchange(ref _working, 1, 0) == 0;
        }

        public void FreeIsWorkingFlag()
        {
            // Clears the flag whoever took it.
            Interlocked.Exchange(ref _working, 0);
        }

        public BatteryExtenderStatusCode AcquireBatteryExtenderMutex(int timeoutMs)
        {
            // Timeout.Infinite (-1) waits without limit and 0 tries once; a caller that gets
            // Success must call ReleaseBatteryExtenderMutex.
            return _mutex.Wait(timeoutMs) ? BatteryExtenderStatusCode.Success : BatteryExtenderStatusCode.MutexTimeout;
        }

        public void ReleaseBatteryExtenderMutex()
        {
            // A release with no matching successful acquire makes SemaphoreSlim throw
            // SemaphoreFullException.
            _mutex.Release();
        }

        /// <summary>useInterop as in MainProvider.</summary>
        public void StartPowerStatusWatch(bool useInterop)
        {
            // Only sets the flag; the constructor has already subscribed to the service.
            _watching = true;
        }

        public void StopPowerStatusWatch()
        {
            _watching = false;
        }

        /// <summary>
        /// Device.Set formats the value. Any exception is logged under OBJ-BE1 and turned into the
        /// caller's failure code, so callers never see it.
        /// </summary>
        internal static BatteryExtenderStatusCode Write(BatteryExtenderStatusCode failure, string key, object value)
        {
            try
            {
                Device.Set(key, value);
                return BatteryExtenderStatusCode.Success;
            }
            catch (Exception ex)
            {
                Logger.TryWriteLogText("The service did not store " + key + ".", ex, "OBJ-BE1");
                return failure;
            }
        }

        private void OnServiceChanged(ICollection<string> keys)
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // a null handler.
            var handler = OnPowerStatusChanged;
            // Raised once per notification, even when both keys changed together.
            if (_watching && handler != null && (keys.Contains("Adapter.Plugged") || keys.Contains("BatteryExtender.Active")))
                handler(this, EventArgs.Empty);
        }
    }

    /// <summary>One setting, stored by the service as: supported,selected,value,default selected,default value.</summary>
    public abstract class BatteryExtenderSetting<T>
    {
        /// <summary>
        /// For example "BatteryExtender.ScreenBrightness".
        /// </summary>
        private readonly string _key;

        internal BatteryExtenderSetting(string name)
        {
            _key = "BatteryExtender." + name;
        }

        /// <summary>
        /// Each property reads the whole list again and takes one field; true needs exactly
        /// lowercase "true".
        /// </summary>
        public bool IsSupported { get { return Field(0) == "true"; } }
        public bool IsSelected { get { return Field(1) == "true"; } }
        public T UserValue { get { return Parse(Field(2)); } }
        public bool DefaultIsSelectedValue { get { return Field(3) == "true"; } }
        public T DefaultUserValue { get { return Parse(Field(4)); } }

        /// <summary>
        /// Support is checked before the value, so an unsupported setting gives NotSupported even
        /// for an invalid value.
        /// </summary>
        public BatteryExtenderStatusCode SetBatteryExtenderSetting(bool isSelected, T userValue)
        {
            if (!IsSupported)
                return BatteryExtenderStatusCode.NotSupported;
            if (!IsValid(userValue))
                return BatteryExtenderStatusCode.NotAllowed;
            // Writes supported as true and copies fields 3 and 4 back as raw text so the defaults
            // are kept; brightness 60 selected gives "true,true,60," followed by the two default
            // fields.
            return BatteryExtenderProvider.Write(BatteryExtenderStatusCode.BatteryExtenderSettingImplementationReported, _key,
                Device.Format(true, isSelected, userValue, Field(3), Field(4)));
        }

        /// <summary>
        /// The base accepts any value; slider settings override this with their range.
        /// </summary>
        internal virtual bool IsValid(T value)
        {
            return true;
        }

        /// <summary>
        /// GetList drops empty entries, so "a,,b" gives two fields and the later ones move down; an
        /// index past the end throws.
        /// </summary>
        private string Field(int index)
        {
            return Device.GetList(_key)[index];
        }

        private static T Parse(string text)
        {
            // Uses the invariant culture: "60" becomes 60 for int and "true" or "True" becomes
            // true for bool; other text throws FormatException.
            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A setting shown on a slider. In preview mode the slider moves the system value at once;
    /// leaving preview mode puts back the value the system had when it began.
    /// </summary>
    public abstract class BatteryExtenderSliderSetting : BatteryExtenderSetting<int>
    {
        /// <summary>
        /// The key of the live system value, separate from the stored battery extender setting.
        /// </summary>
        private readonly string _systemKey;
        /// <summary>
        /// The value ExitPreviewMode writes back.
        /// </summary>
        private int _cachedSystemValue;

        internal BatteryExtenderSliderSetting(string name, string systemKey, SettingSliderData sliderData) : base(name)
        {
            _systemKey = systemKey;
            SliderData = sliderData;
        }

        public SettingSliderData SliderData { get; private set; }

        public bool GetSystemValue(ref int value)
        {
            // When the text is not an integer, TryParse sets value to 0 and the method returns
            // false.
            return int.TryParse(Device.Get(_systemKey), out value);
        }

        public void SetSystemValue(int value)
        {
            Device.Set(_systemKey, value);
        }

        public void SetCachedSystemValue(int value)
        {
            _cachedSystemValue = value;
        }

        public void EnterPreviewMode(bool isBeActive)
        {
            // Reads straight into the cache, so a failed read leaves 0 there and a later
            // ExitPreviewMode writes 0.
            GetSystemValue(ref _cachedSystemValue);
        }

        public void ExitPreviewMode(bool userCancelledChanges)
        {
            // Writes the cache back unconditionally; SetCachedSystemValue can change what is put
            // back.
            SetSystemValue(_cachedSystemValue);
        }

        internal override bool IsValid(int value)
        {
            // Bounds are inclusive and the step is not checked: keyboard 30 passes, brightness 101
            // gives NotAllowed.
            return value >= SliderData.Minimum && value <= SliderData.Maximum;
        }
    }

    public class SettingSliderData
    {
        internal SettingSliderData(double minimum, double maximum, double tickFrequency)
        {
            Minimum = minimum;
            Maximum = maximum;
            TickFrequency = tickFrequency;
        }

        public double Minimum { get; private set; }
        public double Maximum { get; private set; }
        public double TickFrequency { get; private set; }

        public IEnumerable<double> Ticks
        {
            // Count is floor((Maximum - Minimum) / TickFrequency) + 1, so keyboard gives 100/25 +
            // 1 = 5 ticks (0, 25, 50, 75, 100) and brightness gives 101; the sequence is rebuilt
            // on each enumeration.
            get { return Enumerable.Range(0, (int)((Maximum - Minimum) / TickFrequency) + 1).Select(i => Minimum + i * TickFrequency); }
        }
    }

    public class ScreenBrightnessSetting : BatteryExtenderSliderSetting
    {
        internal ScreenBrightnessSetting() : base("ScreenBrightness", "Screen.Brightness", new SettingSliderData(0, 100, 1)) { }
    }

    public class KeyboardIlluminationSetting : BatteryExtenderSliderSetting
    {
        internal KeyboardIlluminationSetting() : base("KeyboardIllumination", "Keyboard.Level", new SettingSliderData(0, 100, 25)) { }
    }

    /// <summary>
    /// Not a slider, so the base IsValid accepts any int.
    /// </summary>
    public class ReduceCPUPowerSetting : BatteryExtenderSetting<int>
    {
        internal ReduceCPUPowerSetting() : base("ReduceCpuPower") { }
    }

    public class MuteSoundSetting : BatteryExtenderSetting<bool>
    {
        internal MuteSoundSetting() : base("MuteSound") { }
    }

    public class DisableBluetoothSetting : BatteryExtenderSetting<bool>
    {
        internal DisableBluetoothSetting() : base("DisableBluetooth") { }
    }

    public class DisableWLANSetting : BatteryExtenderSetting<bool>
    {
        internal DisableWLANSetting() : base("DisableWlan") { }
    }

    public class DisableWWANSetting : BatteryExtenderSetting<bool>
    {
        internal DisableWWANSetting() : base("DisableWwan") { }
    }

    public class DisableWiGigSetting : BatteryExtenderSetting<bool>
    {
        internal DisableWiGigSetting() : base("DisableWiGig") { }
    }
}
