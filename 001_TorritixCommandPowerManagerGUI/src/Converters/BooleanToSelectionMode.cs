/*
 * Maps a bool to a list SelectionMode and back: true selects Multiple, and everything else,
 * including null or a non-bool, selects Single.
 */
namespace Torritix.CommandPowerManager.GUI.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    
    [ValueConversion(typeof(Boolean), typeof(SelectionMode))]
    public class BooleanToSelectionMode : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? val = value as bool?;

            SelectionMode mode = SelectionMode.Single;

            if(val == true)
            {
                mode = SelectionMode.Multiple;
            }

            return mode;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Multiple converts back to true. Single, Extended, null and non-SelectionMode
            // values all give false, so Extended does not round-trip.
            SelectionMode? mode = value as SelectionMode?;
            return ( mode == SelectionMode.Multiple);
        }
    }
}
