namespace Torritix.CommandPowerManager.GUI.Converters
{
    #region using
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    
    #endregion using

    /// <summary>
    /// BatteryChargeToBatteryCircleVectorImageConverter class
    /// </summary>
    [ValueConversion(typeof(int), typeof(Vector))]
    public class BatteryChargeToBatteryCircleVectorImageConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Gets or sets the Level property
        /// </summary>
        public int Level { get; set; }


        /// <summary>
        /// Gets or sets the LevelTrueVector property
        /// </summary>
        public string LevelTrueVector { get; set; }


        /// <summary>
        /// Gets or sets the LevelFalseVector property
        /// </summary>
        public string LevelFalseVector { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="BatteryChargeToBatteryCircleVectorImageConverter"/> class
        /// </summary>
        public BatteryChargeToBatteryCircleVectorImageConverter() 
            : base()
        {
            LevelTrueVector = "GeometryBatteryHealthCircleFilled";
            LevelFalseVector = "GeometryBatteryHealthCircleEmpty";
            Level = 100;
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

        #region public methods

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
            string vec = "GeometryBatteryHealthCircleEmpty";

            try
            {
                bool val = false;

                if ((int)value > Level)
                    val = true;

                vec = val ? LevelTrueVector : LevelFalseVector;
            }
            catch (Exception)
            {
            }

            return Application.Current.FindResource(vec);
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
