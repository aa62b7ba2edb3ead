/*
 * Shows an element when a bound enum value contains the flag passed as ConverterParameter and
 * hides it otherwise. TrueResult and FalseResult can be swapped from XAML.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(Enum), typeof(Visibility))]
    public class EnumHasFlagToVisibilityConverter : MarkupExtension, IValueConverter
    {
        public Visibility TrueResult { get; set; }
        public Visibility FalseResult { get; set; }

        public EnumHasFlagToVisibilityConverter()
        {
            this.TrueResult = Visibility.Visible;
            this.FalseResult = Visibility.Collapsed;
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
                // Example: a value of A|B with parameter B gives TrueResult, and a zero parameter
                // always matches. A null value, a plain string parameter, or a parameter of a
                // different enum type throws, and the result stays false.
                convertResult = ((Enum)value).HasFlag((Enum)parameter);
            }
            catch (Exception ex)
            {
                
            }

            return convertResult ? this.TrueResult : this.FalseResult;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
