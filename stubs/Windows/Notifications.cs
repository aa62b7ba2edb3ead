/*
 * Stand-in for the Windows toast notification service (WinRT Windows.UI.Notifications; the host
 * is not available here). A notifier shows a toast by putting it into the one history of this
 * process under the notifier's application id; the history lists the toasts not yet expired and
 * removes them by tag, group and application id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Data.Xml.Dom;

namespace Windows.UI.Notifications
{
    public static class ToastNotificationManager
    {
        public static ToastNotificationHistory History { get; } = new ToastNotificationHistory();

        public static ToastNotifier CreateToastNotifier()
        {
            return new ToastNotifier(null);
        }

        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }
    }

    public sealed class ToastNotifier
    {
        private readonly string _applicationId;

        internal ToastNotifier(string applicationId)
        {
            _applicationId = applicationId;
        }

        public void Show(ToastNotification notification)
        {
            notification.ApplicationId = _applicationId;
            ToastNotificationManager.History.Shown.Add(notification);
        }
    }

    public sealed class ToastNotification
    {
        internal string ApplicationId;

        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }
        public string Tag { get; set; }
        public string Group { get; set; } = string.Empty;
        public DateTimeOffset? ExpirationTime { get; set; }
    }

    // The overloads without an application id act on toasts shown without one.
    public sealed class ToastNotificationHistory
    {
        internal readonly List<ToastNotification> Shown = new List<ToastNotification>();

        internal ToastNotificationHistory() { }

        public void Clear() => Clear(null);

        public void Clear(string applicationId) => Shown.RemoveAll(n => n.ApplicationId == applicationId);

        public IReadOnlyList<ToastNotification> GetHistory() => GetHistory(null);

        public IReadOnlyList<ToastNotification> GetHistory(string applicationId)
        {
            return Shown.Where(n => n.ApplicationId == applicationId && (n.ExpirationTime == null || n.ExpirationTime > DateTimeOffset.Now)).ToList();
        }

        public void Remove(string tag) => Remove(tag, string.Empty, null);

        public void Remove(string tag, string group) => Remove(tag, group, null);

        public void Remove(string tag, string group, string applicationId)
        {
            Shown.RemoveAll(n => n.Tag == tag && n.Group == group && n.ApplicationId == applicationId);
        }

        public void RemoveGroup(string group) => RemoveGroup(group, null);

        public void RemoveGroup(string group, string applicationId)
        {
            Shown.RemoveAll(n => n.Group == group && n.ApplicationId == applicationId);
        }
    }
}
