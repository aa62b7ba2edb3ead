/*
 * Picks an icon resource for a BatteryChargeMode by mapping each named mode to a resource key. It
 * returns whatever object the application resources hold under that key. Unknown modes, null and
 * inputs of other types all fall back to the charge_unknown key. Unlike the text converters beside
 * it, there is no try/catch, so a key absent from the resources lets FindResource's exception
 * reach the binding.
 */
namespace Torritix.CommandPowerManager.GUI.Converters
{
    #region using
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using Torritix.CommandPowerManager.Objects;
    
    #endregion using

    /// <summary>
    /// BatteryChargeModeToImageConverter class
    /// </summary>
    [ValueConversion(typeof(BatteryChargeMode), typeof(BitmapImage))]
    public class BatteryChargeModeToImageConverter : IValueConverter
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
            // Null for a null input or one that is not a BatteryChargeMode, which routes it to the
            // unknown icon.
            BatteryChargeMode? charge = value as BatteryChargeMode?;

            /// default
            string vectorKey = "charge_unknown";

            if (charge != null)
            {
                switch (charge)
                {
                    case BatteryChargeMode.Adaptive:

                        vectorKey = "charge_adaptive";

                        break;
                    case BatteryChargeMode.Standard:

                        vectorKey = "charge_standard";

                        break;
                    case BatteryChargeMode.PrimarilyAC:

                        vectorKey = "charge_primarily_ac";

                        break;
                    case BatteryChargeMode.Express:

                        vectorKey = "charge_express";

                        break;
                    case BatteryChargeMode.Custom:

                        vectorKey = "charge_custom";

                        break;
                     case BatteryChargeMode.Warranty:

                        vectorKey = "charge_warranty";

                        break;
                     case BatteryChargeMode.Advanced:

                         vectorKey = "charge_advanced";

                         break;
                    // Covers values cast to the enum outside the seven named modes.
                    default:

                        vectorKey = "charge_unknown";
                    
                        break;
                }
            }
            else
            {
                vectorKey = "charge_unknown";
            }

            // The result is whatever object the resource holds, returned as is. The key must exist
            // in a dictionary reachable from Application.Current, or FindResource throws.
            return Application.Current.FindResource(vectorKey);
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
            throw new NotImplementedException();
        }

        #endregion public methods
    }
}
