/*
 * User control showing combined system batteries as a level graphic above a text section; it only
 * loads its XAML and takes its data context from the parent.
 */
using System.Windows.Controls;

namespace Torritix.CommandPowerManager.GUI.Views
{
    /// <summary>
    /// Interaction logic for CombinedBatteriesView.xaml
    /// </summary>
    public partial class CombinedBatteriesView : UserControl
    {
        public CombinedBatteriesView()
        {
            InitializeComponent();
        }
    }
}
