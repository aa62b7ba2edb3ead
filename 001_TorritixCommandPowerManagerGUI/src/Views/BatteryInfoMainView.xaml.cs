/*
 * User control for the battery information page, bound to the shared MainViewModel.BatteryInfo
 * object once its XAML is loaded.
 */
using Torritix.CommandPowerManager.GUI.ViewModels;
using System.Windows.Controls;

namespace Torritix.CommandPowerManager.GUI.Views
{
    /// <summary>
    /// Interaction logic for BatteryInfoMainView.xaml
    /// </summary>
    public partial class BatteryInfoMainView : UserControl
    {
        public BatteryInfoMainView()
        {
            // load main component
            InitializeComponent();

            // set context to main object
            DataContext = MainViewModel.BatteryInfo;
        }
    }
}
