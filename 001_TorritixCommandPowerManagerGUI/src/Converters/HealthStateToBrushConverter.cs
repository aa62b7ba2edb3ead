/*
 * Picks a brush for a battery health display. Each instance holds a threshold State. A bound
 * health value at or above that threshold gets the brush for its own level, while a value below
 * it, NotAvailable, or input that is not a BatteryHealthState gets EmptyBrush. Brushes come from
 * application resources by default and can be replaced from XAML.
 */
using Torritix.CommandPowerManager.Objects;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(BatteryHealthState), typeof(Brush))]
    public class HealthStateToBrushConverter : MarkupExtension, IValueConverter
    {
        public BatteryHealthState State { get; set; }
        public Brush ExcellentBrush { get; set; }
        public Brush GoodBrush { get; set; }
        public Brush FairBrush { get; set; }
        public Brush PoorBrush { get; set; }
        public Brush EmptyBrush { get; set; }
        
        /// <summary>
        /// Because the constructor reads Application.Current resources, the application and these
        /// keys must exist before an instance is created. FindResource throws on a missing key, and
        /// the as-cast yields null for a resource that is not a SolidColorBrush. Excellent and Good
        /// share one brush by default.
        /// </summary>
        public HealthStateToBrushConverter()
        {
            this.State = BatteryHealthState.Unknown;
            this.ExcellentBrush = Application.Current.FindResource("BrushDarkGreen") as SolidColorBrush;
            this.GoodBrush = Application.Current.FindResource("BrushDarkGreen") as SolidColorBrush;
            this.FairBrush = Application.Current.FindResource("BrushYellow") as SolidColorBrush;
            this.PoorBrush = Application.Current.FindResource("BrushRed") as SolidColorBrush;
            this.EmptyBrush = Application.Current.FindResource("BrushBlue") as SolidColorBrush;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Brush resultBrush = this.EmptyBrush;

            try
            {
                var healthState = (BatteryHealthState)value;
                // The comparison uses the enum's underlying numbers, so the result depends on the
                // declaration order of BatteryHealthState. For example, with State set to Fair,
                // Good passes only if Good is numbered at or above Fair. NotAvailable is excluded
                // explicitly, whatever its number.
                if (healthState != BatteryHealthState.NotAvailable && healthState >= this.State)
                {
                    switch (healthState)
                    {
                        case BatteryHealthState.Excellent:
                            resultBrush = this.ExcellentBrush;
                            break;
                        case BatteryHealthState.Good:
                            resultBrush = this.GoodBrush;
                            break;
                        case BatteryHealthState.Fair:
                            resultBrush = this.FairBrush;
                            break;
                        case BatteryHealthState.Poor:
                            resultBrush = this.PoorBrush;
                            break;
                        // Any state that passes the threshold but has no brush of its own keeps
                        // EmptyBrush. Unknown is one such case, since it passes the default
                        // threshold.
                        default:
                            break;
                    }
                }
                else
                {
                    resultBrush = this.EmptyBrush;
                }
            }
            catch (Exception ex)
            {
                // Reached when the unboxing cast throws on null or on a value that is not a
                // BatteryHealthState.
                resultBrush = this.EmptyBrush;
            }

            return resultBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
