/*
 * Premium subscription section of the shop. Init binds the premium-remaining timer, then
 * configures the day, week and month buttons from the offers of the configured premium group; each
 * pays either in gold through PurchaseController or in real money through the store. It then
 * rebuilds the benefit rows from _toggleTagList using the last offer's bonus. The static Inst and
 * BonusPercent let other UI, such as the premium reward tile, read this data without a direct
 * reference. The timer subscription is held in Connection and disposed in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameCore.UI.PopupManager;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI.Common;
using GameCore.UI.Shop.Premium;
using Prime31;
using I2.Loc;
using UnityEngine;
using ZergRush;

namespace GameCore.UI.Shop
{
    public class UIShop_Premium : MonoBehaviour
    {

        /// <summary>
        /// Taken lazily from UIShop's current premium panel on first access, then cached.
        /// </summary>
        static UIShop_Premium _isnt;

        public static UIShop_Premium Inst
        {
            get
            {
                if (_isnt == null)
                    _isnt = UIShop.instance.UIShop_CurrentPremium;
                return _isnt;
            }
        }


        [Header("Таймер")]
        [SerializeField]
        GameObject timerGO;
        [SerializeField]
        UILabel timer;

        [Header("Префаб \"галочки\"")]
        [SerializeField]
        GameObject _togglePref;

        [Header("Теги для создания галочек")]
        [SerializeField]
        List<string> _toggleTagList = new List<string>();

        [Header("Контейнер для создания галочек")]
        [SerializeField]
        GameObject _toggleParent;

        /// <summary>
        /// Vertical gap added below each row after its half height.
        /// </summary>
        int _toggleOffset = 35;

        const string _localTagTimer = "Shop_premium_timer";

        [Header("Кнопки покупки за Реал")]
        public UIShop_premium_lot _btnDayPremium;

        public UIShop_premium_lot _btnWeekPremium;

        public UIShop_premium_lot _btnMonthPremium;

        public ConnectionCollector Connection = new ConnectionCollector();

        void Start()
        {
            Init();
        }

        static int _percent;

        /// <summary>
        /// rewardBonus of the first non-null offer in the premium group, cached. Because 0 means
        /// "not computed", a real bonus of 0 is recomputed on every read. First throws
        /// InvalidOperationException when the group has no offers.
        /// </summary>
        public static int BonusPercent
        {
            get
            {
                if (_percent == 0)
                    _percent = Config.Inst.PremiumOffers.Values.Where(val => val.group == Config.Inst.GetCommonProp(CommonProp.premiumGroup)).First(premium => premium != null).rewardBonus;
                return _percent;
            }
        }

        public void Init()
        {
            // Each update localizes the timer format and inserts the countdown; the timer is
            // hidden when seconds is 0 or less.
            Profile.Inst.value.PremiumTimeRemaining.Bind(seconds =>
            {
                var format = I2.Loc.LocalizationManager.GetTranslation(_localTagTimer);
                timer.text = string.Format(format, seconds.SecondsToCooldownLocalize());
                ReactiveUI.SetActiveSafe(timerGO, seconds > 0);
            }).AddTo(Connection);

            // Offers come in the enumeration order of PremiumOffers.Values.
            var premiumLots = Config.Inst.PremiumOffers.Values.Where(val => val.group == Config.Inst.GetCommonProp(CommonProp.premiumGroup));

            // The first three offers map to day, week and month in that order.
            var btns = new[] {_btnDayPremium, _btnWeekPremium, _btnMonthPremium};
            // After the loop, bonus holds the last offer's rewardBonus, and every benefit row uses
            // it.
            int bonus = 0;
            int index = 0;
            foreach (var premiumOffer in premiumLots)
            {
                bonus = premiumOffer.rewardBonus;
                var lot = btns[index++];
                // A gold price means the click spends gold through PurchaseController, and that
                // call's callback asks the server to buy premium by id. Otherwise the click starts
                // a store purchase by googleId and shows the store price.
                if (premiumOffer.goldPrice > 0)
                {
                    lot.btn.onClick.Clear();
                    EventDelegate.Add(lot.btn.onClick, ()=>
                    {
                        PurchaseController.Inst.ForceBuyGold(premiumOffer.goldPrice, () =>
                        {
                            RestClient.Inst.CallBuyPremium(premiumOffer.id);
                        });
                    });
                    lot.UniversalButton.SetContent(premiumOffer.goldPrice + string.Empty);
                    continue;
                }
                else
                {
                    lot.btn.onClick.Clear();
                    EventDelegate.Add(lot.btn.onClick, () =>
                    {
                        UILogList.Log("BUY = " + premiumOffer.googleId, UILogList.Tag.Purchase);
                        AudioManager.Play("menu_click");
                        IAPModule_v02.PurchaseProduct(premiumOffer.googleId, string.Empty, !ActionManager.Instance.PaymentsOn);
                    });
                    var product = PurchaseDataCollector.GetData(premiumOffer.googleId);
                    lot.UniversalButton.SetContent(product.GetPrice());
                }
            }

            // Single-line height reference, read from the prefab's label before any copies are
            // made.
            int toggleHeight = _togglePref.GetComponent<UIShop_Toggle>().message.height;
            float prevOffsetY = 0.0f;
            _togglePref.SetActive(true);
            // Old rows are removed so that calling Init again does not duplicate them.
            _toggleParent.transform.DestroyChildren();
            foreach (var toggleTag in _toggleTagList)
            {
                var go = NGUITools.AddChild(_toggleParent, _togglePref);
                UIShop_Toggle script = go.GetComponent<UIShop_Toggle>();
                script.SetMessage(toggleTag, bonus);

                // Integer division tells whether the row wraps, and a wrapped row is moved down an
                // extra half height. With a reference of 30, a 30-high row sits at 0 and leaves
                // the offset at -50. A following 60-high row gives 2, so the offset moves to -80,
                // the row sits there, and the offset ends at -145.
                var multiple = script.message.height / toggleHeight;
                if (multiple > 1)
                    prevOffsetY -= script.GetHalfHeight;

                go.transform.localPosition = new Vector2(0, prevOffsetY);
                prevOffsetY -= script.GetHalfHeight + _toggleOffset;
            }
            _togglePref.SetActive(false);
            
        }

        void OnDestroy()
        {
            Connection.Dispose();
        }
    }
}
