/*
 * Chooses a filled or empty circle geometry for one health indicator. The circle is filled when
 * the bound health state is at or above this instance's State threshold and is not NotAvailable.
 * The geometry keys can be set from XAML and are resolved against the application resources on
 * each conversion.
 */
using Torritix.CommandPowerManager.Objects;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Torritix.CommandPowerManager.GUI.Converters
{
    [ValueConversion(typeof(BatteryHealthState), typeof(Vector))]
    public class HealthStateToHealthCircleVectorImageConverter : MarkupExtension, IValueConverter
    {
        public BatteryHealthState State { get; set; }
        public string StateTrueVector { get; set; }
        public string StateFalseVector { get; set; }

        public HealthStateToHealthCircleVectorImageConverter()
        {
            this.StateTrueVector = "GeometryBatteryHealthCircleFilled";
            this.StateFalseVector = "GeometryBatteryHealthCircleEmpty";
            this.State = BatteryHealthState.Unknown;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This literal empty-circle key, not StateFalseVector, is what is returned when the
            // cast throws on null or on a value that is not a BatteryHealthState.
            string resultVector = "GeometryBatteryHealthCircleEmpty";

            try
            {
                var convertResult = false;
                var healthState = (BatteryHealthState)value;

                // Ordering follows the enum's numeric values. With the default threshold of
                // Unknown, any state numbered at or above Unknown, other than NotAvailable, fills
                // the circle.
                if(healthState != BatteryHealthState.NotAvailable && healthState >= this.State)
                {
                    convertResult = true;
                }

                resultVector = (convertResult) ? this.StateTrueVector : this.StateFalseVector;
            }
            catch (Exception ex)
            {
             
            }

            return Application.Current.FindResource(resultVector);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
