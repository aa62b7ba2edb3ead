/*
 * User control with a waiting grid and an info grid stacked in one cell; the code only loads the
 * XAML and inherits its data context from the parent.
 */
using System.Windows.Controls;

namespace Torritix.CommandPowerManager.GUI.Views
{
    public partial class BatteryView : UserControl
    {
        public BatteryView()
        {
            // load main component
            InitializeComponent();
        }
    }
}
