/*
 * Sends analytics events for level-ups, the first five levels of each character, retention day
 * ranges, ad-watch milestones and rate-us results. SetSubscriptions attaches listeners to the
 * profile's reactive values once. Every listener routes through Send, which reports to AppsFlyer
 * in release builds and logs otherwise. Retention events keep the last reported lifetime-day count
 * in PlayerPrefs, so each day range is reported once across sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCore.Common;
using GameCore.Data;
using UnityEngine;

namespace Assets.Scripts.GameCore.Statistics
{
    public static class Statistic
    {
        //[0, 0] and [0, 1] - range for day1; [1, 0] and [1, 1] - range for day2; etc
        private static readonly int[,] rangesOfLifetimeDays = { { 1, 1 }, { 2, 3 }, { 4, 7 }, { 8, 12 } };
        private static readonly int[] adsWatchedCounts = { 20, 30, 40, 50, 60, 80 };
        /// <summary>
        /// Set only after every subscription is attached, so an early call without a profile leaves
        /// it false and a later call can still subscribe.
        /// </summary>
        private static bool _subscriptionsIsSet;
        private const string LifetimeDaysKey = "LifetimeDays";

        public static void SetSubscriptions()
        {
            if (_subscriptionsIsSet || Profile.Inst == null)
                return;

            SendAdsWatched();

            var level = Profile.Inst.value.Level;
            level.ListenUpdates(level1 => Send(string.Format("af_level_up_{0}", level1)), Priority.highest);

            //check lifetimeDays for 1, 2-3, 4-7, 8-12
            var lifetimeDays = Profile.Inst.value.LifetimeDays;
            lifetimeDays.Bind(SendLifeTimeDaysMessage, Priority.highest);

            //check levels for first 5 levels
            var characters = Profile.Inst.value.Characters;
            foreach (var pair in Profile.Inst.value.Config.Characters)
            {
                var charId = pair.Value.id;
                var character = characters.Get(charId);
                // Starting value for this character is its level when unlocked, otherwise 0, and
                // only rises above it are reported.
                var charLevel = character.Unlocked.value ? character.Level.value : 0;

                CellReactiveApi.Merge(character.Level, character.Unlocked, (lvl, unlock) => unlock ? lvl : 0).
                    ListenUpdates(val =>
                    {
                        // Updates that do not raise the level are ignored, including locking. For
                        // example, level 2 at subscribe followed by an update to 3 sends
                        // af_char_{id}_level_3, and a later 0 sends nothing.
                        if (charLevel >= val)
                            return;
                        charLevel = val;
                        if (charLevel > 0 && charLevel <= 5)
                        {
                            Send(string.Format("af_char_{0}_level_{1}", charId, charLevel));
                        }
                    }, Priority.highest);
            }

            _subscriptionsIsSet = true;
        }

        public static void Send(string eventName, Dictionary<string, string> eventValues = null)
        {
            if (ActionManager.Instance.isReleaseVersion)
                AppsFlyer.trackRichEvent(eventName, eventValues);
            else
                Debug.Log(eventName + ": " + eventValues);
        }

        public static void SendRateUsResult(int countStars)
        {
            var eventName = string.Format("af_rate_us_{0}", countStars);
            Send(eventName);
        }

        public static void SendShownRateUs()
        {
            Send("af_rate_us_shown");
        }

        public static void SendFeedbackSent()
        {
            Send("af_rate_us_feedback_sent");
        }

        private static void SendLifeTimeDaysMessage(int currentLifetimeDays)
        {
            // If the count matches the last stored one, there is nothing to do and the stored
            // value stays.
            if (string.Equals(PlayerPrefs.GetString(LifetimeDaysKey, null), currentLifetimeDays.ToString()))
                return;

            string eventName = null;
            // A missing stored count counts as 0, so day 1 on the first run sends
            // af_retention_d1_1.
            var previousLifetimeDays = PlayerPrefs.HasKey(LifetimeDaysKey) ? Convert.ToInt32(PlayerPrefs.GetString(LifetimeDaysKey, null)) : 0;
            for (var i = 0; i < rangesOfLifetimeDays.GetLength(0); i++)
            {
                if (currentLifetimeDays >= rangesOfLifetimeDays[i, 0] && currentLifetimeDays <= rangesOfLifetimeDays[i, 1])
                {
                    eventName = string.Format("af_retention_d{0}_{1}", rangesOfLifetimeDays[i, 0].ToString(), rangesOfLifetimeDays[i, 1].ToString());
                    // The event is suppressed when the previous count lies in the same range:
                    // stored 5 and current 6 both fall in 4-7, so nothing is sent, while stored 3
                    // and current 5 sends af_retention_d4_7. Counts above 12 match no range.
                    if (previousLifetimeDays >= rangesOfLifetimeDays[i, 0] && previousLifetimeDays <= rangesOfLifetimeDays[i, 1])
                        eventName = null;
                    break;
                }
            }

            // Stored even when no event is sent, so the next comparison uses the latest count.
            PlayerPrefs.SetString(LifetimeDaysKey, currentLifetimeDays.ToString());
            if (eventName != null)
                Send(eventName);
        }

        private static void SendAdsWatched()
        {
            var adsWatched = Profile.Inst.value.AdsWatched;
            adsWatched.ListenUpdates(adsWatchedCount =>
            {
                // Only exact milestone counts fire: 30 sends ads_watched_30_times, while 35 sends
                // nothing.
                if (Extensions.Contains(adsWatchedCounts, adsWatchedCount))
                {
                    var eventName = string.Format("ads_watched_{0}_times", adsWatchedCount);
                    Send(eventName);
                }
            }, Priority.highest);
        }
    }
}
