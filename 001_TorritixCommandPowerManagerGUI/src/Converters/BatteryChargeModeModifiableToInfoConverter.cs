/*
 * Turns a BatteryChargeModeModifyFlag into a localized explanation for the UI, looking each text
 * up by key in the application resources. Allowed maps to an empty string, so no explanation is
 * shown. Each restricting flag gets its own resource text, and any other flag value gets the
 * generic unknown text. Every failure ends in an empty string, including a null or incompatible
 * input and a missing resource key.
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

    /// <summary>
    /// BatteryChargeModeModifiableToInfoConverter class
    /// </summary>
    [ValueConversion(typeof(BatteryChargeModeModifyFlag), typeof(string))]
    public class BatteryChargeModeModifiableToInfoConverter : IValueConverter
    {
        #region public methods

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            /// default
            string localeKey = string.Empty;

            // Unboxing a null or an incompatible value throws here, and FindResource throws for a
            // key not in the application resources. Both land in the empty catch, which leaves
            // localeKey at its empty default.
            try
            {
                switch ((BatteryChargeModeModifyFlag)value)
                {
                    case BatteryChargeModeModifyFlag.Allowed:
                        
                        // Allowed needs no message, so the empty string lets the bound text show
                        // nothing.
                        localeKey = string.Empty;

                        break;

                    case BatteryChargeModeModifyFlag.NotSupported:

                        // The as-cast gives null if the resource exists but is not a string.
                        localeKey = Application.Current.FindResource("localChargeModeInfoNotSupported")as string;

                        break;

                    case BatteryChargeModeModifyFlag.WarrantyBattery:

                        localeKey = Application.Current.FindResource("localChargeModeInfoWarrantyBattery") as string;

                        break;

                    case BatteryChargeModeModifyFlag.PolicyLocked:

                        localeKey = Application.Current.FindResource("localChargeModeInfoPolicy") as string;

                        break;

                    case BatteryChargeModeModifyFlag.AdvancedChargeMode:

                        localeKey = Application.Current.FindResource("localChargeAdvancedInfo") as string;

                        break;

                    // Reached by flag values with no named case, such as a number cast to the
                    // enum.
                    default:

                        localeKey = Application.Current.FindResource("localValueUnknown") as string;

                        break;
                }
            }
            catch (Exception)
            {
            }

            return localeKey;
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the flag-to-text direction is supported. A binding that writes back gets this
            // exception.
            throw new NotImplementedException();
        }

        #endregion public methods
    }
}
