/*
 * Turns a pair of bound values, a BatteryChargeMode and a BatteryManufacturerType, into the
 * localized name of the charge mode for display. Both inputs must be present before any text is
 * chosen: a null or DependencyProperty.UnsetValue in either slot yields an empty string. When the
 * battery is reported as a NonTorritixBattery, the mode is ignored and a not-available text is
 * shown. Otherwise each named mode maps to its own name and anything else to the unknown text. All
 * exceptions are swallowed, leaving an empty string.
 */
namespace Torritix.CommandPowerManager.GUI.Converters
{
    #region using
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls;
    using Torritix.CommandPowerManager.Objects;
    
    #endregion using

    [ValueConversion(typeof(BatteryChargeMode), typeof(string))]
    public class BatteryChargeModeToTextMultiValueConverter : IMultiValueConverter
    {
        #region public methods

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            /// default
            string localeKey = string.Empty;

            // A values array with fewer than two elements throws IndexOutOfRangeException in the
            // check below. The empty catch turns that into the empty default.
            try
            {
                // WPF passes UnsetValue when a binding in the MultiBinding cannot supply a value.
                // This guard keeps the result empty until both slots hold real values.
                if (values[0] == null || values[0] == DependencyProperty.UnsetValue
                    || values[1] == null || values[1] == DependencyProperty.UnsetValue)
                {
                }
                else
                {
                    BatteryChargeMode? charge = values[0] as BatteryChargeMode?;

                    // A null batteryType, from a value of another type, compares unequal to
                    // NonTorritixBattery below, so the mode name is still shown.
                    BatteryManufacturerType? batteryType = values[1] as BatteryManufacturerType?;

                    if (charge != null)
                    {
                        // The manufacturer check comes before the mode switch, so for such a
                        // battery every mode, including unknown ones, reads as not available. The
                        // check applies only when charge is not null.
                        if (batteryType == CommandPowerManager.Objects.BatteryManufacturerType.NonTorritixBattery)
                        {
                            localeKey = Application.Current.FindResource("localValueNotAvailable") as string;
                        }
                        else
                        {
                            switch (charge)
                            {
                                case BatteryChargeMode.Adaptive:

                                    localeKey = Application.Current.FindResource("localChargeAdaptive") as string;

                                    break;
                                case BatteryChargeMode.Standard:

                                    localeKey = Application.Current.FindResource("localChargeStandard") as string;
                                    
                                    break;
                                case BatteryChargeMode.PrimarilyAC:

                                    localeKey = Application.Current.FindResource("localChargePrimarilyAC") as string;

                                    break;
                                case BatteryChargeMode.Express:

                                    localeKey = Application.Current.FindResource("localChargeExpress") as string;

                                    break;
                                case BatteryChargeMode.Custom:

                                    localeKey = Application.Current.FindResource("localChargeCustom") as string;

                                    break;
                                case BatteryChargeMode.Warranty:

                                    localeKey = Application.Current.FindResource("localChargeWarranty") as string;

                                    break;
                                case BatteryChargeMode.Advanced:

                                    localeKey = Application.Current.FindResource("localChargeAdvanced") as string;

                                    break;
                                // Unnamed mode values share localValueUnknown with the null-charge
                                // branch below.
                                default:

                                    localeKey = Application.Current.FindResource("localValueUnknown") as string;

                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Reached when values[0] is set but is not a BatteryChargeMode, such as a
                        // string.
                        localeKey = Application.Current.FindResource("localValueUnknown") as string;
                    }
                }
            }
            catch (Exception)
            {
            }

            // The result can be null if a found resource is not a string, because each lookup uses
            // an as-cast.
            return localeKey;
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion public methods
    }
}
