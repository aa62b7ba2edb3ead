/*
 * Binds the advanced-charge main view to the shared advanced-charge view model held by
 * MainViewModel, which must be initialized before this control is built.
 */
using Torritix.CommandPowerManager.GUI.ViewModels;
using System.Windows.Controls;

namespace Torritix.CommandPowerManager.GUI.Views
{
	/// <summary>
	/// Interaction logic for AdvancedChargeMainView.xaml
	/// </summary>
	public partial class AdvancedChargeMainView : UserControl
	{
		public AdvancedChargeMainView()
		{
			InitializeComponent();
            this.DataContext = MainViewModel.AdvancedCharge;
		}
	}
}
