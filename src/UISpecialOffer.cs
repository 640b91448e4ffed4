/*
 * Shows a special-offer panel. Init lays out one slot per reward (gold, silver, each character,
 * each item), reusing slots created by earlier calls and hiding any extras. It also sets the buy
 * button's price text and binds a countdown that closes the panel at zero. The buy button either
 * requests the daily offer from the REST client when the offer has no product id, or starts a
 * store purchase for that id. Close hides the panel and disposes the countdown binding. _offerData
 * must be set by Init before the buy button is pressed.
 */
using GameCore.Common;
using static GameCore.Common.StateMachine;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI;
using GameCore.UI.Common;
using GameCore.UI.Offer;
using Galvaro.Tools;
using System;
using System.Collections.Generic;
using GameCore.Common.AudioSystem;
using UnityEngine;

public class UISpecialOffer : MonoBehaviour, IUIRootNode
{
    [Header("Кнопки"), SerializeField] UIButton clouseButton;
    [SerializeField] UIButton buyButton;

    [Header("Текстовые поля"), SerializeField] UILabel header;
    [SerializeField] UILabel timer;

    [Header("Контейнер и префаб"), SerializeField] GameObject container;
    [SerializeField] GameObject Prefab;

    [Header("Спрайты золота и серебра"), SerializeField] Sprite goldSpr;
    [SerializeField] Sprite silverSpr;

    [Header("Сетка"), SerializeField] UIGrid _grid;

    ISpecialOffer _offerData;
    GameCore.Data.SpecialOffer _offer;
    private ConnectionCollector _connections = new ConnectionCollector();
    public static UISpecialOffer instance { get { return StateMachine.PanelPool.Get<UISpecialOffer>(); } }
    List<UILot> _lots = new List<UILot>();

    void Awake()
    {
        EventDelegate.Add(clouseButton.onClick, Close);

        EventDelegate.Add(buyButton.onClick, () =>
        {
            // A null ProductId is treated as free. No purchase starts, only the daily-offer
            // request, and Init shows the fixed free text on the button in that case.
            if (_offerData.ProductId == null)
            {
                AudioManager.Play("menu_buy_item");
                RestClient.Inst.CallGetDailyOffer();
            }
            else
            {
                UILogList.Log("BUY = " + _offerData.ProductId, UILogList.Tag.Purchase);
                AudioManager.Play("menu_click");
                Prime31.IAPModule_v02.PurchaseProduct(_offerData.ProductId, string.Empty, !ActionManager.Instance.PaymentsOn);
            }
        });
    }

    /// <summary>
    /// Инициализирует меню
    /// </summary>
    public void Init(GameCore.Data.SpecialOffer offer)
    {
        _offerData = Profile.Inst.value.DailySpecialOffers.GetOffer(offer.id);        
        _offer = offer;

        int count = 0;
        
        var noSilver = offer.silver <= 0;
        var noGold = offer.gold <= 0;

        // Example: 2 characters, 3 items, silver 0 and gold 100 give 2 + 3 + 0 + 1 = 6 slots.
        var lotsCount = offer.characters.Count + offer.items.Count + ((noSilver) ? 0 : 1) + ((noGold) ? 0 : 1);

        float x = lotsCount / 2f;
        
        // Half the slot count rounded up, so the slots fit in two rows: 6 slots give 3 per line,
        // and 5 give ceil(2.5) = 3.
        _grid.maxPerLine = (int)Math.Ceiling(x);
        
        // The template is switched on while slots are cloned from it and off again afterwards.
        // Clones start active, while the template itself stays hidden.
        Prefab.SetActiveSafe(true);

        // Slots are only ever added; surplus slots from a larger earlier offer are hidden below.
        if(lotsCount > _lots.Count)
        {
            CreateMissingLots(lotsCount - _lots.Count);
        }

        // Fill order is fixed as gold, silver, characters, then items. count indexes the next free
        // slot and ends equal to lotsCount.
        if (!noGold)
            _lots[count++].InitLot(goldSpr, offer.gold);

        if(!noSilver)
            _lots[count++].InitLot(silverSpr, offer.silver);

        foreach(var chars in offer.characters)
        {
            _lots[count++].InitLot(chars);
        }

        foreach(var items in offer.items)
        {
            _lots[count++].InitLot(items.Key, items.Value);
        }
        
        Prefab.SetActiveSafe(false);

        // Shows exactly the first lotsCount slots.
        for (int i = 0; i < _lots.Count; i++)
            _lots[i].gameObject.SetActiveSafe(i < lotsCount);

        var buyButtonLable = buyButton.GetComponentInChildren<UILabel>();
        if (buyButtonLable != null)
        { 
            var productData = _offerData.ProductId == null ? null : GameCore.PurchaseDataCollector.GetData(_offerData.ProductId);
            buyButtonLable.text = productData == null ? "Бесплатно" : productData.GetPrice(1);
        }
        
        // Each update shows the remaining seconds, and reaching zero or below closes the panel,
        // which disposes this binding.
        Profile.Inst.value.DailySpecialOffers.Get(offer.id).TimeLeft.Bind(seconds =>
        {
            timer.text = seconds.SecondsToCooldownLocalize();

            if (seconds <= 0)
                Close();
            
        }).AddTo(_connections);
        
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Создает недостающие лоты
    /// </summary>
    void CreateMissingLots(int count)
    {
        for (int i = 0; i < Math.Abs(count); i++)
        {
            AddNewLot();
        }
    }

    /// <summary>
    /// Добавяет новый лот
    /// </summary>
    GameObject AddNewLot()
    {
        var part = NGUITools.AddChild(container, Prefab);
        // Names follow creation order, so Slot_n is the n-th entry in _lots.
        part.name = "Slot_" + _lots.Count;
        var _SC = part.GetComponent<UILot>();
        _lots.Add(_SC);

        return part;
    }

    /// <summary>
    /// Закрытие
    /// </summary>
    void Close()
    {       
        gameObject.SetActiveSafe(false);
        // Drops the countdown binding added in Init.
        _connections.Dispose();
    }
}
