/*
 * Converts a PowerChargerState into a localized status sentence read from the application
 * resources. Each of the three named states has its own key, and any other value gets the generic
 * unknown text. An unboxing or lookup failure is swallowed, and the result stays an empty string.
 */
namespace Torritix.CommandPowerManager.GUI.Converters
{
    #region using
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls;
    using Torritix.CommandPowerManager.GUI.ViewModels;
    
    #endregion using

    /// <summary>
    /// PowerChargerStateToInfoConverter class
    /// </summary>
    [ValueConversion(typeof(PowerChargerState), typeof(string))]
    public class PowerChargerStateToInfoConverter : IValueConverter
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

            try
            {
                // Unboxing null or an incompatible value throws here and reaches the empty catch,
                // which gives the empty default. Only a value that unboxes to PowerChargerState
                // reaches the switch.
                switch ((PowerChargerState)value)
                {
                    case PowerChargerState.ACPowerCharging:
                        
                        localeKey = Application.Current.FindResource("localPowerStateACPowerCharging") as string;

                        break;

                    case PowerChargerState.ACPowerNotCharging:

                        localeKey = Application.Current.FindResource("localPowerStateACPowerNotCharging") as string;

                        break;

                    case PowerChargerState.BatteryPower:

                        localeKey = Application.Current.FindResource("localPowerStateBatteryPower") as string;

                        break;

                    // Covers numeric values cast to PowerChargerState that match none of the three
                    // named states.
                    default:

                        localeKey = Application.Current.FindResource("localValueUnknown") as string;

                        break;
                }
            }
            catch (Exception)
            {
            }

            // The value can also be null if a key holds a non-string resource, because each lookup
            // uses an as-cast.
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
            // Only state-to-text is supported. A binding that writes back gets this exception.
            throw new NotImplementedException();
        }

        #endregion public methods
    }
}
