using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.GameCore.NotificationManager;
using Assets.Scripts.GameCore.NotificationManager.NotificationCenter;
using Game.Tests.Player;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menu
{
    /// <summary>
    /// Local notifications: the daily offer's expiry and the upgrades in progress (UTNotifications stand-in,
    /// which prints what is scheduled).
    /// </summary>
    public class NotificationsTests
    {
        /// <summary>
        /// Records what the notification centres ask for.
        /// </summary>
        class Recorder : INotificationManager
        {
            public readonly List<string> Sent = new List<string>();
            public event Action<NotificationCode> OnClicked;

            public void Cancel(int id) { }
            public void CancelAll() { }
            public void Cancel(NotificationCode code, int rangeParametr = 0) { }

            public void Send(int seconds, NotificationCode code, int rangeParametr = 0)
            {
                Sent.Add(code + "+" + rangeParametr + " in " + seconds);
            }
        }

        /// <summary>
        /// The delay of the notification printed with that id.
        /// </summary>
        static TimeSpan Delay(string printed, int id)
        {
            var match = Regex.Match(printed, @"\[Notification\] #" + id + @" in (\d+) s");
            Assert.True(match.Success, printed);
            return TimeSpan.FromSeconds(int.Parse(match.Groups[1].Value));
        }

        [Fact]
        public void DailyOfferAndUpgradesInProgressScheduleTheirNotifications()
        {
            // A fresh start of the app: the notification centres are set up by this boot.
            using (var player = new PlayerSession(typeof(NotificationConfiguration)))
            {
                // An answer with the day's offer, upgrades running and no daily bonus, then one with a new daily bonus.
                var state = new StateMain { User = MenuData.Starting().User };
                state.User.DailyBonuses.Clear();
                state.User.DailySpecialOffers[0] = new StateUser.Types.StateSpecialOffer { TimeRemaining = 3 * 3600 };
                state.User.Upgrades[1] = new StateUpgrade { Type = UpgradeType.CharacterLevelUpgradeType, Data = 1, TimeLeft = 600 };
                state.User.Upgrades[2] = new StateUpgrade { Type = UpgradeType.ItemLevelUpgradeType, Data = 3, TimeLeft = 0 };
                state.User.Upgrades[3] = new StateUpgrade { Type = UpgradeType.WorkbenchSpeedUpgradeType, Data = 1, TimeLeft = 90 };
                Profile.OnSync(state);
                state.User.DailyBonuses.Add(new StateUser.Types.StateDailyBonus { Id = 1 });

                // The offer's expiry is scheduled as the bonus comes (the first daily bonus, code 100 + 0).
                var printed = CharacterScreen.Logged(() => Profile.OnSync(state));
                Assert.True(Delay(printed, (int) NotificationCode.SpecialOffersUpdated) >= TimeSpan.FromHours(1));

                // Each upgrade still running gets its type's notification at its time left; a finished one none.
                var recorder = new Recorder();
                new UpgradesNotificationCenter(recorder).Init();
                Assert.Equal(new[] { "LevelUpgraded+0 in 600", "WorkbenchUprgaded+0 in 90" }, recorder.Sent.OrderBy(s => s));
            }
        }

        [Fact]
        public void TheResearchRunningAtTheStartIsScheduledAsTheClientBoots()
        {
            PlayerSession player = null;
            var printed = CharacterScreen.Logged(() => player = new PlayerSession(typeof(NotificationConfiguration)));
            using (player)
                Assert.True(Delay(printed, (int) NotificationCode.ItemUpgraded) >= TimeSpan.FromHours(3));
        }

        [Fact]
        public void NotificationsComeAfterAnHourAndOnlyInTheDay()
        {
            if (UII2Localize.Inst == null)
                new GameObject("Localization").AddComponent<UII2Localize>();
            var day = TimeSpan.Parse(NotificationManager.MorningTime);
            var night = TimeSpan.Parse(NotificationManager.NightTime);

            // Sooner than an hour: in an hour, or the next morning when that hour is at night.
            var now = DateTime.Now;
            var printed = CharacterScreen.Logged(() => NotificationManager.Instance.Send(60, NotificationCode.ItemUpgraded));
            var at = now + Delay(printed, (int) NotificationCode.ItemUpgraded);
            var inAnHour = now.AddHours(1);
            var expected = inAnHour.TimeOfDay >= day && inAnHour.TimeOfDay <= night ? inAnHour
                : (inAnHour.TimeOfDay > night ? inAnHour.Date.AddDays(1) : inAnHour.Date) + day;
            Assert.InRange((at - expected).TotalSeconds, -5, 5);

            // Due at 23:00 tomorrow: moved to 8:00 the day after.
            now = DateTime.Now;
            var seconds = (int) (now.Date.AddDays(1).AddHours(23) - now).TotalSeconds;
            printed = CharacterScreen.Logged(() => NotificationManager.Instance.Send(seconds, NotificationCode.SkillReceived));
            at = now + Delay(printed, (int) NotificationCode.SkillReceived);
            Assert.InRange((at - (now.Date.AddDays(2) + day)).TotalSeconds, -5, 5);
        }
    }
}
