/*
 * Builds a battery header from three bound values in order: health state, battery number and
 * manufacturer. The result is the localized battery word and the number, with a suffix for a
 * NonTorritixBattery manufacturer or a missing battery. It is an empty string when the inputs are
 * not ready or a cast fails.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.Converters
{
	/// <summary>
	/// Convert Battery ViewModel data to header format.
	/// </summary>
	/// <example><![CDATA[Battery 1]]></example>
	/// <example><![CDATA[Battery 2]]></example>
	/// <example><![CDATA[Battery 1 - Not Detected]]></example>
	/// <example><![CDATA[Battery 1 - Current Non-Torritix Battery Installed]]></example>
	public class BatteryToSimpleHeaderMultiConverter : IMultiValueConverter
	{
		public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
		{
			string convertedResult = string.Empty;
			try
			{
				// Verify that the lowest values argument is not null for batteries with no data.
				if((values[0] != null) && (values[0] != DependencyProperty.UnsetValue)&&
					(values[1] != null)&&(values[2]!=null)&&(values[2]!=DependencyProperty.UnsetValue))
				{
					var batteryHealth = (BatteryHealthState)values[0];
					var batteryNumber = (Int32)values[1];
					var manufacturer = (BatteryManufacturerType)values[2];

					// The manufacturer test comes first, so a NonTorritixBattery that is also
					// reported as not present still shows the manufacturer suffix.
					if (manufacturer == BatteryManufacturerType.NonTorritixBattery)
					{
						convertedResult = $"{Application.Current.FindResource("localBattery")} {batteryNumber} - {Application.Current.FindResource("localCurrentNonTorritixBattery")}";
					}
					else if (batteryHealth == BatteryHealthState.NotPresent)
					{
						convertedResult = $"{Application.Current.FindResource("localBattery")} {batteryNumber} - {Application.Current.FindResource("localBatteryNotPresent")}";
					}
					else
					{
						convertedResult = $"{Application.Current.FindResource("localBattery")} {batteryNumber}";
					}
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
			}
			return convertedResult;
		}

		public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
