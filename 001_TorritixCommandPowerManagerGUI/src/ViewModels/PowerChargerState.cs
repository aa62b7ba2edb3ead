namespace Torritix.CommandPowerManager.GUI.ViewModels
{
	/// <summary>
	/// This enumeration identifies the state of the battery with respect to charging and
	/// status regarding use of power from the external power source.
	/// </summary>
	public enum PowerChargerState
	{

		/// <summary>
		/// Running on battery power only.
		/// </summary>
		BatteryPower = 0,

		/// <summary>
		/// Power is connected and the battery is being charged..
		/// </summary>
		ACPowerCharging = 1,

		/// <summary>
		/// Power is connected but the battery is not being charged.
		/// </summary>
		ACPowerNotCharging = 2
	}; // public enum PowerChargerState
}
