/*
 * Popup that buys either a character slot or a workbench slot for gold. Start reads the
 * UnlockPopupDTO: a CharId takes precedence, PlayerRole is used otherwise, and with neither
 * nothing is set up. Each init fills the header and description, shows the next slot's price on
 * the button, and replaces the button's click handlers with one that starts the gold purchase and
 * closes the popup.
 */
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore.Data;
using GameCore.Net.Rest;
using UnityEngine;

namespace GameCore.UI.Common
{
    public class UIUnlockPopup : MonoBehaviour, IUIRootNode, IPopupDialogInfo
    {
        public IPopupDialog PopupDialog { private get; set; }

        public object DTO { private get; set; }

        [SerializeField] private UILabel BuySlotDescriptionLabel;
        [SerializeField] private UILabel BuySlotHeaderLabel;
        [SerializeField] private UIButton BuySlotBtn;

        private UIUniversalButton btnLabels;

        private void Awake()
        {
            // btnLabels stays null when no button is assigned. The init methods then fail when
            // they set the button content.
            if(BuySlotBtn != null)
                btnLabels = BuySlotBtn.GetComponent<UIUniversalButton>();
        }

        void Start()
        {
            UnlockPopupDTO dto = DTO as UnlockPopupDTO;
            if (dto.CharId != null)
            {
                this.InitBuySlotPopUp(dto.CharId.Value);
            }
            else if (dto.PlayerRole != null)
            {
                this.InitBuyMachine(dto.PlayerRole.Value);
            }
        }

        private void InitBuySlotPopUp(int charId)
        {
            ICharacter characterData = Profile.Inst.value.Characters.Get(charId);
            // The price is for the next slot. Example: a character with 2 slots is charged
            // SlotPrices[3].goldPrice.
            int price = Config.Inst.SlotPrices[characterData.Slots.value + 1].goldPrice;

            BuySlotDescriptionLabel.text = UII2Localize.Inst.GetLocalization("Popup_slotUnlock_description");
            BuySlotHeaderLabel.text = UII2Localize.Inst.GetLocalization("BuySlot_Header");

            var unlockCharacter = UII2Localize.Inst.GetLocalization("CharacterSelection_OpenPlayer");
            btnLabels.SetContent(unlockCharacter, string.Empty + price);

            // Clearing first leaves exactly one purchase handler on the button.
            BuySlotBtn.onClick.Clear();
            EventDelegate.Add(BuySlotBtn.onClick, delegate
            {
                // The unlock request runs only in the purchase callback. The popup is destroyed
                // immediately without waiting for it.
                PurchaseController.Inst.PurchaseForGold(price, () => RestClient.Inst.CallUnlockCharacterSlot(charId));
                this.PopupDialog.Destroy();
            });			
        }

        private void InitBuyMachine(Role role)
        {
            int curSlot;
            // Any role other than Maniac uses the survivor workbench count.
            if (role != Role.Maniac)
                curSlot = Profile.Inst.value.SurvivorWorkbenches.Slots.value;
            else
                curSlot = Profile.Inst.value.ManiacWorkbenches.Slots.value;
            // The price is read at curSlot + 1, the same next-slot rule as character slots.
            int price = Config.Inst.WorkbenchSlots[curSlot + 1].goldPrice;


            BuySlotDescriptionLabel.text = UII2Localize.Inst.GetLocalization("Popup_MachineUnlock_description");
            BuySlotHeaderLabel.text = UII2Localize.Inst.GetLocalization("Popup_MachineUnlock_Title");

            var unlockWorkbench = UII2Localize.Inst.GetLocalization("CharacterSelection_OpenPlayer");
            btnLabels.SetContent(unlockWorkbench, string.Empty + price);

            BuySlotBtn.onClick.Clear();
            EventDelegate.Add(BuySlotBtn.onClick, delegate
            {
                PurchaseController.Inst.PurchaseForGold(price, () => RestClient.Inst.CallUnlockWorkbench(role));
                this.PopupDialog.Destroy();
            });
        }
    }
}
