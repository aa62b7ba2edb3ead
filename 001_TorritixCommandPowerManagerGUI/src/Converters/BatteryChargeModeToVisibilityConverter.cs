/*
 * Shows or hides an element depending on whether a bound BatteryChargeMode equals the State set on
 * the converter. Because it is a MarkupExtension, it can be declared inline in a binding with its
 * properties set there.
 */
using Torritix.CommandPowerManager.Objects;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(BatteryChargeMode), typeof(Visibility))]
    public class BatteryChargeModeToVisibilityConverter : MarkupExtension, IValueConverter
    {
        public BatteryChargeMode State { get; set; }
        public Visibility StateTrueVisibility { get; set; }
        public Visibility StateFalseVisibility { get; set; }

        public BatteryChargeModeToVisibilityConverter()
        {
            // The defaults invert the usual sense: a match collapses the element and any other
            // mode shows it. With State left at Unknown, the element hides only for an unknown
            // mode.
            this.StateTrueVisibility = Visibility.Collapsed;
            this.StateFalseVisibility = Visibility.Visible;
            this.State = BatteryChargeMode.Unknown;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning the instance lets each inline XAML use act as its own converter, carrying
            // that use's property values.
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return ((BatteryChargeMode)value == this.State) ? this.StateTrueVisibility : this.StateFalseVisibility;
            }
            catch (Exception ex)
            {
          
            }

            // Reached only when the unboxing cast throws, for example on a null value. The
            // exception is swallowed and the element gets the no-match visibility.
            return this.StateFalseVisibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
