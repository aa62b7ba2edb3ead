/*
 * Maps DayOfWeek values to localized day names, looked up as application resources keyed "local"
 * plus the enum name. It maps those names back through a reverse dictionary that the constructor
 * builds once. Each converter instance therefore captures the resource strings present when it is
 * created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(DayOfWeek), typeof(string))]
    public class DayOfWeekToStringConverter : IValueConverter
    {
        public DayOfWeekToStringConverter()
        {
            // Populate the Lookup table with translated strings to utilize in ConvertBack
            _convertBackLookupTable = new Dictionary<string, DayOfWeek>();
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                // FindResource runs on Application.Current, so the application and its day
                // resources must exist when the converter is constructed. DayOfWeek.Monday looks
                // up "localMonday", and a missing key throws out of the constructor. Two days with
                // the same translated name would make Add throw on the duplicate.
                string dayString = Application.Current.FindResource(String.Format("local{0}", day)) as string;
                if (!string.IsNullOrEmpty(dayString))
                {
                    _convertBackLookupTable.Add(dayString, day);
                }
            }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = string.Empty;
            try
            {
                DayOfWeek day = (DayOfWeek)value;
                // A value that is not a DayOfWeek, or a missing key, leaves the empty string. A
                // resource that is not a string gives null.
                result = Application.Current.FindResource(String.Format("local{0}", day)) as string;
            }
            catch (Exception)
            {
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DayOfWeek result = DayOfWeek.Monday; // Default to Monday on an error.
            try
            {
                string dayString = (string)value;
                if (!String.IsNullOrEmpty(dayString))
                {
                    // The dictionary matches names exactly and case-sensitively. An unknown name
                    // throws KeyNotFoundException and falls back to Monday, as empty text does.
                    result = _convertBackLookupTable[dayString];
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        #endregion

        private Dictionary<string, DayOfWeek> _convertBackLookupTable;
    }
}
