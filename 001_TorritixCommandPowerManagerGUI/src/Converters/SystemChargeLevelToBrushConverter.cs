namespace Torritix.CommandPowerManager.GUI.Converters
{
    #region using
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Controls;
    using System.Windows.Markup;
    
    #endregion using

    /// <summary>
    /// SystemChargeLevelToBrushConverter class
    /// </summary>
    [ValueConversion(typeof(int), typeof(System.Windows.Media.Brush))]
    public class SystemChargeLevelToBrushConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Gets or sets the WarningLevel property
        /// </summary>
        public int WarningLevel { get; set; }


        /// <summary>
        /// Gets or sets the AlertLevel property
        /// </summary>
        public int AlertLevel { get; set; }


        /// <summary>
        /// Gets or sets the NormalBrush property
        /// </summary>
        public Brush NormalBrush { get; set; }


        /// <summary>
        /// Gets or sets the WarningBrush property
        /// </summary>
        public Brush WarningBrush { get; set; }


        /// <summary>
        /// Gets or sets the AlertBrush property
        /// </summary>
        public Brush AlertBrush { get; set; }


        /// <summary>
        /// Gets or sets the NonTorritixWarningBrush property
        /// </summary>
        public Brush NonTorritixWarningBrush { get; set; }

        /// <summary>
        /// Gets or sets the NonTorritixWarningLevel property
        /// </summary>
        public int NonTorritixWarningLevel { get; set; }

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemChargeLevelToBrushConverter"/> class
        /// </summary>
        public SystemChargeLevelToBrushConverter()
        {
            NonTorritixWarningLevel = 101;
            WarningLevel = 20;
            AlertLevel = 5;
            NormalBrush = Brushes.Blue;
            WarningBrush = Brushes.Orange;
            AlertBrush = Brushes.Red;
            NonTorritixWarningBrush = Brushes.Orange;
        }

        #endregion constructors

        #region public methods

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
            Brush brush = null;

            try
            {
                int level = (int)value;

                if (level == NonTorritixWarningLevel)
                {
                    brush = NonTorritixWarningBrush;
                }
                else if (level > WarningLevel)
                {
                    brush = NormalBrush;
                }
                else if (level > AlertLevel)
                {
                    brush = WarningBrush;
                }
                else
                {
                    brush = AlertBrush;
                }
            }
            catch (Exception)
            {
                brush = Application.Current.FindResource("BrushDarkGreen") as SolidColorBrush;
            }

            return brush;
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

        #endregion public methods
    }
}
