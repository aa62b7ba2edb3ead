/*
 * Shows or hides an element by comparing a bound charge-mode modify flag with the configured
 * State: a match yields StateTrueVisibility, and anything else yields StateFalseVisibility.
 * Because it is a markup extension that returns itself, it can be declared inline in XAML with its
 * own property values.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.Converters
{
	[ValueConversion(typeof(BatteryChargeModeModifyFlag), typeof(Visibility))]
	public class BatteryChargeModeModifyStateToVisibilityConverter : MarkupExtension, IValueConverter
	{
		public Visibility StateTrueVisibility { get; set; }
		public Visibility StateFalseVisibility { get; set; }
		public BatteryChargeModeModifyFlag State { get; set; }

		public BatteryChargeModeModifyStateToVisibilityConverter()
		{
			StateTrueVisibility = Visibility.Visible;
			StateFalseVisibility = Visibility.Collapsed;
			State = BatteryChargeModeModifyFlag.Always;
		}

		public override Object ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}

		public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			bool show = false;
			try
			{
				// A null value, or a value of another type, makes the unboxing throw; the
				// exception is swallowed and the element gets StateFalseVisibility.
				show = ((BatteryChargeModeModifyFlag)value == State);
			}
			catch (Exception) { }

			return show ? StateTrueVisibility : StateFalseVisibility;
		}

		public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
