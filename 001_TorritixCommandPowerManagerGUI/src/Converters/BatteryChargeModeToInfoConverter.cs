/*
 * Produces the localized info text for a BatteryChargeMode, reading it from the application
 * resources. Each of the seven named modes has its own Info key, and any other mode value maps to
 * the unknown-info key. A null or wrongly typed input maps to the generic unknown-value key
 * instead. A failed lookup is swallowed and leaves the result as an empty string.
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
    public class BatteryChargeModeToInfoConverter : IValueConverter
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
            // The nullable as-cast avoids an exception for null or foreign inputs and sends them
            // to the else branch below.
            BatteryChargeMode? charge = value as BatteryChargeMode?;

            /// default
            string localeKey = string.Empty;

            // Only FindResource can throw inside this block. When it does, no assignment
            // completes, so localeKey keeps its empty default.
            try
            {
                if (charge != null)
                {
                    switch (charge)
                    {
                        case BatteryChargeMode.Adaptive:

                            localeKey = Application.Current.FindResource("localChargeAdaptiveInfo") as string;

                            break;
                        case BatteryChargeMode.Standard:

                            localeKey = Application.Current.FindResource("localChargeStandardInfo") as string;

                            break;
                        case BatteryChargeMode.PrimarilyAC:

                            localeKey = Application.Current.FindResource("localChargePrimarilyACInfo") as string;

                            break;
                        case BatteryChargeMode.Express:

                            localeKey = Application.Current.FindResource("localChargeExpressInfo") as string;

                            break;
                        case BatteryChargeMode.Custom:

                            localeKey = Application.Current.FindResource("localChargeCustomInfo") as string;

                            break;
                        case BatteryChargeMode.Warranty:

                            localeKey = Application.Current.FindResource("localChargeWarrantyInfo") as string;

                            break;
                        case BatteryChargeMode.Advanced:

                            // This reads the same localChargeAdvancedInfo key that
                            // BatteryChargeModeModifiableToInfoConverter uses for its
                            // AdvancedChargeMode flag, so both show one text.
                            localeKey = Application.Current.FindResource("localChargeAdvancedInfo") as string;

                            break;
                        default:

                            localeKey = Application.Current.FindResource("localChargeUnknownInfo") as string;

                            break;
                    }
                }
                else
                {
                    // Non-mode input gets the generic unknown text, not localChargeUnknownInfo.
                    localeKey = Application.Current.FindResource("localValueUnknown") as string;
                }
            }
            catch
            {
            }

            // The result can also be null when a key exists but holds a non-string resource, since
            // each lookup uses an as-cast.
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
            throw new NotImplementedException();
        }

        #endregion public methods
    }
}
