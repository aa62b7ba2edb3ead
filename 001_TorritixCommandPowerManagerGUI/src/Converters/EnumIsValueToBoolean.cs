/*
 * Converts a bound enum to true when it equals the ConverterParameter, and back again. This fits a
 * group of check or radio controls that share one enum property.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(Enum), typeof(bool))]
    public class EnumIsValueToBoolean : MarkupExtension, IValueConverter
    {
        public bool TrueResult { get; set; }
        public bool FalseResult { get; set; }

        public EnumIsValueToBoolean()
        {
            this.TrueResult = true;
            this.FalseResult = false;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool convertResult = false;

            try
            {
                // Equals on a boxed enum compares both type and value, so a string parameter never
                // matches. A null value throws, and the result becomes FalseResult.
                convertResult = value.Equals(parameter);
            }
            catch (Exception ex)
            {
              
            }

            return convertResult ? this.TrueResult : this.FalseResult;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a true state writes the parameter back to the source. Anything else returns
            // Binding.DoNothing, so unchecking one control leaves the source value unchanged.
            return value.Equals(true) ? parameter : Binding.DoNothing;
        }
    }
}
