// Device stand-in: a local notification as built by NotificationBuilder.
using System;

namespace Area730.Notifications
{
    public class Notification
    {
        public int Id;
        public string Title;
        public string Body;
        public TimeSpan Delay;

        public override string ToString()
        {
            return "#" + Id + " in " + Delay + ": " + Title + " - " + Body;
        }
    }
}
