/*
 * Code-behind for the peak shift panel, a master switch plus a threshold slider with a percent
 * text box. The text box handlers match the settings windows: focus strips "%" and selects all,
 * typed text must parse as an integer, and Enter cleans whitespace and advances focus.
 */
using Torritix.CommandPowerManager.GUI.ViewModels;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Torritix.CommandPowerManager.GUI.Views
{
    /// <summary>
    /// Interaction logic for PeakShiftMainView.xaml
    /// </summary>
    public partial class PeakShiftMainView : UserControl
    {
        /// <summary>
        /// Binds to the same MainViewModel.PeakShift object used by the peak shift time settings
        /// window, so both show one state.
        /// </summary>
        public PeakShiftMainView()
        {
            // load main component
            InitializeComponent();

            // set context to main object
            DataContext = MainViewModel.PeakShift;
        }

        // validate keypress to be in range
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // A lone "%" becomes an empty string here and fails to parse, so it is rejected
                // too.
                Convert.ToInt32(e.Text.Replace("%", string.Empty));
            }
            catch
            {
                e.Handled = true;
            }
        }

        // filter keypress
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            var textBox = (TextBox)sender;
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                // remove white spaces
                textBox.Text = Regex.Replace(textBox.Text, @"\s", string.Empty);

                // move focus
                textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        // translate %
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            textBox.Text = textBox.Text.Replace("%", string.Empty);
            textBox.SelectAll();
            e.Handled = true;
        }

        // mouse click to select all
        private void TextBox_Mouse(object sender, MouseButtonEventArgs e)
        {
            var textBox = (TextBox)sender;
            // Selecting on mouse up overrides the caret placed by the click.
            textBox.SelectAll();
        }
    }
}
