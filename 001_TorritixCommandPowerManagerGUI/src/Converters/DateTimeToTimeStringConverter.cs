/*
 * Formats a DateTime as a short time string, and parses typed time text back into a DateTime on
 * the current local day, rounded to the nearest quarter hour. ConvertBack first tries the
 * culture's exact short time pattern. If that fails, it falls back to a lenient hand parse that
 * accepts a bare hour, hour and minute with loose spacing, and AM/PM designators. Text that cannot
 * be parsed gives DependencyProperty.UnsetValue, so the bound source keeps its time; if rounding
 * fails, the unrounded time is returned.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using Torritix.CommandPowerManager.GUI.Utility;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateTimeToTimeStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string timeString = string.Empty;
            try
            {
                // A value that is not a boxed DateTime leaves the empty string.
                timeString = ((DateTime)value).ToShortTimeString();
            }
            catch (Exception)
            {
            }
            return timeString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This value is returned when parsing throws before any time is built.
            DateTime result = DateTime.MinValue;
            try
            {
                bool isValid = false;
                // A null value makes Trim throw before any parse, so the catch returns
                // DependencyProperty.UnsetValue.
                string timeString = (string)value;

                // Test if string is a valid format from the picker.
                isValid = DateTime.TryParseExact(timeString.Trim(), culture.DateTimeFormat.ShortTimePattern, culture, System.Globalization.DateTimeStyles.None, out result);

                // A failed TryParseExact resets result to DateTime.MinValue. For empty text,
                // rounding then turns that into midnight of today.
                if ((isValid == false) && (!String.IsNullOrEmpty(timeString)))
                {
                    int hour = 0;
                    int minute = 0;
                    bool isPm = false;
                    bool isAm = false;

                    // Without a time separator, the whole text must parse as an integer hour, so
                    // "9" gives 09:00. Any other character, such as a designator, makes
                    // Int32.Parse throw.
                    if (!(timeString.Contains(culture.DateTimeFormat.TimeSeparator)))
                    {
                        hour = Int32.Parse(timeString);
                    }
                    else
                    {
                        // The PM and AM tests ignore case. AM only matters for 12 AM, which is
                        // hour 0.
                        if (timeString.ToUpper().Contains(culture.DateTimeFormat.PMDesignator.ToUpper()))
                        {
                            isPm = true;
                        }
                        else if (timeString.ToUpper().Contains(culture.DateTimeFormat.AMDesignator.ToUpper()))
                        {
                            isAm = true;
                        }

                        // Remove any AM/PM suffixes
                        timeString = timeString.Replace(culture.DateTimeFormat.PMDesignator, string.Empty);
                        // Each designator is removed as given and in upper and lower case, so only
                        // digits, separators and spaces should remain for the split.
                        timeString = timeString.Replace(culture.DateTimeFormat.PMDesignator.ToUpper(), string.Empty);
                        timeString = timeString.Replace(culture.DateTimeFormat.PMDesignator.ToLower(), string.Empty);
                        timeString = timeString.Replace(culture.DateTimeFormat.AMDesignator, string.Empty);
                        timeString = timeString.Replace(culture.DateTimeFormat.AMDesignator.ToUpper(), string.Empty);
                        timeString = timeString.Replace(culture.DateTimeFormat.AMDesignator.ToLower(), string.Empty);

                        //Remove spaces between numbers and divider.
                        string[] parts = timeString.Split(new[] { culture.DateTimeFormat.TimeSeparator, " " }, StringSplitOptions.RemoveEmptyEntries);
                        // RemoveEmptyEntries drops the blanks left by spaces around the separator,
                        // so "7 : 30 pm" splits into "7" and "30".
                        int numParts = parts.Length;
                        // A trailing separator such as "7:" leaves one part, which is read as the
                        // hour alone. Parts after the second are ignored.
                        if (numParts == 1)
                        {
                            hour = Int32.Parse(parts[0]);
                            minute = 0;
                        }
                        else
                        {
                            hour = Int32.Parse(parts[0]);
                            minute = Int32.Parse(parts[1]);
                        }
                    }
                    // PM adds 12 only to hours below 12, so 12 PM stays 12:00 and 7 PM becomes
                    // 19:00, while 12 AM becomes 00:00. An hour or minute out of range makes the
                    // constructor throw, and the catch returns DependencyProperty.UnsetValue.
                    if (isAm && hour == 12)
                    {
                        hour = 0;
                    }
                    if (isPm && hour < 12)
                    {
                        result = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour + 12, minute, 0, 0, DateTimeKind.Local);
                    }
                    else
                    {
                        result = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, minute, 0, 0, DateTimeKind.Local);
                    }
                }

                // Round the time out to 15 min. increments based on the minutes
                int min = result.Minute;
                // Minutes 0-7 round to :00, 8-22 to :15, 23-37 to :30, 38-52 to :45, and 53-59 to
                // the next hour. For example, 10:40 becomes 10:45 and 10:55 becomes 11:00. Every
                // branch also resets the date to today.
                if (min < 8)
                {
                    result = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, result.Hour, 0, 0, 0, DateTimeKind.Local);
                }
                else if (min < 23)
                {
                    result = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, result.Hour, 15, 0, 0, DateTimeKind.Local);
                }
                else if (min < 38)
                {
                    result = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, result.Hour, 30, 0, 0, DateTimeKind.Local);
                }
                else if (min < 53)
                {
                    result = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, result.Hour, 45, 0, 0, DateTimeKind.Local);
                }
                else
                {
                    // When result.Hour is 23, this asks for hour 24, which the DateTime
                    // constructor rejects. The catch then returns the unrounded value, so 23:55
                    // stays 23:55.
                    result = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, result.Hour + 1, 0, 0, 0, DateTimeKind.Local);
                }

            }
            catch (Exception)
            {
                // Parsing failed, so no time is written back.
                if (result == DateTime.MinValue)
                {
                    return DependencyProperty.UnsetValue;
                }
            }
            return result;
        }
        #endregion
    }
}
