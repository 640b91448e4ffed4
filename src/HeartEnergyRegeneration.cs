/*
 * Formats a remaining time in milliseconds as minutes:seconds between a prefix and a postfix.
 */
using System;

public class HeartEnergyRegeneration
{
    public class LabelTimer
    {

        public static string UpdateTimer(long timeRemaining, string prefix, string postfix)
        {
            // Negative input counts as zero. Example: 125400 ms → 125 s → 2 min, leaving 5 s →
            // "2:05".
            timeRemaining = Math.Max(timeRemaining, 0);
            double seconds = Math.Floor(timeRemaining * 0.001);
            double minutes = Math.Floor(seconds / 60);
            string stringTime = string.Empty;
            // Anything under 1000 ms floors to 0 seconds and shows "0:00".
            if (seconds <= 0)
            {
                stringTime = GetStringTime("0", "00");
            }
            else
            {
                seconds -= minutes * 60;
                stringTime = GetStringTime(minutes.ToString(), seconds.ToString());
            }
            return prefix + stringTime + postfix;
        }


        private static string GetStringTime( string m, string s)
        {
            if (s.Length == 1)
            {
                s = "0" + s;
            }
            return m + ":" + s;
        }
    }
}
