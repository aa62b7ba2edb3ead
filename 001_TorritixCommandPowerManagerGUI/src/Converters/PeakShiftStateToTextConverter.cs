/*
 * Turns a PeakShiftState into localized text about how the machine is powered, read from the
 * application resources. A disabled feature gives an empty string, so a bound label shows nothing.
 * A null value, a value of another type, or an unlisted state gives the unknown text.
 */
using Torritix.CommandPowerManager.Objects;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(PeakShiftState), typeof(string))]
    public class PeakShiftStateToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast gives null for null or for a value of another type, and null leads to
            // the unknown text below.
            var peakShiftState = value as PeakShiftState?;
            string resultText = string.Empty;

            try
            {
                if (peakShiftState != null)
                {
                    switch (peakShiftState.Value)
                    {
                        case PeakShiftState.FeatureDisabled:
                            resultText = string.Empty;
                            break;
                        case PeakShiftState.APEnabled:
                         // The as-cast yields null if a resource is not a string.
                         resultText = Application.Current.FindResource("localMainViewNormalACOperationWithFirstCharCapitalized") as string;
                            break;
                        case PeakShiftState.OffPeakModeEnabled:
                            resultText = Application.Current.FindResource("localOperateOnBattery") as string;
                            break;
                        case PeakShiftState.FastChargeModeEnabled:
                            resultText = Application.Current.FindResource("localOperateOnACNoCharge") as string;
                            break;
                        default:
                            resultText = Application.Current.FindResource("localValueUnknown") as string;
                            break;
                    }
                }
                else
                {
                    // Reached for null or mistyped input.
                    resultText = Application.Current.FindResource("localValueUnknown") as string;
                }
            }catch
            {
                
            }
            

            // Every FindResource here is inside the try, so a missing key is swallowed and
            // resultText keeps its empty initial value.
            return resultText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
