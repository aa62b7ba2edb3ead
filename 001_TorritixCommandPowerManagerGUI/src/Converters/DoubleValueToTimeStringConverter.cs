/*
 * Converts a count of minutes since midnight to a short time string and back, for two-way binding
 * of a time field. Convert swallows every exception and returns an empty string; ConvertBack returns
 * DependencyProperty.UnsetValue for text it cannot parse, so the bound source keeps its value.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(double), typeof(string))]
    public class DoubleValueToTimeStringConverter : IValueConverter
    {
        /// <summary>
        /// Converts double containing minutes from beginning of the day to a time display string (ie. 11:45)
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string timeString = string.Empty;
            try
            {
                // A value that is not a boxed double makes this cast throw, which leaves the empty
                // string.
                double minutes = (double)value;
                // Midnight of the current local day, so 705 minutes gives 11:45. A value of 1440
                // or more rolls into the next day and shows only its clock time. ToShortTimeString
                // formats with the thread's current culture.
                DateTime today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,0,0,0, DateTimeKind.Local);
                timeString = today.AddMinutes(minutes).ToShortTimeString();
            }
            catch (Exception)
            {
            }
            return timeString;
        }

        /// <summary>
        /// Converts a time display string (ie. 11:45) to a double containing the minutes elapsed from beginning of the day.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double minutes = 0;
            try
            {
                string timeString = (string)value;
                if (!String.IsNullOrEmpty(timeString))
                {
                    // Only hour and minute are kept, so "11:45" gives 11*60+45 = 705 and any
                    // seconds are dropped. Text that DateTime.Parse rejects ends in the catch and
                    // yields DependencyProperty.UnsetValue.
                    DateTime modifiedDate = DateTime.Parse(timeString);
                    minutes = modifiedDate.Hour * 60 + modifiedDate.Minute;
                }
            }
            catch (Exception)
            {
                return DependencyProperty.UnsetValue;
            }
            return minutes;
        }
    }
}
