/*
 * User control for the battery list; it sets no data context and so inherits its parent's.
 */
using System.Windows.Controls;
using System.Windows.Media;


namespace Torritix.CommandPowerManager.GUI.Views
{
    /// <summary>
    /// Interaction logic for BatteryListView.xaml
    /// </summary>
    public partial class BatteryListView : UserControl
    {
        public BatteryListView()
        {
            // load main component
            InitializeComponent();

            // A transparent brush, unlike a null background, still receives mouse hit tests while
            // the parent shows through.
            Background = Brushes.Transparent;
        }
    }
}
