namespace Torritix.CommandPowerManager.GUI.Converters
{
    #region using
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Markup;
    
    #endregion using

    /// <summary>
    /// BatteryChargeToBrushConverter class
    /// </summary>
    [ValueConversion(typeof(int), typeof(Brush))]
    public class BatteryChargeToBrushConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Gets or sets Threshold property
        /// </summary>
        public int Threshold { get; set; }


        /// <summary>
        /// Gets or sets Warning Level property
        /// </summary>
        public int WarningLevel { get; set; }


        /// <summary>
        /// Gets or sets Critical Level property
        /// </summary>
        public int CriticalLevel { get; set; }


        /// <summary>
        /// Gets or sets Normal Brush property
        /// </summary>
        public Brush NormalBrush { get; set; }


        /// <summary>
        /// Gets or sets Warning Brush property
        /// </summary>
        public Brush WarningBrush { get; set; }


        /// <summary>
        /// Gets or sets Critical Brush property
        /// </summary>
        public Brush CriticalBrush { get; set; }


        /// <summary>
        /// Gets or sets Empty Brush property
        /// </summary>
        public Brush EmptyBrush { get; set; }

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BatteryChargeToBrushConverter"/> class
        /// </summary>
        public BatteryChargeToBrushConverter()
        {
            WarningLevel = 59;
            CriticalLevel = 39;
            NormalBrush = Application.Current.FindResource("BrushDarkGreen") as SolidColorBrush;
            WarningBrush = Application.Current.FindResource("BrushYellow") as SolidColorBrush;
            CriticalBrush = Application.Current.FindResource("BrushRed") as SolidColorBrush;
            EmptyBrush = Application.Current.FindResource("BrushBlue") as SolidColorBrush;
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
                int batteryCharge = (int)value;

                /// full
                if (batteryCharge > Threshold)
                {
                    if (batteryCharge > WarningLevel)
                    {
                        brush = NormalBrush;
                    }
                    else if (batteryCharge > CriticalLevel)
                    {
                        brush = WarningBrush;
                    }
                    else
                    {
                        brush = CriticalBrush;
                    }
                }
                else
                {
                    brush = EmptyBrush;
                }
            }
            catch (Exception)
            {
                brush = EmptyBrush;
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
