/*
 * Popup for a time-limited special offer. The popup manager supplies DTO, a LimitOfferDTO, and
 * PopupDialog. Start takes the offer from the DTO, builds the contents with Init, and wires the
 * buy button to start a store purchase of the offer's product and then close the popup. Init fills
 * the grid with item lots, picks the survivor or maniac background, binds the countdown label to
 * the offer's remaining time and shows the store price. The timer subscription is collected in
 * _connection and disposed in OnDestroy.
 */
using UnityEngine;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore.Common;
using GameCore.Data;
using GameCore.Common.AudioSystem;
using I2.Loc;
using GameCore.Tools;
using Prime31;

namespace GameCore.UI.Shop.LimitOffer
{
    public class UILimitOffer : MonoBehaviour, IPopupDialogInfo
    {

        public IPopupDialog PopupDialog { get; set; }
        public object DTO { private get; set; }

        [SerializeField]
        UI2DSprite _surv_back;

        [SerializeField]
        UI2DSprite _man_back;

        [SerializeField]
        UILabel _bottom_field;

        [SerializeField]
        GameObject _prefab_lot;

        [SerializeField]
        UIGrid _grid;

        [SerializeField]
        UILabel _timer;

        [SerializeField]
        UIButton _button;


        const string tag_survBottomText = "SpecialOffer_SurvivorItems_Description";
        const string tag_manBottomText = "SpecialOffer_ManiacItems_Description";

        ISpecialOffer _limitOffer;

        private ConnectionCollector _connection = new ConnectionCollector();

        void Start()
        {
            // DTO must be a LimitOfferDTO; any other type throws InvalidCastException here.
            Init(((LimitOfferDTO)DTO).SpecialOffer);

            EventDelegate.Add(_button.onClick, () =>
            {
                UILogList.Log("BUY = " + _limitOffer.ProductId, UILogList.Tag.Purchase);
                AudioManager.Play("menu_click");
                // The last argument is the negation of ActionManager's PaymentsOn flag.
                IAPModule_v02.PurchaseProduct(_limitOffer.ProductId, string.Empty, !ActionManager.Instance.PaymentsOn);
                // The popup is destroyed as soon as the purchase starts; it does not wait for the
                // result.
                PopupDialog.Destroy();
            });
        }

        public void Init(ISpecialOffer specialOffer)
        {
            gameObject.transform.localScale = Vector3.one;
            _limitOffer = specialOffer;
            // The lot template is active only while it is being copied, so the copies start
            // active; it is hidden again after the loop.
            ReactiveUI.SetActiveSafe(_prefab_lot, true);

            foreach (var item in specialOffer.Config.items)
            {
                // A lot is created for every configured item, but only items whose value is -1 get
                // an icon and a tooltip through SetLot.
                var lot = CreateLot();
                //делается доп проверка на продаваемые предметы
                if (item.Value == -1)
                    lot.SetLot(item.Key);
            }

            ReactiveUI.SetActiveSafe(_prefab_lot, false);

            UpdateUI(specialOffer.Id, specialOffer.Config);

            // On every tick, the remaining seconds are formatted as localized countdown text.
            specialOffer.TimeLeft.Bind(
                second =>
                {

                    this._timer.text = second.SecondsToCooldownLocalize();

                }).AddTo(_connection);

            var btn = _button.GetComponent<GameCore.UI.Common.UIUniversalButton>();
            // The price is looked up and shown only when ProductId is not an empty string.
            if (_limitOffer.ProductId != string.Empty)
            {
                var product = PurchaseDataCollector.GetData(_limitOffer.ProductId);
                btn.SetContent(product.GetPrice());
            }

            // The grid is enabled only after every lot has been added.
            _grid.enabled = true;
        }

        private UILimitOffer_lot CreateLot()
        {
            return NGUITools.AddChild(_grid.gameObject, _prefab_lot).GetComponent<UILimitOffer_lot>();
        }

        /// <summary>
        /// condition 4 shows the survivor background and 5 the maniac one; any other value hides
        /// both. Offer ids 200 and 201 select the bottom text term; any other id leaves the
        /// Localize component's existing term.
        /// </summary>
        private void UpdateUI(int offerId, SpecialOffer config)
        {
            ReactiveUI.SetActiveSafe(_surv_back, config.condition == 4);
            ReactiveUI.SetActiveSafe(_man_back, config.condition == 5);

            //нижняя надпись
            var bottom_filed_text = _bottom_field.GetComponent<I2.Loc.Localize>();
            switch (offerId)
            {
                case 200:
                    bottom_filed_text.SetTerm(tag_survBottomText);
                    break;
                case 201:
                    bottom_filed_text.SetTerm(tag_manBottomText);
                    break;
            }

        }

        void OnDestroy()
        {
            _connection.Dispose();
        }
    }
}
