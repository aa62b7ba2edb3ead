/*
 * Maps a bound battery type and manufacturer to localized type text by picking a resource key and
 * resolving it at the end. A NonTorritixBattery manufacturer gets the not-available text whatever
 * the type; unset inputs or a failed cast leave the unknown key.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Torritix.CommandPowerManager.Objects;


namespace Torritix.CommandPowerManager.GUI.Converters
{
	/// <summary>
	/// Convert Battery ViewModel data to battery type text.
	/// </summary>
	[ValueConversion(typeof(BatteryType), typeof(string))]
	public class BatteryTypeToTextMultiValueConverter : IMultiValueConverter
	{
		public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
		{
			string convertedResult = "localValueUnknown";
			try
			{
				if((values[0] != null) && (values[0] != DependencyProperty.UnsetValue) &&
					(values[1] != null) && (values[1] != DependencyProperty.UnsetValue))
				{
					var batteryType = (BatteryType)values[0];
					// The as cast yields null for a value of another type instead of throwing, so
					// such a value falls through to the type switch.
					var manufacturer = values[1] as BatteryManufacturerType?;

					if (manufacturer == BatteryManufacturerType.NonTorritixBattery)
					{
						convertedResult = "localValueNotAvailable";
					}
					else
					{
						switch (batteryType)
						{
							case BatteryType.Standard:
								convertedResult = "localStandard";
								break;
							case BatteryType.Extended:
								// Extended batteries are shown with the localEnhanced text.
								convertedResult = "localEnhanced";
								break;
							case BatteryType.ThreeYearWarranty:
								convertedResult = "local3YearWarrantyBattery";
								break;
							default:
								convertedResult = "localValueUnknown";
								break;
						}
					}
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
			}
			// This call is outside the try, so a missing resource key throws from Convert.
			return Application.Current.FindResource(convertedResult);
		}

		public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
