/*
 * Stand-in for the Clarity library's message box (the maker's UI library is not available): a
 * small modal window with the text, the system icon for the image and the buttons in the texts set
 * by the application. Closing it any other way gives the result of its last (cancel) button.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;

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
            MessageBoxResult[] results =
                button == MessageBoxButton.OK ? new[] { MessageBoxResult.OK } :
                button == MessageBoxButton.OKCancel ? new[] { MessageBoxResult.OK, MessageBoxResult.Cancel } :
                button == MessageBoxButton.YesNo ? new[] { MessageBoxResult.Yes, MessageBoxResult.No } :
                new[] { MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel };
            MessageBoxResult result = results[results.Length - 1];

            var window = new Window
            {
                Title = title ?? DefaultTitle,
                Icon = DefaultIcon,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            var body = new DockPanel { Margin = new Thickness(10) };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            DockPanel.SetDock(buttons, Dock.Bottom);
            body.Children.Add(buttons);
            foreach (MessageBoxResult r in results)
            {
                var b = new Button
                {
                    Content = r == MessageBoxResult.OK ? OkText : r == MessageBoxResult.Cancel ? CancelText : r == MessageBoxResult.Yes ? YesText : NoText,
                    IsDefault = r == results[0],
                    IsCancel = r == result,
                    MinWidth = 75,
                    Margin = new Thickness(5)
                };
                // The cancel button closes the dialog by itself (IsCancel) and leaves its result.
                if (r != result)
                {
                    b.Click += (s, e) => { result = r; window.Close(); };
                }
                buttons.Children.Add(b);
            }

            Icon icon = image == MessageBoxImage.Error ? SystemIcons.Error :
                image == MessageBoxImage.Warning ? SystemIcons.Warning :
                image == MessageBoxImage.Question ? SystemIcons.Question :
                image == MessageBoxImage.Information ? SystemIcons.Information : null;
            if (icon != null)
            {
                var picture = new Image { Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()), Width = 32, Height = 32, VerticalAlignment = VerticalAlignment.Top };
                DockPanel.SetDock(picture, Dock.Left);
                body.Children.Add(picture);
            }
            body.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(10, 0, 10, 10) });

            window.Content = body;
            window.ShowDialog();
            return result;
        }
    }
}
