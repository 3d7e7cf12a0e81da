/*
 * Holds the settings for one Android notification, with sound, vibration and light switched on by
 * default, and an enum listing the small icon choices.
 */
using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Bell,
        Clock,
        Event,
        Heart,
        Message,
        Star
    }

    public class NotificationParams
    {
        public int Id;
        public bool Sound = true;
        public bool Vibrate = true;
        public bool Light = true;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
    }
}
