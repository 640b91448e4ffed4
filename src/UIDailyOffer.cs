/*
 * Shows the daily free offer: the reward lots of the current daily bonus, a row of progress lots
 * (one per bonus), and claim buttons for the ad, free and premium paths. InitDailyStocks first
 * drops its earlier subscriptions. It then binds the current bonus so that each change rebuilds
 * the reward lots through SetContent. It also merges IsUsed with TimeLeft to drive the buttons,
 * the timer and the lot state. The ad and premium claims run PlayAnim before sending
 * CallGetDailyOffer. While it runs, PlayAnim clears _canUpdateContent so that WaitAnim can hold a
 * callback until it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.Tools;
using I2.Loc;
using ResourceCollection;

public class UIDailyOffer : UIOffer {
    [Header("Сетка лотов")]
    [SerializeField]
    private UIGrid _gridDailyItems;

    [Header("Префаб лота")]
    [SerializeField]
    private GameObject _dailyItemPrefab;

    [Header("Кнопка просмотра рекламы")]
    [SerializeField]
    private UIButton _btnADS;

    [Header("Таймер")]
    [SerializeField]
    private UILabel _timer;

    /// <summary>
    /// Holds the first bonus in the list that is not yet used, found during InitDailyStocks.
    /// </summary>
    private IDailyBonus _lastUsedOffer;
    private SpecialOffer _offer = null;

    /// <summary>
    /// Holds subscriptions that live until the next InitDailyStocks; _currentOffer holds only the
    /// IsUsed binding of the bonus on display.
    /// </summary>
    private ConnectionCollector _allOfferConnection = new ConnectionCollector();
    private ConnectionCollector _currentOffer = new ConnectionCollector();
    private Cell<bool> _canUpdateContent = new Cell<bool>(true);
    private List<UIDailyOffer_lot> _lots = new List<UIDailyOffer_lot>();
    private List<SpecialOffer_lot> _specialOffer = new List<SpecialOffer_lot>();

    private void Start()
    {
        EventDelegate.Add(_btnADS.onClick, () =>
        {
            ShowAd();
        });
        EventDelegate.Add(_btnFree.onClick, FreeOffer);

        // The premium claim does nothing unless the premium flag is set at the moment of the
        // click.
        EventDelegate.Add(_btnBuy.onClick, () =>
        {
            if (Profile.Inst.value.PremiumActive.value==true)
            {                
                IgnoreAd();
            }
        });
    }

    public void InitDailyStocks(ISpecialOffer specialOffer, IDailyBonuses dailyBonuses, Shop_SpecialOffer.ShopOfferData offerData) {
        // A null offer hides the whole panel and skips all binding.
        if (specialOffer == null) {
            ReactiveUI.SetActiveSafe(gameObject, false);
            return;
        }

        //заполнение интерфейса 
        FillInterface(offerData); //прототип в UIOffer

        // Disposing first keeps repeated calls, which come with every daily-bonus update, from
        // stacking bindings.
        _allOfferConnection.Dispose();
        _currentOffer.Dispose();

        _lastUsedOffer = null;
        IDisposable observer = null;
        // Each new current bonus drops the previous bonus's IsUsed binding before binding its own,
        // so only one bonus drives the reward lots.
        dailyBonuses.CurrentOffer.Bind(val =>
        {
            if (observer != null)
            {
                observer.Dispose();
                observer = null;
            }

            if (val == null) return;

            observer = val.IsUsed.Bind(isUsed =>
            {
                SetContent(val, !isUsed);
            });
            observer.AddTo(_currentOffer);
        }).AddTo(_allOfferConnection);

        // The template stays active while it is cloned so that the new progress lots start active;
        // it is hidden again after the loop.
        ReactiveUI.SetActiveSafe(_dailyItemPrefab, true);
        _connections.Dispose();

        // These are read once here; the bindings below keep these values until the next call.
        var freeForAds = Profile.Inst.value.CanGetDailyBonusForAds.value;
        var activePremium = Profile.Inst.value.PremiumActive.value;

        CellReactiveApi.Merge(specialOffer.IsUsed, specialOffer.TimeLeft, (isUsed, timeLeft) =>
        {
            // The offer can be claimed only when it is unused and the cooldown has reached zero.
            var isActive = !isUsed && timeLeft == 0;


            ReactiveUI.SetActiveSafe(_btnADS, freeForAds && isActive && !activePremium);
            ReactiveUI.SetActiveSafe(_btnFree, !freeForAds && isActive && !activePremium);         
            ReactiveUI.SetActiveSafe(_received, isUsed);
            ReactiveUI.SetActiveSafe(_timer, !isUsed && timeLeft > 0);

            if (isUsed)
            {
                _received.gameObject.GetComponent<Localize>().SetTerm("Shop_SpecialOffer_Received");
            }
            else
            {
                _timer.text = "[63646a]" + string.Format(LocalizationManager.GetTranslation("Shop_SpecialOffer_daily_timer"), "[949496]" + timeLeft.SecondsToCooldownLocalize());
            }

            UpdateLotState(!isUsed);

            // The result is the remaining time for an unused offer and 0 for a used one. For
            // example, unused with 300 seconds left gives 300, and used gives 0.
            return !isUsed ? timeLeft : 0;
        }).Bind(val =>
        {
            // A result of 0 shows the premium button for premium players and gives every reward
            // lot the plus marker.
            ReactiveUI.SetActiveSafe(_btnBuy, activePremium && val == 0);

            foreach (var lot in Lots) {
                lot.IsDailyOffer = val == 0;
            }
        }).AddTo(_connections);

        var lots = dailyBonuses.GetOffers();

        for (int i = 0; i < lots.Count; i++) {
            var dailyBonusOffer = lots[i];
            // GetDailyItem reuses lots by index and creates any that are missing.
            var lot = GetDailyItem(i);
            lot.Icon = GetFirstIconLot(dailyBonusOffer.Config);

            if (!dailyBonusOffer.IsUsed.value && _lastUsedOffer == null) {
                _lastUsedOffer = dailyBonusOffer;
            }

            // Each progress lot switches to its check mark once its bonus becomes used.
            dailyBonusOffer.IsUsed.Bind(isUsed => {
                lot.LotState = isUsed ? State.Used : State.NotUsed;
            }).AddTo(_allOfferConnection);
        }

        ReactiveUI.SetActiveSafe(_dailyItemPrefab, false);
        _gridDailyItems.GetComponent<UIGrid>().enabled = true;
    }

    private void SetContent(IDailyBonus offer, bool isActive) {
        // If the offer id is the one already shown, the current lots are kept; their state changes
        // arrive through UpdateLotState in the merged binding.
        if (_offer != null && _offer.id == offer.Id) {
            return;
        }
        _offer = Config.Inst.SpecialOffers[offer.Id];

        // The old cells are destroyed and then dropped from the list, so Lots holds only the new
        // ones.
        NGUITools.DestroyChildren(_grid.transform);
        ClearLots();

        var lotSize = SetSizeOfferLot(_offer);
        SetGridOffset(lotSize);

        FillLots(_offer, lotSize, isActive);
        // This is needed because SetShopLotSize turned off each lot's button.
        ActiveBtnLot();
    }

    /// <summary>
    /// The order of priority is the first character, then fragments, gold, silver and exp, then the
    /// first item; it returns null if the offer has none of them. Each loop returns on its first
    /// element.
    /// </summary>
    private Sprite GetFirstIconLot(SpecialOffer offer) {
        foreach (var character in offer.characters) {
            return SpecialOffer_lot.GetIconWithContext(Content.Character, character);
        }
        if (offer.fragments > 0) {
            return SpecialOffer_lot.GetIconWithContext(Content.Fragment, 0);
        }
        if (offer.gold > 0) {
            return SpecialOffer_lot.GetIconWithContext(Content.Gold, 0);
        }
        if (offer.silver > 0) {
            return SpecialOffer_lot.GetIconWithContext(Content.Silver, 0);
        }
        if (offer.exp > 0) {
            return SpecialOffer_lot.GetIconWithContext(Content.Exp, 0);
        }
        foreach (var item in offer.items) {
            return SpecialOffer_lot.GetIconWithContext(Content.Item, item.Key);
        }
        return null;
    }

    private UIDailyOffer_lot GetDailyItem(int id) {
        // Grows the list until the index exists. For example, index 2 with no lots creates three.
        while (_lots.Count < id + 1) {
            var lot = NGUITools.AddChild(_gridDailyItems.gameObject, _dailyItemPrefab.gameObject).GetComponent<UIDailyOffer_lot>();
            _lots.Add(lot);
        }
        return _lots[id];
    }

    private void ActiveBtnLot()
    {
        // Every grid child must carry a SpecialOffer_lot.
        foreach (var lot in _grid.GetChildList())
        {
            var con = lot.gameObject.GetComponent<SpecialOffer_lot>();
            con.EnableButton(true);
        }
    }

    IEnumerator PlayAnim(Action callBack)
    {
        _btnADS.enabled = false;
        _canUpdateContent.value = false;

        // Lots are animated 0.35 s apart with no wait after the last one, then 0.5 s more. For
        // example, three lots take 0.35×2+0.5 = 1.2 s before the callback runs.
        var count = 0;
        foreach (var lot in Lots)
        {
            UIShopNumericAnimation.inst.Init(lot.countField.transform, lot.Content, lot.countField.text, lot.Id);
            if (++count < Lots.Count)
            {
                yield return new WaitForSeconds(0.35f); 
            }
        }
        yield return new WaitForSeconds(0.5f);
        _canUpdateContent.value = true;
        if (callBack != null)
        {
            callBack();
        }
    }

    IEnumerator WaitAnim(Action callBack)
    {
        while (!_canUpdateContent.value)
        {
            yield return new WaitForFixedUpdate();
        }
        if (callBack != null)
        {
            callBack();
        }
    }

    private void OnClick()
    {
        AudioManager.Play("menu_click");
        RestClient.Inst.CallGetDailyOffer();
    }

    private void ShowAd() {
        AudioManager.Play("menu_buy_item");
        // Runs only after the ad's completion callback. The coroutine is hosted by the state
        // machine, so it keeps running if this panel is deactivated.
        AdsController.Show(AdsPlacement.DailyBonus, 0, () =>
        {
            StateMachine.Instance.StartCoroutine(PlayAnim(() =>
            {
                RestClient.Inst.CallGetDailyOffer();
                _btnADS.enabled = true;
            }));
        }, null);
    }
    private void IgnoreAd() {
        // Makes the same claim as the ad path, without showing an ad.
        StateMachine.Instance.StartCoroutine(PlayAnim(() =>
        {
            RestClient.Inst.CallGetDailyOffer();
            _btnADS.enabled = true;
        }));
    }

    private void FreeOffer() {
        AudioManager.Play("menu_buy_item");
        // The free claim sends the request directly, without the count animation.
        RestClient.Inst.CallGetDailyOffer();
    }
}
