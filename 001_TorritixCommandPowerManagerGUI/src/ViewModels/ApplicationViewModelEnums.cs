namespace Torritix.CommandPowerManager.GUI.ViewModels
{
	/// <summary>
	/// Defines the type of error
	/// </summary>
	public enum ApplicationErrorType
	{

		/// <summary>
		/// Error type
		/// </summary>
		Error,

		/// <summary>
		/// Fatal error type
		/// </summary>
		FatalError
	}

	/// <summary>
	/// This enumerator defines the overall state of the applications
	/// </summary>
	public enum ServiceUpdaterStatus
	{

		/// <summary>
		/// STATUS: System ready
		/// </summary>
		SystemReady = 0,

		/// <summary>
		/// STATUS: Install required
		/// </summary>
		InstallRequired = 1,

		/// <summary>
		/// STATUS: Downloading
		/// </summary>
		Downloading = 2,

		/// <summary>
		/// STATUS: Download hanging
		/// </summary>
		DownloadHanging = 3,

		/// <summary>
		/// STATUS: Download failed
		/// </summary>
		DownloadFailed = 4,

		/// <summary>
		/// STATUS: Download finished
		/// </summary>
		DownloadComplete = 5,

		/// <summary>
		/// STATUS: Installing
		/// </summary>
		Installing = 6,

		/// <summary>
		/// STATUS: Install failed
		/// </summary>
		InstallFailed = 7

	}; // enum ServiceUpdaterStatus

	/// <summary>
	/// Enumearates the navigation options for the product that are made accessible from the configuration
	/// options.
	/// </summary>
	[System.Flags]
	public enum NavigationItemType
	{

		/// <summary>
		/// Battery information view
		/// </summary>
		BatteryInformation = 0x01,

		/// <summary>
		/// Advanced charge view
		/// </summary>
		AdvancedCharge = 0x02,

		/// <summary>
		/// Peak shift view
		/// </summary>
		PeakShift = 0x4,

		/// <summary>
		/// Thermal management view
		/// </summary>
		ThermalManagement = 0x8,

		/// <summary>
		/// Battery extender view
		/// </summary>
		BatteryExtender = 0x10,

		/// <summary>
		/// Alerts view
		/// </summary>
		Alerts = 0x20
	}; // enum NavigationItemType
}
