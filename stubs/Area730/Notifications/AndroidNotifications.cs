// Device stand-in: local notifications; scheduling and cancelling are logged and kept in AndroidNotifications.Scheduled.
using System.Collections.Generic;
using UnityEngine;

namespace Area730.Notifications
{
    public static class AndroidNotifications
    {
        public static readonly List<Notification> Scheduled = new List<Notification>();

        public static void scheduleNotification(Notification notification)
        {
            Scheduled.RemoveAll(n => n.Id == notification.Id);
            Scheduled.Add(notification);
            Debug.Log("Notification scheduled " + notification);
        }

        public static void cancelNotification(int id)
        {
            if (Scheduled.RemoveAll(n => n.Id == id) > 0) Debug.Log("Notification cancelled #" + id);
        }

        /// Removes the shown notifications from the tray; none are shown here.
        public static void clearAll()
        {
            Debug.Log("Notifications cleared from the tray");
        }
    }
}
