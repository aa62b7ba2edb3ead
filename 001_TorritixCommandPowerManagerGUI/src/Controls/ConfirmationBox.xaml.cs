/*
 * A modal question box owned by the main window: a title, a message, an optional detail line, the
 * system icon for the image, and the buttons of a ButtonType (Yes or OK, plus Cancel or No). It
 * returns the result of the button pressed; closing it otherwise gives the result of its Cancel or
 * No button, or of its only button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Torritix.Clarity.Controls;

namespace Torritix.CommandPowerManager.GUI.Controls
{
    public partial class ConfirmationBox : Torritix_Window
    {
        private MessageBoxResult _accepted;
        private MessageBoxResult _result;

        private ConfirmationBox()
        {
            InitializeComponent();
        }

        public static MessageBoxResult ShowDialog(string title, string message, string detail, ButtonType buttons, MessageBoxImage image = MessageBoxImage.None)
        {
            ConfirmationBox box = new ConfirmationBox { Title = title, Owner = Application.Current.MainWindow };
            box.message.Text = message;
            box.detail.Text = detail;
            box.detail.Visibility = string.IsNullOrEmpty(detail) ? Visibility.Collapsed : Visibility.Visible;

            box._accepted = buttons == ButtonType.OK ? MessageBoxResult.OK : MessageBoxResult.Yes;
            box._result = buttons == ButtonType.YesCancel ? MessageBoxResult.Cancel : buttons == ButtonType.YesNo ? MessageBoxResult.No : box._accepted;
            box.accept.SetResourceReference(ContentControl.ContentProperty, buttons == ButtonType.OK ? "localOKButton" : "localYesButton");
            box.dismiss.SetResourceReference(ContentControl.ContentProperty, buttons == ButtonType.YesNo ? "localNoButton" : "localCancelButton");
            box.dismiss.Visibility = box._result == box._accepted ? Visibility.Collapsed : Visibility.Visible;

            // MessageBoxImage has several names per value (Hand = Error, Exclamation = Warning, ...).
            System.Drawing.Icon systemIcon = image == MessageBoxImage.Error ? System.Drawing.SystemIcons.Error :
                image == MessageBoxImage.Warning ? System.Drawing.SystemIcons.Warning :
                image == MessageBoxImage.Question ? System.Drawing.SystemIcons.Question :
                image == MessageBoxImage.Information ? System.Drawing.SystemIcons.Information : null;
            if (systemIcon != null)
                box.icon.Source = Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            else
                box.icon.Visibility = Visibility.Collapsed;

            box.ShowDialog();
            return box._result;
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            _result = _accepted;
            Close();
        }
    }
}
