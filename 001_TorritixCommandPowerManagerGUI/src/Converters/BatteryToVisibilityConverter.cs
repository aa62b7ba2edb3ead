/*
 * Collapses the bound element when the value is null and makes it visible for any other value,
 * including DependencyProperty.UnsetValue, without inspecting the battery itself.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Torritix.CommandPowerManager.GUI.Converters
{
	/// <summary>
	/// Convert Battery ViewModel data to AC Adapter icon visibility.
	/// </summary>
	[ValueConversion(typeof(ViewModels.BatteryViewModel), typeof(System.Windows.Visibility))]
	public class BatteryToVisibilityConverter : IValueConverter
	{
		public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			try
			{
				if(value != null)
				{
					return System.Windows.Visibility.Visible;
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
			}
			// Reached only when the value is null.
			return System.Windows.Visibility.Collapsed;
		}

		/// <summary>
		/// Conversion back is not supported, so a binding using this converter has to stay one-way.
		/// </summary>
		public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
