/*
 * Shows or hides an element depending on whether a bound BatteryHealthState equals the State set
 * on the converter. It is declared inline as a markup extension.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(BatteryHealthState), typeof(Visibility))]
    public class HealthStateToVisibilityConverter : MarkupExtension, IValueConverter
    {
        public BatteryHealthState State { get; set; }
        public Visibility StateTrueVisibility { get; set; }
        public Visibility StateFalseVisibility { get; set; }

        public HealthStateToVisibilityConverter()
        {
            // By default a match collapses the element and every other state shows it. State
            // starts at Unknown, so without setters the element hides only for an unknown health
            // state.
            this.StateTrueVisibility = Visibility.Collapsed;
            this.StateFalseVisibility = Visibility.Visible;
            this.State = BatteryHealthState.Unknown;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning the instance lets each inline XAML use act as its own converter with its
            // own property values.
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return ((BatteryHealthState)value == this.State) ? this.StateTrueVisibility : this.StateFalseVisibility;
            }
            catch (Exception ex)
            {
            }

            // Reached only when the cast throws, for example on null. The result is always
            // Collapsed here, whatever StateFalseVisibility is set to.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
