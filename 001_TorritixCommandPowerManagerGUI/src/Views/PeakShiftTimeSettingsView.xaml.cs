/*
 * Code-behind for the peak shift schedule window, which shares MainViewModel.PeakShift and labels
 * a circular 24-hour dial.
 */
using Torritix.CommandPowerManager.GUI.ViewModels;
using System;
using System.Windows;
using System.Windows.Media;

namespace Torritix.CommandPowerManager.GUI.Views
{
    /// <summary>
    /// Interaction logic for PeakShiftTimeSettingsView.xaml
    /// </summary>
    public partial class PeakShiftTimeSettingsView : Clarity.Controls.Torritix_Window
    {
        public PeakShiftTimeSettingsView()
        {
            // load main component
            InitializeComponent();

            DataContext = MainViewModel.PeakShift;

            Background = Brushes.Transparent;

            // Owning the dialog by the main window keeps it above that window and minimizes it
            // with it.
            Owner = Application.Current.MainWindow;

            // Labels use today's date at hours 0, 6, 12 and 18, formatted with the current
            // culture's short time, so a 12-hour culture shows "12:00 AM" at the top.
            twelveAM.Text = (new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, DateTimeKind.Local)).ToShortTimeString();
            sixAM.Text = (new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 6, 0, 0, DateTimeKind.Local)).ToShortTimeString();
            twelvePM.Text = (new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 12, 0, 0, DateTimeKind.Local)).ToShortTimeString();
            sixPM.Text = (new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 18, 0, 0, DateTimeKind.Local)).ToShortTimeString();
        }
    }
}
