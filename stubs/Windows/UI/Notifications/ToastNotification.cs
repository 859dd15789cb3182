// Stand-in for WinRT Windows.UI.Notifications toast types: a toast, its data and priority, as RalveZa.UI builds them.
using System;
using System.Collections.Generic;
using Windows.Data.Xml.Dom;

namespace Windows.UI.Notifications
{
    /// <summary>
    /// Priority of a toast.
    /// </summary>
    public enum ToastNotificationPriority
    {
        Default,
        High
    }

    /// <summary>
    /// Values bound into a toast's content; used to update a shown toast.
    /// </summary>
    public sealed class NotificationData
    {
        /// <summary>
        /// Gets the values by binding name.
        /// </summary>
        public IDictionary<string, string> Values { get; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// A toast notification.
    /// </summary>
    public sealed class ToastNotification
    {
        /// <summary>
        /// Creates a toast with the given XML content.
        /// </summary>
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        /// <summary>
        /// Gets the XML content of the toast.
        /// </summary>
        public XmlDocument Content { get; }

        /// <summary>
        /// Gets or sets the tag that, with <see cref="Group"/>, identifies the toast.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Gets or sets the group of the toast.
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Gets or sets when the toast is withdrawn; null for never.
        /// </summary>
        public DateTimeOffset? ExpirationTime { get; set; }

        /// <summary>
        /// Gets or sets whether the toast goes to the action center only, without a popup.
        /// </summary>
        public bool SuppressPopup { get; set; }

        /// <summary>
        /// Gets or sets the values bound into the content.
        /// </summary>
        public NotificationData Data { get; set; }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        public ToastNotificationPriority Priority { get; set; }
    }
}
