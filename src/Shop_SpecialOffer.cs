/*
 * Drives the shop's special-offer tab. It keeps the shared countdown label in sync and builds one
 * daily free-offer panel plus four paid-offer slots under a grid. It refreshes them whenever the
 * profile's daily offers or daily bonuses publish an update. Start must create the slots before
 * UpdateOffers runs, because UpdateOffers fills slots by index. Card styling comes from _images,
 * indexed by each offer's config group, with entry 0 used for the daily panel. SpecialOffer_lot
 * reads the three random-character sprites through the static inst accessor.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using GameCore.Common;
using GameCore.Data;
using GameCore.Tools;
using ResourceCollection;
using GameCore.UI.Shop;
using Object = System.Object;

public class Shop_SpecialOffer : MonoBehaviour
{
    /// <summary>
    /// Filled by inst on first access and reused afterwards.
    /// </summary>
    private static Shop_SpecialOffer instValue;
    [Header("Таймер")]
    [SerializeField]
    private UILabel timer;

    [Header("Префаб Акции")]
    [SerializeField]
    private GameObject _prefab;
    [SerializeField]
    private GameObject _prefabDaily;
    [SerializeField]
    private GameObject _grid;

    [Header("Полностью случайный персонаж")]
    [SerializeField]
    public Sprite sprAllRandomChar;
    [Header("Полностью случайный Выживший")]
    [SerializeField]
    public Sprite sprRandomSurv;
    [Header("Полностью случайный Маньяк")]
    [SerializeField]
    public Sprite sprRandomManiac;

    const string _localTagTimer = "Shop_SpecialOffer_timer";


    private UIDailyOffer _dailyOffer;

    [Header("Задний фон и градиент акций")]
    [SerializeField]
    private List<ShopOfferData> _images = new List<ShopOfferData>();
    private List<UIPaidOffer> _stocks = new List<UIPaidOffer>();

    /// <summary>
    /// The first access looks up the component on the shop root, so UIShop.instance must exist by
    /// then; later accesses return the cached reference.
    /// </summary>
    public static Shop_SpecialOffer inst
    {
        get
        {
            if(instValue == null)
            {
                instValue = UIShop.instance.GetComponent<Shop_SpecialOffer>();
            }
            return instValue;
        }
    }
    private void Awake()
    {
        // Each change of the remaining seconds reformats the label, so the localized text needs a
        // {0} slot for the cooldown string.
        Profile.Inst.value.DailySpecialOffers.TimeLeft.Bind((seconds) =>
        {
            var str = LocalizationManager.GetTranslation(_localTagTimer);
            timer.text = string.Format(str, seconds.SecondsToCooldownLocalize());
        });
    }
    void Start()
    {
        var lot = NGUITools.AddChild(_grid, _prefabDaily);
        _dailyOffer = lot.GetComponent<UIDailyOffer>();

        // Four paid slots are created hidden; UpdateOffers shows only the ones it fills.
        for (int i = 0; i < 4; i++)
        {
            var item = NGUITools.AddChild(_grid, _prefab);
            ReactiveUI.SetActiveSafe(item, false);

            var offer = item.GetComponent<UIPaidOffer>();
            _stocks.Add(offer);
        }
        // The template is hidden after cloning so that only the copies appear.
        ReactiveUI.SetActiveSafe(_prefab, false);

        UpdateOffers();
        Profile.Inst.value.DailySpecialOffers.UpdateStream.Listen(UpdateOffers);

        UpdateDailyBonus();
        Profile.Inst.value.DailyBonuses.UpdateStream.Listen(UpdateDailyBonus);
    }

    /// <summary>
    /// ежедневный бонус
    /// </summary>
    private void UpdateDailyBonus()
    {
        var offer = Profile.Inst.value.DailySpecialOffers.FreeOffer.value;

        ReactiveUI.SetActiveSafe(_dailyOffer.gameObject, offer.IsActive.value);
        // The daily panel always uses entry 0 of _images, whatever its config group is.
        if (offer.IsActive.value)
            _dailyOffer.InitDailyStocks(offer, Profile.Inst.value.DailyBonuses, _images[0]);
        // Re-enabling the NGUI grid makes it lay out its children again after their visibility
        // changed.
        _grid.GetComponent<UIGrid>().enabled = true;
    }
    /// <summary>
    /// ежедневные акции 
    /// </summary>
    private void UpdateOffers()
    {
        var isActive = true;
        var offerStocks = Profile.Inst.value.DailySpecialOffers.GetOffers();

        for (int i = 0; i < offerStocks.Count; i++)
        {
            var offerStock = offerStocks[i];

            // An offer with Id 0 is skipped, and its slot keeps whatever state it had.
            if (offerStock.Id == 0) continue;

            var offerConfigGroup = offerStock.Config.group;

            // Slot i mirrors offer i, and the config group picks the style entry, so every group
            // must be a valid _images index.
            _stocks[i].Init(offerStock, _images[offerConfigGroup]);
            _stocks[i].ActiveLight = isActive;

            ReactiveUI.SetActiveSafe(_stocks[i].gameObject, true);

            // The light stays on for each shown offer up to and including the first unused one.
            // For example, used, unused, unused gives on, on, off.
            if (isActive && !offerStock.IsUsed.value)
            {
                isActive = false;
            }
        }
        _grid.GetComponent<UIGrid>().enabled = true;
    }

    /// <summary>
    /// Describes the look of one offer group: localization terms for the header and received
    /// labels, background and gradient sprites, and the positions used for icons and particles.
    /// </summary>
    [Serializable]
    public class ShopOfferData
    {
        public string tag;
        public string receivedTag;
        public Sprite background;
        public Sprite gradient;
        public Vector2 iconPos;
        public Vector2 iconPos_Popup;
        public Vector2 particlePos;
        public GameObject particlePrefab;
    }
}
