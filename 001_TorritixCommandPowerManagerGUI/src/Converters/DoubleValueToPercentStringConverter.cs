using System;
using System.Windows;
using System.Windows.Data;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    // This converter solely exists to convert a double precision value into a string with a percent string appended *and vice versa*
    [ValueConversion(typeof(double), typeof(String))]
    public class DoubleValueToPercentStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = string.Empty;

            try
            {
                var dblValue = (double)value;
                result = $"{dblValue}%";
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        // Converts the string representation back into a double precision value
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = (double)0;

            try
            {
                var strValue = (string)value;
                strValue = strValue.Replace("%", string.Empty);
                if (!string.IsNullOrEmpty(strValue))
                {
                    result = double.Parse(strValue);
                }
            }
            catch (Exception ex)
            {
                // text that is not a number is not written back
                return DependencyProperty.UnsetValue;
            }

            return result;
        }
    }
}
