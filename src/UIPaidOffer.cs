/*
 * Shows one special offer card in the shop. Init fills it from an ISpecialOffer and binds the
 * offer's IsUsed cell to decide which of the ad, free or buy buttons, the old price and the
 * received mark are visible. The buy button opens a UISpecialOffer_Stock popup with the offer and
 * its artwork. The free and ad buttons request the daily offer from the server and animate the lot
 * counts.
 */
using System.Collections;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore;
using GameCore.Common;
using GameCore.Data;
using UnityEngine;
using GameCore.Common.AudioSystem;

public class UIPaidOffer : UIOffer
{
    [Header("Поля")] [SerializeField]
    private UILabel _oldPriceField;

    [SerializeField] private UILabel _newPriceField;

    [Header("Кнопка")] [SerializeField] private UIButton _btnADS;

    private SpecialOffer _offer;

    private GameCore.Data.ISpecialOffer _Ioffer;

    private Shop_SpecialOffer.ShopOfferData _offerData;

    private void Start()
    {
        EventDelegate.Add(_btnADS.onClick, ShowAd);
        EventDelegate.Add(_btnFree.onClick, FreeOffer);
        EventDelegate.Add(_btnBuy.onClick, OnClick);
    }

    public void Init(GameCore.Data.ISpecialOffer offer, Shop_SpecialOffer.ShopOfferData offerData)
    {
        // A null offer hides the card and clears _offer, so the next non-null Init rebuilds it
        // fully.
        if (offer == null)
        {
            _offer = null;
            gameObject.SetActiveSafe(false);
            return;
        }
        // Returns early for the same offer id, keeping the existing lots and binding.
        if (_offer != null && _offer.id == offer.Id) return;
        _offer = offer.Config;
        _offerData = offerData;
        _Ioffer = offer;
        _grid.transform.DestroyChildren();
        // Drops the previous IsUsed binding before binding the new offer, so the old offer's
        // callback stops toggling these buttons.
        _connections.Dispose();
        ClearLots();
        FillInterface(offerData);
        LotSize size = SetSizeOfferLot(_offer);
        SetGridOffset(size);
        bool isActive = false;
        bool isFree = offer.IsFree;
        // Read once here and not rebound; it chooses between the ad button and the plain free
        // button.
        bool freeForAds = Profile.Inst.value.CanGetDailyBonusForAds.value;
        // Example: a paid offer not yet used shows the buy button and old price. A free, unused
        // offer with ads allowed shows only the ad button. Any used offer shows only the received
        // mark.
        offer.IsUsed.Bind(isUsed =>
        {
            bool isBuy = !isFree && !isUsed;
            isActive = !isUsed;
            _btnADS.SetActiveSafe(freeForAds && isFree && isActive);
            _btnFree.SetActiveSafe(!freeForAds && isFree && isActive);
            _btnBuy.SetActiveSafe(isBuy);
            _oldPriceField.SetActiveSafe(isBuy);
            _received.SetActiveSafe(isUsed);
            if(_offer != null)
                UpdateLotState(!isUsed);
        }).AddTo(_connections);
        if (!isFree)
        {
            PurchaseDataCollector.ProductData data = PurchaseDataCollector.GetData(offer.ProductId);
            _newPriceField.text = data.GetPrice();
            _oldPriceField.text = data.GetPrice(4);
        }

        FillLots(_offer, size, isActive);
    }

    /// <summary>
    /// Waits half a second, then starts one count animation per lot, 0.35 s apart; three lots
    /// finish at 0.5 + 3 × 0.35 = 1.55 s.
    /// </summary>
    private IEnumerator PlayAnimation()
    {
        yield return new WaitForSeconds(0.5f);

        foreach (var lot in Lots)
        {
            UIShopNumericAnimation.inst.Init(lot.countField.transform, lot.Content, lot.countField.text, lot.Id);
            yield return new WaitForSeconds(0.35f);
        }
    }


    private void InitPopupSpecialOffer(GameCore.Data.ISpecialOffer offer, Shop_SpecialOffer.ShopOfferData image)
    {
        PopupManager manager = PopupManager.Instance;
        var dialog = new PopupSpecialOfferDTO();
        dialog.Image = image;
        dialog.Offer = offer;
        manager.InitializeDialog<UISpecialOffer_Stock>(PopupType.Unique, PriorityOfPopupDialog.Normal, null, dialog);
    }

    private void OnClick()
    {
        AudioManager.Play("menu_click");
        InitPopupSpecialOffer(_Ioffer, _offerData);
    }

    private void ShowAd()
    {
        AudioManager.Play("menu_buy_item");
        // The card may be hidden by the time the ad finishes, and Unity cannot start a coroutine
        // on an inactive object, hence the check.
        AdsController.Show(AdsPlacement.DailyBonus, finish_action: () =>
        {
            GameCore.Net.Rest.RestClient.Inst.CallGetDailyOffer();
            if (gameObject.activeInHierarchy)
                StartCoroutine(PlayAnimation());
        });
    }

    private void FreeOffer()
    {
        AudioManager.Play("menu_buy_item");
        GameCore.Net.Rest.RestClient.Inst.CallGetDailyOffer();
        if (gameObject.activeInHierarchy)
            StartCoroutine(PlayAnimation());
    }
}
