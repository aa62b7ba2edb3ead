/*
 * Code-behind for the battery settings window, which holds start and stop charge sliders, each
 * paired with a percent text box. The handlers only shape text entry: focus strips "%" and selects
 * all, typed text must parse as an integer, and Enter removes whitespace and moves focus to the
 * next control.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Torritix.CommandPowerManager.GUI.Views
{
    /// <summary>
    /// Interaction logic for BatterySettingsView.xaml
    /// </summary>
    public partial class BatterySettingsView : Clarity.Controls.Torritix_Window
    {
        public BatterySettingsView()
        {
            // load main component
            InitializeComponent();
        }

        // validate keypress to be in range
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Each keystroke is parsed alone, so "5" passes but "x" or "%" (empty once
                // stripped) throws; the value's range is not checked here.
                Convert.ToInt32(e.Text.Replace("%", string.Empty));
            }
            catch
            {
                // Handled stops the rejected text from reaching the box.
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
            // Handled ends the routing so parent elements do not also process this focus event.
            e.Handled = true;
        }

        // mouse click to select all
        private void TextBox_Mouse(object sender, MouseButtonEventArgs e)
        {
            var textBox = (TextBox)sender;
            textBox.SelectAll();
        }

        private void GridViewColumnHeader_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
