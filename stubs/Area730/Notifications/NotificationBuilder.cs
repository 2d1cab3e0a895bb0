// Device stand-in: builds a local notification.
using System;

namespace Area730.Notifications
{
    public class NotificationBuilder
    {
        readonly Notification notification;

        public NotificationBuilder(int id, string title, string body)
        {
            notification = new Notification { Id = id, Title = title, Body = body };
        }

        // Icons and ticker text are drawn by the device's tray, which this stand-in has not.
        public NotificationBuilder setSmallIcon(string icon) { return this; }
        public NotificationBuilder setLargeIcon(string icon) { return this; }
        public NotificationBuilder setTicker(string ticker) { return this; }
        public NotificationBuilder setDelay(TimeSpan delay) { notification.Delay = delay; return this; }

        public Notification build() { return notification; }
    }
}
