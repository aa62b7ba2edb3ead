/*
 * Stand-in for the Clarity library's message box (the maker's UI library is not available): shows
 * the system message box, which works from any thread and is no window of the application. The
 * button texts and icon the application sets are kept but the system box shows its own.
 */
using System.Windows;
using System.Windows.Media;

namespace Torritix.Clarity.Controls
{
    public static class Torritix_MessageBox
    {
        public static string DefaultTitle { get; set; }
        public static ImageSource DefaultIcon { get; set; }
        public static string OkText { get; set; } = "OK";
        public static string CancelText { get; set; } = "Cancel";
        public static string YesText { get; set; } = "Yes";
        public static string NoText { get; set; } = "No";

        public static MessageBoxResult Show(string title, string text, MessageBoxButton button, MessageBoxImage image)
        {
            return MessageBox.Show(text, title ?? DefaultTitle, button, image);
        }
    }
}
