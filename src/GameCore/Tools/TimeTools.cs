/*
 * Keeps an estimate of server Unix time in the static ServerTime, which other code sets. Update on
 * each active instance advances it once per elapsed second, so more than one active instance would
 * speed it up. The static helpers convert between Unix seconds and DateTime.
 */
using System;
using UnityEngine;

namespace GameCore.Tools
{
    public class TimeTools : MonoBehaviour
    {
        public static int ServerTime;
        private float timer = 1;
        public static DateTime ServerDateTime { get { return GetDateTimeFromTimestamp(ServerTime); } }

        public static DateTime GetDateTimeFromTimestamp(int timestamp)
        {
            // The epoch is built with an unspecified DateTimeKind, unlike _epochStart, which is
            // UTC.
            var origin = new DateTime(1970, 1, 1);
            return origin.AddSeconds(timestamp);
        }

        public static int GetTimestampFromDateTime(DateTime datetime)
        {
            var span = datetime - new DateTime(1970, 1, 1);
            var res = (int)span.TotalSeconds;
            return res;
        }

        public static DateTime GetLocalTimeFromServerTimestamp(int timestamp)
        {
            // The offset is server time minus the local clock, and it is subtracted to move a
            // server timestamp onto the local clock. With ServerTime 1000100 and local 1000000,
            // timestamp 1000500 maps to local 1000400.
            var deltaTime = ServerTime - GetTimestampFromDateTime(DateTime.Now);
            var date = GetDateTimeFromTimestamp(timestamp).Subtract(TimeSpan.FromSeconds(deltaTime));
            return date;
        }

        public static DateTime RoundOffDateTimeMinutes(DateTime dt)
        {
            var min = dt.Minute;
            // 45 to 59 minutes round up to the next hour, 15 to 44 round to half past, and 0 to 14
            // round down to the hour. So 10:50 gives 11:00, 10:20 gives 10:30 and 10:10 gives
            // 10:00.
            var distanceSomthgToRing = (60 - min);
            if (distanceSomthgToRing <= 15)
                min = 60;
            else if (distanceSomthgToRing <= 45)
                min = 30;
            else
                min = 0;
            var result = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0);
            result = result.AddMinutes(min);
            return result;
        }

        static DateTime _epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static int CurrentTimeInSeconds
        {
            get
            {
                return (int) (DateTime.UtcNow - _epochStart).TotalSeconds;
            }
        }

        void Update()
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                // Adding one second rather than resetting keeps the leftover fraction so ticks
                // don't drift. There is at most one tick per frame.
                timer++;
                ServerTime++;
            }
        }
    }
}
