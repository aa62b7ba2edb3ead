/*
 * Maps a BatteryChargeMode to a localized description text taken from the application resources by
 * key, with one key per named mode. A mode outside the named cases gets the unknown-description
 * text. A null or non-BatteryChargeMode input gets the generic unknown-value text instead. Any
 * exception during lookup, such as a key missing from the resources, makes the result an empty
 * string.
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
    public class BatteryChargeModeToDescriptionConverter : IValueConverter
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
            // An as-cast to a nullable enum gives null instead of throwing when value is null or a
            // type such as a string. That case is routed to the else branch below.
            BatteryChargeMode? charge = value as BatteryChargeMode?;

            /// default
            string localeKey = string.Empty;

            try
            {
                // Null here means the input was not a BatteryChargeMode. It is answered with the
                // generic unknown text, not the description-specific one.
                if (charge != null)
                {
                    // Null was excluded above, so the switch on the nullable value only meets real
                    // enum values.
                    switch (charge)
                    {
                        case BatteryChargeMode.Adaptive:

                            localeKey = Application.Current.FindResource("localChargeAdaptiveDescription") as string;

                            break;
                        case BatteryChargeMode.Standard:

                            localeKey = Application.Current.FindResource("localChargeStandardDescription") as string;

                            break;
                        case BatteryChargeMode.PrimarilyAC:

                            localeKey = Application.Current.FindResource("localChargePrimarilyACDescription") as string;

                            break;
                        case BatteryChargeMode.Express:

                            localeKey = Application.Current.FindResource("localChargeExpressDescription") as string;

                            break;
                        case BatteryChargeMode.Custom:

                            localeKey = Application.Current.FindResource("localChargeCustomDescription") as string;

                            break;
                        case BatteryChargeMode.Warranty:

                            localeKey = Application.Current.FindResource("localChargeWarrantyDescription") as string;

                            break;
                        case BatteryChargeMode.Advanced:

                            localeKey = Application.Current.FindResource("localChargeAdvancedDescription") as string;

                            break;
                        // Reached by a numeric value that is none of the seven named modes. It
                        // uses a description-specific unknown key, unlike the null case.
                        default:

                            localeKey = Application.Current.FindResource("localChargeUnknownDescription") as string;

                            break;
                    }
                }
                else
                {
                    localeKey = Application.Current.FindResource("localValueUnknown") as string;
                }
            }
            catch
            {
                // Only FindResource can throw in the try block, so any failed lookup yields an
                // empty description.
                localeKey = string.Empty;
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
            throw new NotImplementedException();
        }

        #endregion public methods
    }
}
