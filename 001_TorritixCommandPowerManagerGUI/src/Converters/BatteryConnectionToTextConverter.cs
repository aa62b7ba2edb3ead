/*
 * Turns a battery connection value into localized text by choosing a resource key and then
 * resolving that key through the application's resources.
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
	/// Convert Battery ViewModel data to battery connection text.
	/// </summary>
	[ValueConversion(typeof(BatteryConnection), typeof(string))]
	public class BatteryConnectionToTextConverter : IValueConverter
	{
		public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			// This key is used when the value is not a known connection. A null or wrongly typed
			// value throws at the switch cast, is logged, and still resolves this key.
			string convertedResult = "localValueUnknown";
			try
			{
				switch((BatteryConnection)value)
				{
					case BatteryConnection.Primary:
						convertedResult = "localConnectionPrimary";
						break;

					case BatteryConnection.Slice:
						convertedResult = "localConnectionSlice";
						break;

					case BatteryConnection.ModularBay:
						convertedResult = "localConnectionModularBay";
						break;

					default:
						convertedResult = "localValueUnknown";
						break;
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
			}
			// The lookup sits outside the try, so a key missing from the resources throws from
			// Convert.
			return Application.Current.FindResource(convertedResult);
		}

		public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
