/*
 * Returns the localized health label for a multi-binding whose first value is a BatteryHealthState
 * and second a BatteryManufacturerType. Missing input gives the value-unknown label, a
 * non-Torritix battery gives the not-available label, and each listed state gives its own label.
 * The selected key is looked up in the application resources.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(BatteryHealthState), typeof(string))]
    public class HealthStateToTextMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // This key covers missing input: a null or unset value, fewer than two values, or a
            // first value that is not a BatteryHealthState.
            string resourceReference = "localValueUnknown";

            try
            {
                if (values[0] != null && values[0] != DependencyProperty.UnsetValue &&
                        values[1] != null && values[1] != DependencyProperty.UnsetValue)
                {
                    var healthState = values[0] as BatteryHealthState?;
                    var manufacturer = values[1] as BatteryManufacturerType?;

                    if (healthState != null)
                    {
                        // For another maker's battery, the not-available label replaces whatever
                        // state is reported. A Good reading from such a battery is therefore never
                        // shown.
                        if (manufacturer == BatteryManufacturerType.NonTorritixBattery)
                        {
                            resourceReference = "localValueNotAvailable";
                        }
                        else
                        {
                            switch (healthState.Value)
                            {
                                case BatteryHealthState.Excellent:
                                    resourceReference = "localHealthExcellent";
                                    break;
                                case BatteryHealthState.Good:
                                    resourceReference = "localHealthGood";
                                    break;
                                case BatteryHealthState.Fair:
                                    resourceReference = "localHealthFair";
                                    break;
                                case BatteryHealthState.Poor:
                                    resourceReference = "localHealthPoor";
                                    break;
                                case BatteryHealthState.Error:
                                    resourceReference = "localHealthError";
                                    break;
                                // States without their own label use localHealthStateUnknown,
                                // which differs from the localValueUnknown used for missing input.
                                default:
                                    resourceReference = "localHealthStateUnknown";
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }

            // The resource object is returned as found, not converted to a string. The lookup is
            // outside the try, so a missing key throws.
            return Application.Current.FindResource(resourceReference);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
