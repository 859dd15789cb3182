// Stand-in for WinRT Windows.UI.Notifications.ToastNotificationManager, ToastNotifier and ToastNotificationHistory
// (the OS action center): keeps the toasts "shown" by this process and records each toast shown, updated or
// removed as a line in Trace (the log file once the logger is configured).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace Windows.UI.Notifications
{
    /// <summary>
    /// Gives access to the toasts of the app.
    /// </summary>
    public static class ToastNotificationManager
    {
        internal static readonly object Sync = new object();

        /// <summary>
        /// The toasts shown and not yet removed or expired.
        /// </summary>
        internal static readonly List<ToastNotification> Shown = new List<ToastNotification>();

        /// <summary>
        /// Gets the history of the app's toasts (the action center).
        /// </summary>
        public static ToastNotificationHistory History { get; } = new ToastNotificationHistory();

        /// <summary>
        /// Creates a notifier that shows the app's toasts.
        /// </summary>
        public static ToastNotifier CreateToastNotifier()
        {
            return new ToastNotifier();
        }

        /// <summary>
        /// Finds the shown toast with <paramref name="tag"/> and <paramref name="group"/>, dropping expired toasts first.
        /// </summary>
        internal static ToastNotification Find(string tag, string group)
        {
            Shown.RemoveAll(t => t.ExpirationTime < DateTimeOffset.Now);
            return Shown.FirstOrDefault(t => t.Tag == tag && t.Group == group);
        }

        internal static void Record(string text)
        {
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] INFO  {2} - {3}",
                DateTime.Now, Thread.CurrentThread.ManagedThreadId, typeof(ToastNotificationManager).FullName, text));
        }

        internal static string Describe(NotificationData data)
        {
            return data == null ? "" : string.Join(", ", data.Values.Select(v => v.Key + "=" + v.Value));
        }
    }

    /// <summary>
    /// Shows and updates toasts.
    /// </summary>
    public sealed class ToastNotifier
    {
        internal ToastNotifier()
        {
        }

        /// <summary>
        /// Shows <paramref name="notification"/>; it replaces a shown toast with the same tag and group.
        /// </summary>
        public void Show(ToastNotification notification)
        {
            lock (ToastNotificationManager.Sync)
            {
                ToastNotification replaced = ToastNotificationManager.Find(notification.Tag, notification.Group);
                if (replaced != null)
                {
                    ToastNotificationManager.Shown.Remove(replaced);
                }
                ToastNotificationManager.Shown.Add(notification);
                ToastNotificationManager.Record(string.Format(CultureInfo.InvariantCulture,
                    "Toast shown: tag={0}, group={1}, priority={2}, suppressPopup={3}, expires={4:o}, data=[{5}], content={6}",
                    notification.Tag, notification.Group, notification.Priority, notification.SuppressPopup,
                    notification.ExpirationTime, ToastNotificationManager.Describe(notification.Data), notification.Content?.GetXml()));
            }
        }

        /// <summary>
        /// Updates the data of the shown toast with <paramref name="tag"/> and <paramref name="group"/>.
        /// </summary>
        public void Update(NotificationData data, string tag, string group)
        {
            lock (ToastNotificationManager.Sync)
            {
                ToastNotification toast = ToastNotificationManager.Find(tag, group);
                if (toast == null)
                {
                    ToastNotificationManager.Record($"Toast to update not found: tag={tag}, group={group}");
                    return;
                }
                if (toast.Data == null)
                {
                    toast.Data = new NotificationData();
                }
                foreach (var value in data.Values)
                {
                    toast.Data.Values[value.Key] = value.Value;
                }
                ToastNotificationManager.Record($"Toast updated: tag={tag}, group={group}, data=[{ToastNotificationManager.Describe(data)}]");
            }
        }
    }

    /// <summary>
    /// The toasts of the app in the action center.
    /// </summary>
    public sealed class ToastNotificationHistory
    {
        internal ToastNotificationHistory()
        {
        }

        /// <summary>
        /// Removes the toast with <paramref name="tag"/> and <paramref name="group"/>.
        /// </summary>
        public void Remove(string tag, string group)
        {
            lock (ToastNotificationManager.Sync)
            {
                ToastNotification toast = ToastNotificationManager.Find(tag, group);
                if (toast != null)
                {
                    ToastNotificationManager.Shown.Remove(toast);
                }
                ToastNotificationManager.Record($"Toast removed: tag={tag}, group={group}{(toast == null ? " (was not shown)" : "")}");
            }
        }
    }
}
