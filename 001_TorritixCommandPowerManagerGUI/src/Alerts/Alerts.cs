/*
 * Declares the codes that describe power adapter, battery, dock, USB-C, fan, wireless charging and
 * display alerts. Most of the enums are [Flags] bit sets over a 16-bit ushort. In those, each
 * member owns one bit, so several causes or remedies can be OR-ed into one value and tested with
 * HasFlag or a bit mask. BiosEventType and UserMessageCategory are plain numeric codes with
 * explicit hex values instead. PolicyValues is an int-based three-state setting.
 */
namespace Torritix.CommandPowerManager.GUI.Alerts
{
    using System;

    /// <summary>
    /// Each member is a single bit, so one value can hold several causes at once. For example,
    /// BelowSystemMinimum | UndersizeAdapter is 2 | 8 = 10, and a value of 0 means no cause bit is
    /// set.
    /// </summary>
    [Flags]
    public enum AdapterCause : ushort
    {
        AdapterUnknown = 1 << 0,
        BelowSystemMinimum = 1 << 1,
        BelowMinimumForExpressCharge = 1 << 2,
        UndersizeAdapter = 1 << 3
    }; // enum AdapterCause

    [Flags]
    public enum AdapterRemedy : ushort
    {
        AttachCorrectWattageAdapter = 1 << 0
    }

    [Flags]
    public enum BatteryCause : ushort
    {
        BatteryUnknown = 1 << 0,
        CommunicationIssue = 1 << 1,
        /// <summary>
        /// The four health levels are separate bits rather than a sequence of codes, so nothing in
        /// the type stops more than one of them from being set in the same value.
        /// </summary>
        HealthGood_Caution1 = 1 << 2,
        HealthFair_Caution2 = 1 << 3,
        HealthPoor_Replace = 1 << 4,
        HealthError_PermFail = 1 << 5,
        ReserveBatteryInsufficiantPower = 1 << 6,
        UnsupportedBatterySlice = 1 << 7
    }; // enum BatteryCause

    /// <summary>
    /// This enum is not marked [Flags] because the values 0x10 to 0x13 are distinct codes and
    /// OR-ing them gives no useful result. For example, StatusChange | UserMessage is 0x11 | 0x12 =
    /// 0x13, which reads as ThermalEvent.
    /// </summary>
    public enum BiosEventType : ushort
    {
        /// <summary>
        /// Key or button events.
        /// </summary>
        KeyOrButton = 0x0010,

        /// <summary>
        /// Status change events.
        /// </summary>
        StatusChange = 0x0011,

        /// <summary>
        /// User message events.
        /// </summary>
        UserMessage = 0x0012,

        /// <summary>
        /// Thermal events.
        /// </summary>
        ThermalEvent = 0x0013
    }; // enum BiosEventType

    [Flags]
    public enum DockCause : ushort
    {
        UnknownGenericProblem = 1 << 0,
        UsbConfiguration = 1 << 1,
        AudioConfiguration = 1 << 2,
        VideoConfiguration = 1 << 3,
        IOPortConfiguration = 1 << 4,
        MediaBay = 1 << 5,
        AttachedDeviceProblem = 1 << 6,
        UsbOverCurrent = 1 << 7,
        DeviceIncompatibility = 1 << 8,
        BatteryCannotPowerDockingStation = 1 << 9
    }; // enum DockCause

    [Flags]
    public enum DockRemedy : ushort
    {
        ReseatSystemInfo2 = 1 << 0,
        ReseatInfo2Device = 1 << 1,
        ReseatCauseDevice = 1 << 2,
        RemoveCauseDevice = 1 << 3,
        AttachPowerAdapterToDockingStation = 1 << 4
    }

    [Flags]
    public enum DualAdapterCause : ushort
    {
        DualAdapterError = 1 << 0,
        PowerIsFromNotebookAdapter = 1 << 1,
        DockAdapterBelowSystemMinimum = 1 << 2,
        NotebookAdapterBelowSystemMinimum = 1 << 3,
        DockAdapterBelowMinimumForExpressCharge = 1 << 4,
        NotebookAdapterBelowMinimumForExpressCharge = 1 << 5,
        DockAdapterUnknown = 1 << 6,
        NotebookAdapterUnknown = 1 << 7
    }; // enum DualAdapterCause

    [Flags]
    public enum FanFailureCause : ushort
    {
        MinimalCpuFanFailure = 1 << 0,
        MinimalGpuFanFailure = 1 << 1,
        CatastrophicFanFailure = 1 << 2
    };

    [Flags]
    public enum Info1Dock : ushort
    {
        Dock = 1 << 0,
        MediaSlice = 1 << 1,
        UnknownDevice = 1 << 2,
        UnsupportedDevice = 1 << 3,
        Left = 1 << 4,
        Right = 1 << 5
    }; // enum Info1Dock

