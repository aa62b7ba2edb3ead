/*
 * A one-way WPF binding converter that lower-cases a bound string with the culture the binding
 * passes in; converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    internal class StringToLowerCaseConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The as-cast turns a null or non-string value into null, so ToLower throws and
                // the catch returns an empty string instead of failing the binding.
                return (value as string).ToLower(culture);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
