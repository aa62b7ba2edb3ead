/*
 * The small enums the GUI names for features, batteries, charge modes, peak shift, thermal
 * management and the battery extender. Where the GUI spells one meaning two ways, both names
 * carry one value. BatteryHealthState is ordered: the converters compare with >=.
 */
using System;

namespace Torritix.CommandPowerManager.Objects
{
    /// <summary>
    /// PeakShifting shares PeakShift's value, so ToString of that value may give either name.
    /// </summary>
    public enum PowerManagerFeatures
    {
        BatteryInformation,
        AdvancedCharge,
        PeakShift,
        ThermalManagement,
        BatteryExtender,
        Alerts,
        PeakShifting = PeakShift
    }

    /// <summary>
    /// Powers of two, so BatteryInfoProvider can combine them with |.
    /// </summary>
    [Flags]
    public enum BatteryInformationFeatures
    {
        Health = 1,
        ChargeMode = 2,
        Manufacturer = 4,
        SerialNumber = 8,
        PiecePartId = 16
    }

    /// <summary>
    /// Values rise from Unknown (0) to Excellent (7); adding a member in the middle changes every
    /// &gt;= comparison above it.
    /// </summary>
    public enum BatteryHealthState
    {
        Unknown,
        NotAvailable,
        NotPresent,
        Error,
        Poor,
        Fair,
        Good,
        Excellent
    }

    public enum BatteryManufacturerType
    {
        Torritix,
        NonTorritixBattery,
        /// <summary>
        /// Enum.Parse accepts either spelling and gives the same value.
        /// </summary>
        NonTorritix = NonTorritixBattery
    }

    public enum BatteryType
    {
        Standard,
        Extended,
        ThreeYearWarranty
    }

    public enum BatteryConnection
    {
        Unknown,
        Primary,
        ModularBay,
        Slice
    }

    public enum BatteryChargeMode
    {
        Unknown,
        Standard,
        Express,
        PrimarilyAC,
        Adaptive,
        Custom,
        Warranty,
        Advanced,
        /// <summary>
        /// Aliases let the service's other spellings parse to the same mode.
        /// </summary>
        ExpressCharge = Express,
        ThreeYearWarranty = Warranty,
        AdvancedCharge = Advanced
    }

    public enum BatteryChargeModeModifyFlag
    {
        Allowed,
        NotSupported,
        WarrantyBattery,
        PolicyLocked,
        AdvancedChargeMode,
        Always
    }

    public enum PeakShiftState
    {
        FeatureDisabled,
        APEnabled,
        OffPeakModeEnabled,
        FastChargeModeEnabled,
        OnAC = APEnabled
    }

    [Flags]
    public enum ThermalModes
    {
        /// <summary>
        /// NA is 0, the empty set of modes.
        /// </summary>
        NA = 0,
        Optimized = 1,
        Cool = 2,
        Quiet = 4,
        UltraPerformance = 8
    }

    public enum AACModeOptions
    {
        NA,
        Off,
        On
    }

    public enum BatteryExtenderActionType
    {
        TurnOn,
        TurnOff,
        TurnOffBatteryExtender = TurnOff
    }

    public enum BatteryExtenderStatusCode
    {
        Success,
        NotSupported,
        NotAllowed,
        /// <summary>
        /// Returned by AcquireBatteryExtenderMutex when the wait times out.
        /// </summary>
        MutexTimeout,
        BatteryExtenderModeWMIMethodImplementationReported,
        BatteryExtenderSettingImplementationReported,
        /// <summary>
        /// Equal to Success, so a comparison with either name gives the same result.
        /// </summary>
        SUCCESSFUL = Success
    }
}
