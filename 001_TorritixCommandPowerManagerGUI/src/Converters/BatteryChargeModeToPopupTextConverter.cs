/*
 * Builds the short mode name shown in a popup for a BatteryChargeMode, reading localized names
 * from the application resources. Adaptive is the one mode whose text is composed: its name
 * followed by the recommended label in parentheses. Every other named mode returns its plain name.
 * Unknown mode values, null and wrongly typed inputs all share the generic unknown-value text, and
 * any lookup failure gives an empty string.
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
    public class BatteryChargeModeToPopupTextConverter : IValueConverter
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
            // Inputs that are not a BatteryChargeMode become null here and are handled by the else
            // branch.
            BatteryChargeMode? charge = value as BatteryChargeMode?;

            /// default
            string localeKey = string.Empty;

            // A missing key makes FindResource throw, and the empty catch then leaves the empty
            // default.
            try
            {
                if (charge != null)
                {
                    switch (charge)
                    {
                        case BatteryChargeMode.Adaptive:

                            // string.Format calls ToString on each found resource, so names such
                            // as Adaptive and Recommended give Adaptive (Recommended). Unlike the
                            // other cases, this one does not go through an as-string cast.
                            localeKey = string.Format("{0} ({1})", Application.Current.FindResource("localChargeAdaptive"),
                                Application.Current.FindResource("localRecommended"));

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
                        // Unlike the description and info converters, an unnamed mode value here
                        // shares the same unknown text as a null input.
                        default:

                            localeKey = Application.Current.FindResource("localValueUnknown") as string;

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
