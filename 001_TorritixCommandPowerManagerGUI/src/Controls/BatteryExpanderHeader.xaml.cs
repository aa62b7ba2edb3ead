/*
 * Code-behind for a user control whose content is defined entirely in its XAML; the constructor
 * only loads that markup.
 */
using System.Windows.Controls;

namespace Torritix.CommandPowerManager.GUI.Controls
{
    /// <summary>
    /// Interaction logic for BatteryExpanderHeader.xaml
    /// </summary>
    public partial class BatteryExpanderHeader:UserControl
    {
        public BatteryExpanderHeader()
        {
            InitializeComponent();
        }
    }
}
