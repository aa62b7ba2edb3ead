/*
 * Looks up a geometry resource for the icon of a bound BatteryChargeMode. Each known charge mode
 * selects its own resource key, and any other input falls back to the unknown key. The chosen key
 * is then resolved from the application's resources. Conversion is one-way only.
 */
using Torritix.CommandPowerManager.Objects;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof (BatteryChargeMode), typeof (System.Windows.Vector))]
    public class BatteryChargeModeToVectorImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast to a nullable enum gives null instead of throwing when the value is null
            // or of an unrelated type, such as a string. Both cases keep the unknown geometry.
            var state = value as BatteryChargeMode?;
            // This key stays when the value is missing or has no case below. An example is a
            // number cast to the enum that matches none of its named members.
            string geometryValue = "GeometryBatterySettingUnknown";

            if (state != null)
            {

                switch (state.Value)
                {
                    case BatteryChargeMode.Adaptive:
                        geometryValue = "GeometryBatterySettingAdaptive";
                        break;
                    case BatteryChargeMode.Standard:
                        geometryValue = "GeometryBatterySettingStandard";
                        break;
                    case BatteryChargeMode.PrimarilyAC:
                        geometryValue = "GeometryBatterySettingPrimarilyAC";
                        break;
                    case BatteryChargeMode.ExpressCharge:
                        geometryValue = "GeometryBatterySettingExpress";
                        break;
                    case BatteryChargeMode.Custom:
                        geometryValue = "GeometryBatterySettingCustom";
                        break;
                    case BatteryChargeMode.ThreeYearWarranty:
                        geometryValue = "GeometryBatterySetting3YearWarranty";
                        break;
                    case BatteryChargeMode.AdvancedCharge:
                        geometryValue = "GeometryBatterySettingAdvancedCharge";
                        break;
                    default:
                        geometryValue = "GeometryBatterySettingUnknown";
                        break;
                }
            }

            // FindResource searches the application resources and throws if the key is absent, so
            // every key in the switch must be defined in a dictionary the application loads.
            return Application.Current.FindResource(geometryValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the source-to-target direction is supported, so a two-way binding that writes
            // back hits this exception.
            throw new NotSupportedException();
        }
    }
}
