/*
 * Converts a DateTime to a dial angle in degrees and back through Time.AngleFromTime and
 * Time.TimeFromAngle. Failures are swallowed, returning 0 degrees or the current time.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using Torritix.CommandPowerManager.GUI.Utility;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(DateTime), typeof(double))]
    public class DateTimeToAngleConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = 0.0;
            try
            {
                // A value that is not a boxed DateTime, or an exception from AngleFromTime, leaves
                // 0.0.
                result = Time.AngleFromTime((DateTime)value, AngleUnits.Degrees);
            }
            catch (Exception)
            {
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // DateTime.Now is returned when the value is not a boxed double or TimeFromAngle
            // throws.
            DateTime result = DateTime.Now;
            try
            {
                result = Time.TimeFromAngle((double)value, AngleUnits.Degrees);
            }
            catch (Exception)
            {
            }
            return result;
        }
        #endregion
    }
}
