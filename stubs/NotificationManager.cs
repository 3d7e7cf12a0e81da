// Stands in for the phone's local notifications (Assets.SimpleAndroidNotifications.NotificationManager),
// which are not rebuilt: pending notifications are kept by Id and logged.
using System.Collections.Generic;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        private static readonly Dictionary<int, object> pending = new Dictionary<int, object>();

        // Pending notifications by Id; for tests.
        public static IReadOnlyDictionary<int, object> Pending
        {
            get { return pending; }
        }

        // Takes the game's NotificationParams, which this assembly cannot name.
        public static void SendCustom(dynamic notificationParams)
        {
            int id = notificationParams.Id;
            string title = notificationParams.Title;
            string delay = notificationParams.Delay.ToString();
            pending[id] = notificationParams;
            UnityEngine.Debug.Log("Notification " + id + " set: " + title + " in " + delay);
        }

        public static void Cancel(int id)
        {
            pending.Remove(id);
        }
    }
}
