/*
 * User control for the battery extender switch; it binds to the shared
 * MainViewModel.BatteryExtender object, so every instance shows the same state.
 */
using System.Windows.Controls;
using Torritix.CommandPowerManager.GUI.ViewModels;

namespace Torritix.CommandPowerManager.GUI.Views
{
    /// <summary>
    /// Interaction logic for BatteryExtenderView.xaml
    /// </summary>
    public partial class BatteryExtenderView : UserControl
    {
        public BatteryExtenderView()
        {
            InitializeComponent();
            DataContext = MainViewModel.BatteryExtender;
        }
    }
}
