/*
 * User control with a waiting grid and an info grid stacked in one cell; the code only loads the
 * XAML and inherits its data context from the parent.
 */
using System.Windows;
using System.Windows.Controls;

using Torritix.CommandPowerManager.GUI.ViewModels;
using System.Windows.Media.Animation;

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
