/*
 * Stand-ins for the Clarity library's styled controls (the maker's UI library is not available).
 * Each derives from the standard WPF control of the same role and keeps its standard look, as the
 * default style key is not overridden. The window header shows its window's title unless given
 * other content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Torritix.Clarity.Controls
{
    public class Torritix_WindowHeader : ContentControl
    {
        public Torritix_WindowHeader()
        {
            SetBinding(ContentProperty, new Binding("Title") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Window), 1) });
        }
    }

    public class Torritix_Button : Button { }

    public class Torritix_CheckBox : CheckBox { }

    public class Torritix_TextBox : TextBox { }

    public class Torritix_Slider : Slider { }

    public class Torritix_ComboBox : ComboBox { }

    public class Torritix_TabControl : TabControl { }
}
