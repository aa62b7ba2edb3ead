namespace Torritix.CommandPowerManager.GUI.Converters
{
    #region using

    using System;
    using System.Windows.Media;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows;
    using System.Windows.Markup;

    #endregion using

    /// <summary>
    /// BooleanToBrushConverter class
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Brush))]
    public class BooleanToBrushConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Gets or sets the ValueTrueResult property
        /// </summary>
        public Brush ValueTrueResult { get; set; }
        
        
        /// <summary>
        /// Gets or sets the ValueFalseResult property
        /// </summary>
        public Brush ValueFalseResult { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanToBrushConverter"/> class
        /// </summary>
        public BooleanToBrushConverter()
        {
            ValueTrueResult = System.Windows.Media.Brushes.White;
            ValueFalseResult = System.Windows.Media.Brushes.Black;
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

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!System.Convert.ToBoolean(value))
            {
                return (ValueFalseResult);
            }
            else
            {
                return (ValueTrueResult);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (ValueTrueResult.Equals(value));
        }
        #endregion
    }
}