    [Flags]
    public enum Info2Dock : ushort
    {
        Dock = 1 << 0,
        MediaBayDevice = 1 << 1,
        MediaSlice = 1 << 2,
        UnknownDevice = 1 << 3,
        UnsupportedDevice = 1 << 4,
        UsbDevice = 1 << 5
    }; // enum Info2Dock

    /// <summary>
    /// This enum is int-based and not [Flags], so UserControlled (2) is a third state of its own,
    /// not a combination of Off and On.
    /// </summary>
    public enum PolicyValues
    {
        Off = 0x00,
        On = 0x01,
        UserControlled = 0x02
    };

    [Flags]
    public enum PrivacyScreenCause : ushort
    {
        /// <summary>
        /// On and Off are separate bits, so a value of 3 with both set can be represented, and so
        /// can 0 with neither set.
        /// </summary>
        PrivacyScreenIsOff = 1 << 0,
        PrivacyScreenIsOn = 1 << 1
    }

    [Flags]
    public enum USTTModeCause : ushort
    {
        TurboModeIsOff = 1 << 0,
        TurboModeIsOn = 1 << 1
    }

    [Flags]
    public enum UsbCtypeBillboardCause : ushort
    {
        UsbDeviceNotRecognized = 1 << 0,
        UsbPortIncompatibility = 1 << 1,
        DisplayPortIncompatibility = 1 << 2,
        PowerPortIncompatibility = 1 << 3,
        DockPortDeviceIncompatibility = 1 << 4,
        DockFirmwareUpdateRequiresReboot = 1 << 5,
        NewDockConnectedFirmwareUpdateRequired = 1 << 6,
        NewModuleChangeFirmwareUpdateRequired = 1 << 7,
        DockTbtPortNotSupported = 1 << 8,
        UsbCDisplayPortHasVideoPriority = 1 << 9
    }; // enum UsbCtypeBillboardCause

    [Flags]
    public enum UsbCtypeDockCause : ushort
    {
        DockAttachmentDisabledSystemPort = 1 << 0,
        MultipleDocksNotSupported = 1 << 1,
        UsbCPowerAdapterNotSupported = 1 << 2,
        UsbCCableCapabilityBelowDockRequirement = 1 << 3,
        UsbCPortCapabilityBelowDockRequirement = 1 << 4,
        UsbCCableIncompatibleWithPort = 1 << 5,
        UsbCPortPartialFuncitonalitySinglePortOnly = 1 << 6,
        UsbCPortPartialFuncitonalityAlternatePortAvailable = 1 << 7,
        UsbCPortDockConnectedToDisplayPort = 1 << 8,
        UsbCDualCCableIsNotSupported = 1 << 9,
        UsbCDualCCableIsOnlySupported = 1 << 10,
        UsbCPortSinglePortVideoDataOnly = 1 << 11,
        UsbCDualCDockIsNotCompatible = 1 << 12,
        UsbCDualCDockNotFirmlyConnected = 1 << 13,
        UsbCDualCDockConnectionLimitation = 1 << 14,
        /// <summary>
        /// 1 &lt;&lt; 15 is 0x8000, the highest bit of a ushort, so this enum uses all 16 bits. A
        /// further member at 1 &lt;&lt; 16 (65536) would not fit the underlying type and would not
        /// compile.
        /// </summary>
        UsbCDockFanFailure = 1 << 15
    }; // enum UsbCtypeDockCause

    [Flags]
    public enum UsbCtypePowerCause : ushort
    {
        PowerAdapterConnectedToNonPowerInput = 1 << 0,
        PortPowerCapabilityBelowDeviceRequirement = 1 << 1,
        DockConnectedToNonPowerInput = 1 << 2,
        DockCurrentImbalance = 1 << 3
    }; // UsbCtypePowerCause

    /// <summary>
    /// These are plain codes, not bits. 0x0007 has no member, so a raw value of 7 cast to this type
    /// gives an unnamed value for which Enum.IsDefined returns false.
    /// </summary>
    public enum UserMessageCategory : ushort
    {
        NotebookAdapter = 0x0000,
        DockAdapter = 0x0001,
        DualAdapter = 0x0002,
        NotebookBattery = 0x0003,
        SliceBattery = 0x0004,
        DualBattery = 0x0005,
        Dock = 0x0006,
        UsbCtypeStatus = 0x0008,
        FanFailure = 0x0009,
        DockPower = 0x000A,
        WirelessCharging = 0x000B,
        PrivacyScreen = 0x000C,
        USTTModeChange = 0x000D
    }; // enum UserMessageCategory

    [Flags]
    public enum WirelessChargingCause : ushort
    {
        WirelessChargingThermalIssue = 1 << 0,
        WirelessChargingCoilOffset = 1 << 1
    };
} // namespace Torritix.CommandPowerManager.GUI.Alerts
