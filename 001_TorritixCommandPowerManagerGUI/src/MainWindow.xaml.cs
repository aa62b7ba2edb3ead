/*
 * The main window. Its DataContext is a new MainViewModel, whose window size and state (saved to
 * the registry by the view model), version, navigation and feedback link the XAML binds. Whenever
 * the navigation's selected item changes, the content area gets a new view for the selected page.
 * When the service needs updating, the update bar gets the UpdateControlsViewModel that its
 * install and cancel buttons drive.
 */
using System.ComponentModel;
using System.Windows;
using Torritix.Clarity.Controls;
using Torritix.CommandPowerManager.GUI.ViewModels;
using Torritix.CommandPowerManager.GUI.Views;

namespace Torritix.CommandPowerManager.GUI
{
    public partial class MainWindow : Torritix_Window
    {
        private readonly MainViewModel _model = new MainViewModel();

        public MainWindow()
        {
            // Set first, so the size and state bindings read the restored values.
            DataContext = _model;
            InitializeComponent();

            if (_model.UpdateRequired)
                update.DataContext = new UpdateControlsViewModel();

            _model.Navigation.PropertyChanged += Navigation_PropertyChanged;
            ShowSelectedPage();
        }

        private void Navigation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // SelectedPage raises no change of its own; it follows SelectedItem.
            if (e.PropertyName == nameof(NavigationViewModel.SelectedItem))
                ShowSelectedPage();
        }

        private void ShowSelectedPage()
        {
            switch (_model.Navigation.SelectedPage)
            {
                case PageKeys.BatteryInfoMainView:
                    page.Content = new BatteryInfoMainView();
                    break;
                case PageKeys.AdvancedChargeMainView:
                    page.Content = new AdvancedChargeMainView();
                    break;
                case PageKeys.PeakShiftMainView:
                    page.Content = new PeakShiftMainView();
                    break;
                case PageKeys.ThermalManagementView:
                    page.Content = new ThermalManagementMainView();
                    break;
                case PageKeys.BatteryExtenderView:
                    page.Content = new BatteryExtenderView();
                    break;
                case PageKeys.AlertsView:
                    page.Content = new AlertsView();
                    break;
                default:
                    page.Content = null;
                    break;
            }
        }

        private void Install_Click(object sender, RoutedEventArgs e)
        {
            ((UpdateControlsViewModel)update.DataContext).DownloadAndInstallUpdate();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ((UpdateControlsViewModel)update.DataContext).CancelDownload();
        }
    }
}
