/*
 * Keeps one local notification timed to the end of the current daily special offer, and opens that
 * offer in the shop when the notification is tapped. Init binds to the profile's current offer
 * once. Each update cancels earlier offer notifications and schedules a new one for the remaining
 * time. Click handling is wired in the constructor, so it works even if Init has not run.
 */
using GameCore.Common;
using GameCore.Data;
using GameCore.UI.Shop;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.GameCore.NotificationManager.NotificationCenter
{
    public class SpecialOfferNotificationCenter : NotificationCenterBase
    {
        private bool _inited;

        public SpecialOfferNotificationCenter(INotificationManager notificationManager) : base(notificationManager)
        {
            notificationManager.OnClicked += OnNotificationClicked;
        }

        public override void Init()
        {
            // Returns without setting _inited when there is no profile, so a later call can still
            // bind.
            if (Profile.Inst.value == null) return;
            if (_inited)
                return;
            _inited = true;
            Profile.Inst.value.DailyBonuses.CurrentOffer.Bind(currentOffer =>
            {
                if (currentOffer == null) return;
                // The time left comes from the first daily special offer, while the notification
                // id offset comes from CurrentOfferId.
                var offer = Profile.Inst.value.DailySpecialOffers.Get(0);
                var id = Profile.Inst.value.DailyBonuses.CurrentOfferId;
                
                Debug.Log("Current Daily Offfer updated, time-left: " + offer.TimeLeft.value);
                CancelObsoleteNotification();
                // An offer with no time left is only cancelled, not rescheduled.
                if (offer.TimeLeft.value > 0)
                    notificationManager.Send(offer.TimeLeft.value, NotificationCode.SpecialOffersUpdated, id);

            });
        }

        protected override void CancelObsoleteNotification()
        {
            // Cancels the SpecialOffersUpdated code with offsets 0 through 9, which covers offer
            // ids in that range only.
            for (var i = 0; i < 10; i++)
                notificationManager.Cancel(NotificationCode.SpecialOffersUpdated, i);
        }

        public void OnNotificationClicked(NotificationCode code)
        {
            if (code != NotificationCode.SpecialOffersUpdated)
                return;
            StateMachine.IgnoreOfferPopup = true;
            UIShop.instance.OpenSpecialOfferFolderForce();
        }
    }
}
