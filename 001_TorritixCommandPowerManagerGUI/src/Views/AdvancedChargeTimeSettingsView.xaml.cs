/*
 * Binds the charge time settings view to the same shared advanced-charge view model and labels
 * four points of the day from today's date.
 */
using Torritix.CommandPowerManager.GUI.ViewModels;
using System;
using System.Windows;

namespace Torritix.CommandPowerManager.GUI.Views
{
	public partial class AdvancedChargeTimeSettingsView
	{
		public AdvancedChargeTimeSettingsView()
		{
            InitializeComponent();
            DataContext = MainViewModel.AdvancedCharge;
            // ToShortTimeString follows the current culture, so midnight shows as "12:00 AM" under
            // en-US and "00:00" under de-DE, and likewise for 6:00, noon and 18:00.
            twelveAM.Text = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, DateTimeKind.Local).ToShortTimeString();
            sixAM.Text = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 6, 0, 0, DateTimeKind.Local).ToShortTimeString();
            twelvePM.Text = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 12, 0, 0, DateTimeKind.Local).ToShortTimeString();
            sixPM.Text = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 18, 0, 0, DateTimeKind.Local).ToShortTimeString();
        }
	}
}
