/*
 * Code-behind for the battery extender settings window; its handlers keep the two percent text
 * boxes numeric. On focus the "%" is stripped and the text selected, each typed chunk must parse
 * as an integer, and Enter strips whitespace and moves focus on.
 */
using Torritix.CommandPowerManager.GUI.ViewModels;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace Torritix.CommandPowerManager.GUI.Views
{
    /// <summary>
    /// Interaction logic for BatteryExtenderSettingsView.xaml
    /// </summary>
    public partial class BatteryExtenderSettingsView : Clarity.Controls.Torritix_Window
    {
        public BatteryExtenderSettingsView()
        {
            // load main component
            InitializeComponent();
        }

        // validate keypress to be in range
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Only the typed text is checked, not the whole value: "7" parses, while "a", "-"
                // or a lone "%" (empty after the replace) throws.
                Convert.ToInt32(e.Text.Replace("%", string.Empty));
            }
            catch
            {
                // Marking the event handled keeps the TextBox from inserting the rejected text.
                e.Handled = true;
            }
        }

        // filter keypress
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            var textBox = (System.Windows.Controls.TextBox)sender;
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
            var textBox = (System.Windows.Controls.TextBox)sender;
            textBox.Text = textBox.Text.Replace("%", string.Empty);
            textBox.SelectAll();
            e.Handled = true;
        }

        // mouse click to select all
        private void TextBox_Mouse(object sender, MouseButtonEventArgs e)
        {
            var textBox = (System.Windows.Controls.TextBox)sender;
            // This runs on mouse up, after the click has placed the caret, so the whole value ends
            // up selected.
            textBox.SelectAll();
        }

        private void GridViewColumnHeader_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        // Closing by the close box (no DialogResult yet) cancels like the Cancel button, so the
        // preview ends and the battery extender lock is released.
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (DialogResult == null)
                ((BatteryExtenderViewModel)DataContext).CancelChangesCommand.Execute(null);
        }
    }
}
