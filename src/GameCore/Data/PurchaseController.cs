/*
 * Checks purchases against the player's current silver or gold balance and either confirms them or
 * opens a shortfall dialog. Each method subtracts the balance from the price. At zero or below it
 * plays the purchase sound and invokes onSuccess, which must do the actual spending, since these
 * methods never change the balance. Otherwise it plays the error sound and opens a unique popup.
 * The silver and buy-gold dialogs receive the shortfall and onSuccess, while the need-gold dialog
 * receives no data. The controller is a lazily created shared instance.
 */
using PopupManager = Assets.Scripts.GameCore.UI.PopupManager;

namespace GameCore.Data
{
    public class PurchaseController
    {
        private static PurchaseController _inst;

        public PurchaseController() { }

        public static PurchaseController Inst { get { return _inst ?? (_inst = new PurchaseController()); } }

        /// <summary>
        /// Покупка апгрейда
        /// </summary>
        public void PurchaseUpgrade(IUpgradable upgrade, System.Action onSuccess)
        {
            // Shortfall in silver: a cost of 500 with 320 on hand gives 180, which is passed to
            // the dialog as NotEnoughSilver.
            var needSilver = upgrade.Silver - Profile.Inst.value.Silver.value;

            if (needSilver <= 0)
            {
                Common.AudioSystem.AudioManager.Play("menu_buy_item");

                onSuccess();
            }
            else
            {
                Common.AudioSystem.AudioManager.Play("menu_error");
                PopupManager.PopupManager.Instance.InitializeDialog<GameCore.UI.Common.UIDialog_NeedSilver>(
                    PopupManager.PopupDialogs.PopupType.Unique,
                    PopupManager.PriorityOfPopupDialog.Normal,
                    null,
                    new PopupManager.PopupDialogs.DTO.NeedSilverDTO()
                    {
                        NotEnoughSilver = needSilver,
                        OnSuccess = onSuccess
                    });
            }
        }

        public void PurchaseSpeedUpUpgrade(IUpgrade upgrade, System.Action onSuccess)
        {
            // The speed-up is charged at the upgrade's current skip price, in gold.
            PurchaseForGold(upgrade.SkipPrice.value, onSuccess);
        }

        public void PurchaseForGold(int price, System.Action onSuccess)
        {
            var needGold = price - Profile.Inst.value.Gold.value;

            if (needGold <= 0)
            {
                Common.AudioSystem.AudioManager.Play("menu_buy_item");

                onSuccess();
            }
            else
            {
                Common.AudioSystem.AudioManager.Play("menu_error");
                // Shown at high priority with no data, so onSuccess is not passed on this path.
                PopupManager.PopupManager.Instance.InitializeDialog<GameCore.UI.Common.UIDialog_NeedGold>(
                    PopupManager.PopupDialogs.PopupType.Unique,
                    PopupManager.PriorityOfPopupDialog.High,
                    null,
                    null);
            }
        }

        public void ForceBuyGold(int price, System.Action onSuccess)
        {
            var needGold = price - Profile.Inst.value.Gold.value;

            if (needGold <= 0)
            {
                Common.AudioSystem.AudioManager.Play("menu_buy_item");

                onSuccess();
            }
            else
            {
                Common.AudioSystem.AudioManager.Play("menu_error");

                // Unlike PurchaseForGold, this passes the missing amount and onSuccess to the
                // buy-gold dialog.
                PopupManager.PopupManager.Instance.InitializeDialog<GameCore.UI.Common.UIDialog_BuyGold>(
                    PopupManager.PopupDialogs.PopupType.Unique,
                    PopupManager.PriorityOfPopupDialog.High,
                    null,
                    new NeededGoldDTO()
                {
                    NeedGold = needGold,
                    OnSuccess = onSuccess
                });
            }
        }
    }
}
