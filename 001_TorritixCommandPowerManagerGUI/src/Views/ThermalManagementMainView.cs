/*
 * Hosts the thermal management page and binds it to the shared ThermalManagement view model on
 * MainViewModel as soon as its XAML is loaded.
 */
using System.Windows.Controls;

namespace Torritix.CommandPowerManager.GUI.Views
{
    /// <summary>
    /// Interaction logic for ThermalManagementView.xaml
    /// </summary>
    public partial class ThermalManagementMainView : UserControl
    {
        public ThermalManagementMainView()
        {
            InitializeComponent();
            DataContext = ViewModels.MainViewModel.ThermalManagement;
        }
    }
}
