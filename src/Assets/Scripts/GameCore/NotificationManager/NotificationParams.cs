/*
 * Plain data holder for one notification's id, delay, texts, icons and sound, vibration and light
 * flags; the three flags default to true.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.GameCore.NotificationManager
{
    public class NotificationParams
    {
        public int? Id;
        public TimeSpan Delay;

        public string Title;
        public string Message;
        public string Ticker;
        public NotificationIcon SmallIcon;
        public Color? SmallIconColor;

        public string LargeIcon;

        public bool Sound = true;
        public bool Vibrate = true;
        public bool Light = true;
    }
}
