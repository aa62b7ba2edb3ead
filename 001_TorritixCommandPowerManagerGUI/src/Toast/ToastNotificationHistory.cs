/*
 * Wraps the platform toast history for one app id. When the id is null, as the desktop manager
 * sets it for packaged runs, each call uses the overload without an id, which acts on the calling
 * app. Otherwise the id is passed through.
 */
using Windows.UI.Notifications;

namespace Torritix.CommandPowerManager.GUI.Toast
{
    public sealed class ToastNotificationHistory
    {
        readonly string Aumid;
        Windows.UI.Notifications.ToastNotificationHistory History;

        internal ToastNotificationHistory(string aumid)
        {
            this.Aumid = aumid;
            // Holds the shared platform history object; the id is supplied per call.
            History = ToastNotificationManager.History;
        }

        public void Clear()
        {
            if (Aumid != null)
                History.Clear(Aumid);
            else
                History.Clear();
        }
        public System.Collections.Generic.IReadOnlyList<Windows.UI.Notifications.ToastNotification> GetHistory()
        {
            if (Aumid != null)
                return History.GetHistory(Aumid);
            else
                return History.GetHistory();
        }
        public void Remove(string tag)
        {
            // With no group given, the id overload is called with an empty group.
            if (Aumid != null)
                History.Remove(tag, string.Empty, Aumid);
            else
                History.Remove(tag);

        }
        public void Remove(string tag, string group)
        {
            if (Aumid != null)
                History.Remove(tag, group, Aumid);
            else
                History.Remove(tag, group);

        }
        public void RemoveGroup(string group)
        {
            if (Aumid != null)
                History.RemoveGroup(group, Aumid);
            else
                History.RemoveGroup(group);
        }
    }
}
