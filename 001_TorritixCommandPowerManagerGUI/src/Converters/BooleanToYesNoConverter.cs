/*
 * Shows a bool as the localized yes or no text from the application resources and reads that text
 * back into a bool.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    /// <summary>
    /// BooleanToYesNoConverter class
    /// </summary>
    [ValueConversion(typeof(Boolean), typeof(string))]
    public class BooleanToYesNoConverter : IValueConverter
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
            try
            {
                // Any value that is not exactly true, including false, null or another type,
                // yields the no text.
                bool? val = value as bool?;
                string locale = "localNo";

                if (val == true)
                {
                    locale = "localYes";
                }

                return Application.Current.FindResource(locale);
            }
            catch
            {
                // A missing resource key ends here as an empty string instead of an exception.
                return string.Empty;
            }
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
            object yes = Application.Current.FindResource("localYes");

            // Matching is by the exact text of the yes resource, so any other string, including
            // the no text or a differently cased yes, converts to false. There is no catch here,
            // so a null value or a missing key throws to the caller.
            return value.ToString() == yes.ToString() ;
        }

        #endregion public methods
    }
}
