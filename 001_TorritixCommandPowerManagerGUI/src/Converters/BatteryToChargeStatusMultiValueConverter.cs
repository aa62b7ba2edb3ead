/*
 * Builds the charge status string from five bound values in a fixed order: health state, charge
 * percentage, charging flag, AC power flag and manufacturer. Health state and manufacturer decide
 * the unknown, not available and not present texts. Otherwise the percentage is combined with a
 * localized word chosen by power source and charging state. A failed cast or a missing array
 * element is logged and leaves an empty string.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Torritix.CommandPowerManager.Objects;

namespace Torritix.CommandPowerManager.GUI.Converters
{
	/// <summary>
	/// Convert Battery data to charge status to follow 4429-A02-PMG-11-UI-HEADER-STATUS-BAR(-.7) format. This header is used in the
	/// Header/Status Bar area and in the AC Adapter flyout.
	/// </summary>
	public class BatteryToChargeStatusMultiValueConverter : IMultiValueConverter
	{
		public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
		{
			string convertedResult = string.Empty;
			try
			{
				// Verify that the lowest values argument is not null for batteries with no data.
				if ((values[0] != null) && (values[0] != DependencyProperty.UnsetValue) && (values[4] != null) && (values[4] != DependencyProperty.UnsetValue))
				{
					var healthState = (BatteryHealthState)values[0];
					var manufacturer = (BatteryManufacturerType)values[4];

					if(healthState == BatteryHealthState.Unknown)
					{
						if(manufacturer == BatteryManufacturerType.NonTorritixBattery)
						{
							convertedResult = $"{Application.Current.FindResource("localValueNotAvailable")}";
						}
						else
						{
							convertedResult = $"{Application.Current.FindResource("localValueUnknown")}";
						}
					}
					else if(healthState == BatteryHealthState.NotPresent)
					{
						convertedResult = $"{Application.Current.FindResource("localBatteryNotPresent")}";
					}
					else if ((values[1] != null) && (values[2] != null) && (values[3] != null))
					{
						var percentage = (Int32)values[1];
						var charging = (Boolean)values[2];
						var powerSupplyIsAC = (Boolean)values[3];

						// For example, 85, charging true and AC true give "85% " followed by the
						// localAvailableAndCharging text. With AC false the charging flag is
						// ignored and the localRemaining text follows instead.
						if(powerSupplyIsAC)
						{
							if(charging)
							{
								convertedResult = $"{percentage}% {Application.Current.FindResource("localAvailableAndCharging")}";
							}
							else
							{
								convertedResult = $"{percentage}% {Application.Current.FindResource("localAvailable")}";
							}
						}
						else
						{
							convertedResult = $"{percentage}% {Application.Current.FindResource("localRemaining")}";
						}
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
