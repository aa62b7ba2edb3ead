/*
 * Shows or hides an element depending on whether a bound PeakShiftState equals the State set on
 * the converter. With the defaults, the element collapses when the feature is disabled and shows
 * for every other state.
 */
using Torritix.CommandPowerManager.Objects;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(PeakShiftState), typeof(Visibility))]
    public class PeakShiftStateToVisibilityConverter : MarkupExtension, IValueConverter
    {
        public PeakShiftState State { get; set; }
        public Visibility StateTrueVisibility { get; set; }
        public Visibility StateFalseVisibility { get; set; }

        public PeakShiftStateToVisibilityConverter()
        {
            this.StateTrueVisibility = Visibility.Collapsed;
            this.StateFalseVisibility = Visibility.Visible;
            this.State = PeakShiftState.FeatureDisabled;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning the instance lets each inline XAML use carry its own State and
            // visibilities.
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return ((PeakShiftState)value == this.State) ? this.StateTrueVisibility : this.StateFalseVisibility;
            }
            catch (Exception ex)
            {

            }

            // Reached when the cast throws, for example on null. The element then gets
            // StateFalseVisibility, which is visible by default.
            return this.StateFalseVisibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
