/*
 * Base class for offer panels. FillInterface applies the card's styling from a ShopOfferData
 * entry. FillLots creates one SpecialOffer_lot per reward under the grid in a fixed order, sized
 * by SetSizeOfferLot and spaced by SetGridOffset. Created lots are tracked in _lots so that
 * UpdateLotState can grey out or restore them all at once. Subclasses that destroy grid children
 * must call ClearLots to keep the list in step, and _connections holds their bindings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameCore.Data;
using I2.Loc;

public class UIOffer : MonoBehaviour {
    protected enum ContentStock
    {
        Item,
        Character, 
        Currency
    }    

    [Header("компонент UI2Dsprite")]
    [SerializeField]
    private UI2DSprite _gradient;
    [SerializeField]
    private UI2DSprite _icon;

    [Space]
    [SerializeField]
    private UILabel _header;

    [Header("Сетка")]
    [SerializeField]
    protected UIGrid _grid;

    [Header("Кнопки")]
    [SerializeField]
    protected UIButton _btnFree;

    [SerializeField]
    protected UIButton _btnBuy;

    [Header("Поля")]
    [SerializeField]
    protected UILabel _received;

    [SerializeField]
    private UI2DSprite _lightingFree;

    [SerializeField]
    private UI2DSprite _lightingBuy;

    protected ConnectionCollector _connections = new ConnectionCollector();

    private List<SpecialOffer_lot> _lots = new List<SpecialOffer_lot>();

    /// <summary>
    /// These are the thresholds SetSizeOfferLot compares the lot count against.
    /// </summary>
    private const int MaxBigLotsNumber = 2;
    private const int MaxMiddleLotsNumber = 3;
    private const int MaxSmallLotsNumber = 2; 

    protected List<SpecialOffer_lot> Lots {
        get {
            return _lots;
        }
    }

    /// <summary>
    /// Both lighting sprites follow the same flag.
    /// </summary>
    public bool ActiveLight {
        set {
            ReactiveUI.SetActiveSafe(_lightingFree, value);
            ReactiveUI.SetActiveSafe(_lightingBuy, value);
        }
    }

    protected void FillInterface(Shop_SpecialOffer.ShopOfferData offerData) {
        _gradient.sprite2D = offerData.gradient;

        _icon.sprite2D = offerData.background;
        _icon.transform.localPosition = offerData.iconPos;

        // The Localize components under the labels receive their terms from the style entry.
        _header.GetComponentInChildren<Localize>().Term = offerData.tag;

        _received.GetComponentInChildren<Localize>().Term = offerData.receivedTag;
    }

    /// <summary>
    /// Lots are added in this order: characters (count 0), fragments, gold, silver, exp, then items
    /// with their key as id and value as count. Enabling the grid lays out the new cells, and the
    /// final state call greys them out when the offer cannot be claimed.
    /// </summary>
    protected void FillLots(SpecialOffer offer, LotSize size, bool isActiveLots) {

        if (offer.characters.Count > 0) {
            offer.characters.ForEach(character => {
                var lot = AddNewLot(ContentStock.Character);
                lot.SetShopLotSize = size;
                lot.Render(Content.Character, character, 0);
            });
        } 
        
        SetLotCurrency(offer.fragments, size, Content.Fragment);
        SetLotCurrency(offer.gold, size, Content.Gold);
        SetLotCurrency(offer.silver, size, Content.Silver);
        SetLotCurrency(offer.exp, size, Content.Exp);

        foreach (var item in offer.items) {          
                var lot = AddNewLot(ContentStock.Item);
                lot.SetShopLotSize = size;
                lot.Render(Content.Item, item.Key, item.Value); 
        }
        _grid.enabled = true;

        UpdateLotState(isActiveLots);
    }

    protected LotSize SetSizeOfferLot(SpecialOffer offerConfig) {
        LotSize size;

        // Counts one lot per positive currency plus one per character and per item. Up to 2 gives
        // Big, 3 gives Middle and more gives Small. For example, gold, exp and one character make
        // 3, so the size is Middle.
        var lotsAmount = 0;
        lotsAmount += offerConfig.gold <= 0 ? 0 : 1;
        lotsAmount += offerConfig.silver <= 0 ? 0 : 1;
        lotsAmount += offerConfig.fragments <= 0 ? 0 : 1;
        lotsAmount += offerConfig.exp <= 0 ? 0 : 1;
        lotsAmount += offerConfig.characters.Count;
        lotsAmount += offerConfig.items.Count;

        if (MaxBigLotsNumber >= lotsAmount) {
            size = LotSize.Big;
        } else if (MaxMiddleLotsNumber >= lotsAmount) {
            size = LotSize.Middle;
        } else {
            size = LotSize.Small;
        }

        return size;
    }

    /// <summary>
    /// Returns null when the resource collection gives no prefab; otherwise the new cell is
    /// parented to the grid and tracked in _lots.
    /// </summary>
    protected virtual SpecialOffer_lot AddNewLot(ContentStock content) {
        GameObject obj = null;

        switch (content)
        {
            case ContentStock.Item:
                 obj = ResourceCollection.MainResourcesCollection.GetItemLot();              
                break;
            case ContentStock.Character:
                obj =ResourceCollection.MainResourcesCollection.GetCharacterLot(); 
                break;
            case ContentStock.Currency:
               obj = ResourceCollection.MainResourcesCollection.GetCurrencyLot();              
                break;
        }

        if (obj == null) {
            return null;
        }

        var comp = NGUITools.AddChild(_grid.gameObject, obj).GetComponent<SpecialOffer_lot>();
        _lots.Add(comp);

        return comp;
    }

    protected void SetGridOffset(LotSize size)
    {
        // These cell widths exceed the shop lot widths of 88, 111 and 160 by 12, 13 and 20, which
        // leaves gaps between cells.
        if(size == LotSize.Small)
        {
          _grid.cellWidth = 100;
        }

        if (size == LotSize.Middle)
        {
            _grid.cellWidth = 124;
        }

        if (size == LotSize.Big)
        {
            _grid.cellWidth = 180;
        }
    }

    /// <summary>
    /// Waits for the end of the frame before applying the state.
    /// </summary>
    protected IEnumerator UpdateLotStateIEnumerator(bool isActive) {
        yield return new WaitForEndOfFrame();
        UpdateLotState(isActive);
    }

    protected void ClearLots() {
        // Only drops the references; the objects themselves must be destroyed separately.
        Lots.Clear();
    }

    private void SetLotCurrency(int value, LotSize size, Content content) {
        // Zero or negative amounts add no lot, which matches how SetSizeOfferLot counts them.
        if (value > 0)
        {
            var lot = AddNewLot(ContentStock.Currency);
            lot.SetShopLotSize = size;
            lot.Render(content, 0, value);
        }
    }

    protected void UpdateLotState(bool isActive) {
        foreach (SpecialOffer_lot lot in _lots)
        {           
            lot.State = isActive ? StateActive.Active : StateActive.Deactivate;
        }
    }
}
