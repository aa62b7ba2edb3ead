namespace Torritix.CommandPowerManager.GUI.Converters
{
    #region using

    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows;
    using System.Windows.Markup;
    using Torritix.CommandPowerManager.GUI.ViewModels;

    #endregion using

    /// <summary>
    /// PowerChargerStateToVisibilityConverter class
    /// </summary>
    [ValueConversion(typeof(PowerChargerState), typeof(Visibility))]
    public class PowerChargerStateToVisibilityConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Gets or sets the State property
        /// </summary>
        public PowerChargerState State { get; set; }


        /// <summary>
        /// Gets or sets the StateTrueVisibility property
        /// </summary>
        public Visibility StateTrueVisibility { get; set; }


        /// <summary>
        /// Gets or sets the StateFalseVisibility property
        /// </summary>
        public Visibility StateFalseVisibility { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="PowerChargerStateToVisibilityConverter" /> class
        /// </summary>
        public PowerChargerStateToVisibilityConverter()
        {
            StateTrueVisibility = Visibility.Collapsed;
            StateFalseVisibility = Visibility.Visible;
            State = PowerChargerState.ACPowerCharging;
        }


        /// <summary>
        /// ProvideValue
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }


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
                /// equal
                if ((PowerChargerState)value == State)
                {
                    return StateTrueVisibility;
                }
                else
                {
                    return StateFalseVisibility;
                }
            }
            catch (Exception)
            {

            }
            
            return StateFalseVisibility;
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
            throw new NotImplementedException();
        }
    }
}
