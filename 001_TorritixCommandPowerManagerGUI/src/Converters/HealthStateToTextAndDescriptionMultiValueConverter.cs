/*
 * Builds a two-line string for a multi-binding whose first value is a BatteryHealthState and
 * second a BatteryManufacturerType: the health label, a newline, then its description. Both keys
 * start at unknown values. They change only when both inputs are set and the first is a
 * BatteryHealthState, at which point each listed state picks a matching pair of label and
 * description keys.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(BatteryHealthState), typeof(string))]
    public class HealthStateToTextAndDescriptionMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string resourceReference = "localValueUnknown";
            string subResourceReference = "localHealthDescriptionStateUnknown";

            try
            {
                // Null inputs and DependencyProperty.UnsetValue from unresolved bindings keep both
                // default keys. An array with fewer than two entries throws, and the empty catch
                // does the same.
                if (values[0] != null && values[0] != DependencyProperty.UnsetValue &&
                        values[1] != null && values[1] != DependencyProperty.UnsetValue)
                {
                    // A second value of another type becomes null. Null is not NonTorritixBattery,
                    // so the state is still shown.
                    var manufacturer = values[1] as BatteryManufacturerType?;
                    var healthState = values[0] as BatteryHealthState?;

                    if (healthState != null)
                    {
                        // Only the label changes for another maker's battery. The description
                        // keeps its unknown-state text, so the result is the not-available label
                        // over the unknown description.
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
                                    subResourceReference = "localHealthDescriptionExcellent";
                                    break;
                                case BatteryHealthState.Good:
                                    resourceReference = "localHealthGood";
                                    subResourceReference = "localHealthDescriptionGood";
                                    break;
                                case BatteryHealthState.Fair:
                                    resourceReference = "localHealthFair";
                                    subResourceReference = "localHealthDescriptionFair";
                                    break;
                                case BatteryHealthState.Poor:
                                    resourceReference = "localHealthPoor";
                                    subResourceReference = "localHealthDescriptionPoor";
                                    break;
                                case BatteryHealthState.Error:
                                    resourceReference = "localHealthError";
                                    subResourceReference = "localHealthDescriptionError";
                                    break;
                                // States without their own pair use localHealthStateUnknown rather
                                // than localValueUnknown. This keeps a recognized but unlisted
                                // state distinct from missing input.
                                default:
                                    resourceReference = "localHealthStateUnknown";
                                    subResourceReference = "localHealthDescriptionStateUnknown";
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }

            // string.Format calls ToString on each resource, so a resource that is not a string
            // shows as its type name. Both lookups are outside the try, so a missing key throws
            // here. Example: Good gives the good label, a newline, then the good description.
            return string.Format("{0}\n{1}", Application.Current.FindResource(resourceReference), Application.Current.FindResource(subResourceReference));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
