/*
 * The batteries and the system's power state as the service reports them. Battery slots 1..6
 * are read afresh on every access, so a BatteryInfo stays current. A battery charges only while
 * the adapter is plugged in; the system level is the mean of the present batteries. The charge
 * mode may be changed only on a maker's battery that is not a warranty battery, not locked by
 * policy and not under advanced charge; the custom mode keeps start and stop within its limits.
 * A warranty battery reports the Warranty mode, any other the Advanced mode while advanced charge is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torritix.CommandPowerManager.Objects
{
    /// <summary>
    /// Dispose undoes the subscription made in the constructor; after it BatteryAdded and
    /// BatteryRemoved are no longer raised.
    /// </summary>
    public class BatteryInfoProvider : IDisposable
    {
        /// <summary>
        /// Slots 1 to MAXIMUM_BATTERY_COUNT are checked for presence.
        /// </summary>
        private const int MAXIMUM_BATTERY_COUNT = 6;

        public BatteryInfoProvider()
        {
            Device.Service.Changed += OnServiceChanged;
        }

        public event Action BatteryAdded;

        public event Action BatteryRemoved;

        public List<BatteryInfo> BatteryInformation
        {
            get
            {
                // Slots need not be contiguous: batteries in slots 1 and 3 give two entries, with
                // BiosId 1 and 3. Each access builds new objects.
                return Enumerable.Range(1, MAXIMUM_BATTERY_COUNT).Where(id => Device.GetBool("Battery" + id + ".Present"))
                    .Select(id => new BatteryInfo(id)).ToList();
            }
        }

        public int BatteryCount
        {
            // Scans every slot again, so a later BatteryInformation call may see a different
            // count.
            get { return BatteryInformation.Count; }
        }

        public bool IsBatteryConnected
        {
            get { return BatteryCount > 0; }
        }

        public BatteryInformationFeatures AvailableBatteryInformationFeatures
        {
            get
            {
                // The seed 0 makes an empty list mean no feature. Names are parsed
                // case-sensitively and an unknown name throws; "Health,SerialNumber" gives 1 | 8 =
                // 9.
                return Device.GetList("BatteryInformation.Features")
                    .Aggregate((BatteryInformationFeatures)0, (all, name) => all | (BatteryInformationFeatures)Enum.Parse(typeof(BatteryInformationFeatures), name));
            }
        }

        public bool IsSystemPluggedIn
        {
            get { return Device.GetBool("Adapter.Plugged"); }
        }

        public bool IsSystemCharging
        {
            // False when no battery is present.
            get { return BatteryInformation.Any(b => b.IsCharging); }
        }

        public int SystemChargeLevel
        {
            get
            {
                // One snapshot, so the count check and the average use the same list.
                var batteries = BatteryInformation;
                // Math.Round rounds halves to even: 75 and 50 average 62.5 and give 62.
                return batteries.Count == 0 ? 0 : (int)Math.Round(batteries.Average(b => b.ChargeLevel));
            }
        }

        public void Dispose()
        {
            Device.Service.Changed -= OnServiceChanged;
        }

        private void OnServiceChanged(ICollection<string> keys)
        {
            // One event per changed presence key. The value is read at handling time, so an added
            // or removed battery is told apart by its current state, and handlers get no slot id.
            foreach (var key in keys.Where(k => k.StartsWith("Battery") && k.EndsWith(".Present")))
            {
                var handler = Device.GetBool(key) ? BatteryAdded : BatteryRemoved;
                if (handler != null)
                    handler();
            }
        }
    }

    /// <summary>
    /// Holds only the slot id; every property asks the service again.
    /// </summary>
    public class BatteryInfo
    {
        private readonly string _key;

        internal BatteryInfo(int biosId)
        {
            BiosId = biosId;
            // For example "Battery2.", the prefix of every per-battery key.
            _key = "Battery" + biosId + ".";
        }

        public int BiosId { get; private set; }

        public int ChargeLevel
        {
            // int.Parse with the invariant culture; non-numeric text throws.
            get { return Device.GetInt(_key + "Level"); }
        }

        public bool IsCharging
        {
            // A battery that reports charging while the adapter is unplugged reads as not
            // charging.
            get { return Device.GetBool("Adapter.Plugged") && Device.GetBool(_key + "Charging"); }
        }

        public bool IsTorritixBattery
        {
            get { return Device.GetBool(_key + "Genuine"); }
        }

        public BatteryManufacturerType BatteryManufacturerType
        {
            get { return IsTorritixBattery ? BatteryManufacturerType.Torritix : BatteryManufacturerType.NonTorritixBattery; }
        }

        public string Manufacturer
        {
            get { return Device.Get(_key + "Manufacturer"); }
        }

        public string SerialNumber
        {
            get { return Device.Get(_key + "SerialNumber"); }
        }

        public string PiecePartId
        {
            get { return Device.Get(_key + "PiecePartId"); }
        }

        public BatteryHealthState Health
        {
            // GetEnum ignores case but throws on an unknown name, as do Type and Connection.
            get { return Device.GetEnum<BatteryHealthState>(_key + "Health"); }
        }

        public BatteryType Type
        {
            get { return Device.GetEnum<BatteryType>(_key + "Type"); }
        }

        public BatteryConnection Connection
        {
            get { return Device.GetEnum<BatteryConnection>(_key + "Connection"); }
        }

        /// <summary>
        /// The first matching check wins: a maker's warranty battery under a policy lock reports
        /// WarrantyBattery, and a battery not from the maker reports NotSupported whatever else
        /// holds.
        /// </summary>
        public BatteryChargeModeModifyFlag ChargeModeModifyState
        {
            get
            {
                if (!IsTorritixBattery)
                    return BatteryChargeModeModifyFlag.NotSupported;
                if (Type == BatteryType.ThreeYearWarranty)
                    return BatteryChargeModeModifyFlag.WarrantyBattery;
                if (Device.GetBool("ChargeMode.PolicyLocked"))
                    return BatteryChargeModeModifyFlag.PolicyLocked;
                if (Device.GetBool("AdvancedCharge.Active"))
                    return BatteryChargeModeModifyFlag.AdvancedChargeMode;
                return BatteryChargeModeModifyFlag.Allowed;
            }
        }

        /// <summary>
        /// Checks warranty before advanced charge and reads the stored mode only when neither
        /// applies; a stored Custom mode comes back with its stored start and stop.
        /// </summary>
        public BatteryChargeModeOption ChargeMode
        {
            get
            {
                if (Type == BatteryType.ThreeYearWarranty)
                    return Option(BatteryChargeMode.Warranty);
                if (Device.GetBool("AdvancedCharge.Active"))
                    return Option(BatteryChargeMode.Advanced);
                return Option(Device.GetEnum<BatteryChargeMode>(_key + "ChargeMode"));
            }
        }

        public List<BatteryChargeModeOption> ChargeModeOptions
        {
            // Names are parsed case-sensitively and an unknown one throws; a Custom entry carries
            // the battery's current start and stop.
            get { return Device.GetList(_key + "ChargeModes").Select(m => Option((BatteryChargeMode)Enum.Parse(typeof(BatteryChargeMode), m))).ToList(); }
        }

        /// <summary>Writes the option's mode (and custom start/stop) to the battery; useInterop as in MainProvider.</summary>
        public void SaveBatteryChargeMode(BatteryChargeModeOption option, bool useInterop)
        {
            // Any state but Allowed throws, with the flag in the message.
            var state = ChargeModeModifyState;
            if (state != BatteryChargeModeModifyFlag.Allowed)
                throw new InvalidOperationException("The charge mode of battery " + BiosId + " cannot be changed: " + state);
            // Options match by mode only, so a custom option with any start and stop passes when
            // Custom is offered.
            if (!ChargeModeOptions.Any(o => o.Value == option.Value))
                throw new ArgumentException("Battery " + BiosId + " does not offer the charge mode " + option.Value);
            var custom = option as CustomChargeModeOption;
            // Convert.ToString writes the enum name, such as "Custom".
            if (custom == null)
                Device.Set(_key + "ChargeMode", option.Value);
            else
                Device.Set(_key + "ChargeMode", option.Value, _key + "CustomStart", custom.Start, _key + "CustomStop", custom.Stop);
        }

        private BatteryChargeModeOption Option(BatteryChargeMode mode)
        {
            if (mode != BatteryChargeMode.Custom)
                return new BatteryChargeModeOption(mode);
            // Values read from the service skip the range checks that the Start and Stop setters
            // apply.
            return new CustomChargeModeOption((short)Device.GetInt(_key + "CustomStart"), (short)Device.GetInt(_key + "CustomStop"));
        }
    }

    public class BatteryChargeModeOption
    {
        internal BatteryChargeModeOption(BatteryChargeMode value)
        {
            Value = value;
        }

        public BatteryChargeMode Value { get; private set; }
    }

    /// <summary>Charges from Start up to Stop percent: Minimum &lt;= Start, Start + DeadBand &lt;= Stop &lt;= Maximum.</summary>
    public class CustomChargeModeOption : BatteryChargeModeOption
    {
        private short _start;
        private short _stop;

        internal CustomChargeModeOption(short start, short stop) : base(BatteryChargeMode.Custom)
        {
            _start = start;
            _stop = stop;
        }

        public short Minimum
        {
            get { return 50; }
        }

        public short Maximum
        {
            get { return 100; }
        }

        public short DeadBand
        {
            get { return 5; }
        }

        public short Start
        {
            get { return _start; }
            set
            {
                // The allowed Start depends on the current Stop: with Stop 80, Start may be 50 to
                // 75. Moving (60, 70) to (80, 95) needs Stop set first, because Start 80 exceeds
                // 70 - 5.
                if (value < Minimum || value > _stop - DeadBand)
                    throw new ArgumentOutOfRangeException("Start", value, string.Format("Start must lie between {0} and {1}.", Minimum, _stop - DeadBand));
                _start = value;
            }
        }

        public short Stop
        {
            get { return _stop; }
            set
            {
                // Stop must be at least Start + 5 and at most 100; with Start 60 that is 65 to
                // 100.
                if (value > Maximum || value < _start + DeadBand)
                    throw new ArgumentOutOfRangeException("Stop", value, string.Format("Stop must lie between {0} and {1}.", _start + DeadBand, Maximum));
                _stop = value;
            }
        }
    }
}
