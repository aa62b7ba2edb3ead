/*
 * Stand-in for the Clarity library's window (the maker's UI library is not available): a standard
 * window that can shade its content while a dialog it owns is open. ShowDialog(owner) lifts the
 * owner's shade when the dialog closes.
 */
using System.Windows;

namespace Torritix.Clarity.Controls
{
    public class Torritix_Window : Window
    {
        public void ShadeDown()
        {
            (Content as UIElement)?.SetValue(OpacityProperty, 0.5);
        }

        public bool? ShowDialog(Window owner)
        {
            Owner = owner;
            try
            {
                return ShowDialog();
            }
            finally
            {
                (owner.Content as UIElement)?.ClearValue(OpacityProperty);
            }
        }
    }
}
