/*
 * Runs the popup that lists the full contents of a special offer. The popup manager supplies a
 * PopupSpecialOfferDTO and the PopupDialog handle. Start calls Init from the DTO and wires the
 * free, buy and ad buttons. Init styles the popup from the offer data and picks a lot size from
 * how many content lines there are. It binds IsUsed to button visibility and creates one lot per
 * character, per positive currency and per item. Once the offer becomes used, the lot counts
 * animate and the popup destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore;
using GameCore.Common;
using static GameCore.Common.StateMachine;
using GameCore.Common.AudioSystem;
using GameCore.Net.Rest;
using GameCore.UI;
using I2.Loc;
using UnityEngine;
using Prime31;
using GameCore.Data;

public class UISpecialOffer_Stock : MonoBehaviour,IPopupDialogInfo
{
    [Header("компонент UI2Dsprite")] [SerializeField] private UI2DSprite _gradient;

    [SerializeField] private UI2DSprite _background;

    [Space]
    [SerializeField] private UILabel _header;

    [Header("Сетка")] [SerializeField] private UIGrid _grid;

    [Header("Кнопки")] [SerializeField] private UIButton _btnFree;

    [SerializeField] private UIButton _btnBuy;

    [SerializeField] private UIButton _btnWatchADS;

    [SerializeField] private UIButton _btnclouse;

    [Header("Поля")] [SerializeField] private UILabel _oldPriceField;

    [SerializeField] private UILabel _newPriceField;

    /// <summary>
    /// Line-count limits for SetSizeOfferLot: up to 2 lines gives Big, 3 gives Middle, and 4 or
    /// more gives Small.
    /// </summary>
    private const int _maxBigLotsNumber = 2;

    private const int _maxMiddleLotsNumber = 3;

    private bool isPlayAnimation;

    /// <summary>
    /// Holds the IsUsed binding; it is disposed before each rebind and in OnDestroy.
    /// </summary>
    private ConnectionCollector _tails = new ConnectionCollector();

    private GameCore.Data.ISpecialOffer _offerData;

    private GameCore.Data.SpecialOffer _offer;

    private List<SpecialOffer_lot> lots = new List<SpecialOffer_lot>();

    private enum ContentStock
    {
        Item,
        Character,
        Currency
    }

    public IPopupDialog PopupDialog { private get; set; }

    /// <summary>
    /// Must be set to a PopupSpecialOfferDTO before Start, which casts it directly and passes its
    /// Offer and Image to Init.
    /// </summary>
    public object DTO { private get; set; }

    private void Start()
    {
        Init(((PopupSpecialOfferDTO) DTO).Offer,((PopupSpecialOfferDTO) DTO).Image);
        EventDelegate.Add(_btnFree.onClick, () =>
        {
            AudioManager.Play("menu_buy_item");
            RestClient.Inst.CallGetDailyOffer();
        });
        EventDelegate.Add(_btnBuy.onClick, () =>
        {

            UILogList.Log("BUY = " + _offerData.ProductId, UILogList.Tag.Purchase);
            AudioManager.Play("menu_click");
            IAPModule_v02.PurchaseProduct(_offerData.ProductId, string.Empty, !ActionManager.Instance.PaymentsOn);
        });
        EventDelegate.Add(_btnWatchADS.onClick, () =>
        {
            AudioManager.Play("menu_buy_item");
            AdsController.Show(AdsPlacement.DailyBonus, 0, finish_action: () => { RestClient.Inst.CallGetDailyOffer(); });
        });
    }

    public void Init(GameCore.Data.ISpecialOffer offer, Shop_SpecialOffer.ShopOfferData offerData)
    {
        // _offer is still null on the first call, so the guard only skips later calls with the
        // same offer id.
        if (_offer != null && _offer.id == offer.Id) return;
        _grid.transform.DestroyChildren();
        lots.Clear();

        _gradient.sprite2D = offerData.gradient;
        _background.sprite2D = offerData.background;
        _background.transform.localPosition = offerData.iconPos_Popup;
        _header.GetComponentInChildren<Localize>().Term = offerData.tag;
        // Example: 100 gold plus two items is 3 lines, giving Middle and a cell width of 240. One
        // or two lines give 300, and four or more give 220.
        LotSize size = SetSizeOfferLot(offer);
        if (size == LotSize.Small) _grid.cellWidth = 220;
        if (size == LotSize.Middle) _grid.cellWidth = 240;
        if (size == LotSize.Big) _grid.cellWidth = 300;
        // Removes the previous offer's binding before the new one is added.
        _tails.Dispose();
       
        _offerData = offer;
        _offer = offer.Config;

        bool isFree = offer.IsFree;
        bool freeForAds = Profile.Inst.value.CanGetDailyBonusForAds.value;

        offer.IsUsed.Bind(val =>
        {
            _btnWatchADS.SetActiveSafe(freeForAds && isFree && !val);
            _btnFree.SetActiveSafe(!freeForAds && isFree && !val);
            _btnBuy.SetActiveSafe(!isFree && !val);
            _oldPriceField.SetActiveSafe(!isFree && !val);
            // When the offer becomes used, PlayAnimation runs on the StateMachine instance and
            // ends by destroying this popup.
            if (val)
            {
                StateMachine.Instance.StartCoroutine(PlayAnimation());
            }
        }, Priority.VeryHigh).AddTo(_tails);
        if (!isFree)
        {
            PurchaseDataCollector.ProductData data = PurchaseDataCollector.GetData(offer.ProductId);
            _newPriceField.text = data.GetPrice();
            _oldPriceField.text = data.GetPrice(4);
        }
        // Lots are added in a fixed order, which the grid and PlayAnimation both follow:
        // characters, fragments, gold, silver, experience, then items.
        if (_offer.characters.Count > 0)
            _offer.characters.ForEach(character =>
            {
                var lot = AddNewLot(ContentStock.Character);
                lot.SetShopPopupLotSize = size;
                lot.Render(Content.Character, character, 0);
            });
        SetLotCurrency(_offer.fragments, size, Content.Fragment);
        SetLotCurrency(_offer.gold, size, Content.Gold);
        SetLotCurrency(_offer.silver, size, Content.Silver);
        SetLotCurrency(_offer.exp, size, Content.Exp);
        foreach (var pair in _offer.items)
        {
            var lot = AddNewLot(ContentStock.Item);
            lot.SetShopPopupLotSize = size;
            lot.Render(Content.Item, pair.Key, pair.Value);
        }
        // Re-enables the grid so the NGUI grid lays out the newly added lots.
        _grid.enabled = true;
    }

    private LotSize SetSizeOfferLot(GameCore.Data.ISpecialOffer offer)
    {
        LotSize size;
        GameCore.Data.SpecialOffer value = offer.Config;
        int linesCount = 0;
        // Only positive currency amounts count as a line, the same test SetLotCurrency uses to
        // decide whether to create a lot.
        linesCount += (value.gold <= 0) ? 0 : 1;
        linesCount += (value.silver <= 0) ? 0 : 1;
        linesCount += (value.fragments <= 0) ? 0 : 1;
        linesCount += (value.exp <= 0) ? 0 : 1;
        linesCount += value.characters.Count;
        linesCount += value.items.Count;

        if (linesCount <= _maxBigLotsNumber)
            size = LotSize.Big;
        else if (linesCount <= _maxMiddleLotsNumber)
            size = LotSize.Middle;
        else
            size = LotSize.Small;
        return size;
    }

    /// <summary>
    /// Returns null when no prefab is found. Otherwise the new lot becomes a child of the grid and
    /// is appended to lots.
    /// </summary>
    private SpecialOffer_lot AddNewLot(ContentStock content)
    {
        GameObject prefab = null;
        switch (content)
        {
            case ContentStock.Item:
                prefab = ResourceCollection.MainResourcesCollection.GetItemLot();
                break;
            case ContentStock.Character:
                prefab = ResourceCollection.MainResourcesCollection.GetCharacterLot();
                break;
            case ContentStock.Currency:
                prefab = ResourceCollection.MainResourcesCollection.GetCurrencyLot();
                break;
        }
        if (prefab == null)
            return null;
        SpecialOffer_lot newLot = NGUITools.AddChild(_grid.gameObject, prefab).GetComponent<SpecialOffer_lot>();
        lots.Add(newLot);
        return newLot;
    }

    private void SetLotCurrency(int value, LotSize size, Content content)
    {
        // Zero or negative amounts create no lot.
        if (value > 0)
        {
            var lot = AddNewLot(ContentStock.Currency);
            lot.SetShopPopupLotSize = size;
            lot.Render(content, 0, value);
        }
    }

    private void OnDestroy()
    {
        _tails.Dispose();
    }

    /// <summary>
    /// Disables the close button's component first, so the popup cannot be closed through it while
    /// counts animate. Three lots reach Destroy after 3 × 0.35 + 0.3 = 1.35 s.
    /// </summary>
    private IEnumerator PlayAnimation()
    {
        _btnclouse.enabled = false;
        foreach (var lot in lots)
        {
            UIShopNumericAnimation.inst.Init(lot.countField.transform, lot.Content, lot.countField.text, lot.Id);
            yield return new WaitForSeconds(0.35f);
        }
        yield return new WaitForSeconds(0.3f);
        PopupDialog.Destroy();
    }
}
