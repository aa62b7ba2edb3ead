/*
 * Binds the alerts view to the shared alerts view model from MainViewModel, which must be
 * initialized before this control is constructed.
 */
using Torritix.CommandPowerManager.GUI.ViewModels;
using System.Windows.Controls;

namespace Torritix.CommandPowerManager.GUI.Views
{
	/// <summary>
	/// Interaction logic for AlertsView.xaml
	/// </summary>
	public partial class AlertsView : UserControl
	{
		public AlertsView()
		{
			InitializeComponent();
            this.DataContext = MainViewModel.Alerts;
		}
	}
}
