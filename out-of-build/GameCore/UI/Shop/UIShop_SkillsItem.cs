/*
 * One character card in the offer grid. Init places the card by its index and checks the profile
 * for whether the character is unlocked. Unlocked cards show the name, price and a buy button
 * bound to this offer; locked cards show a lock and an unavailable text. The avatar position is
 * taken from UIShop_Skills.inst at the card's index.
 */
using ResourceCollection;
using GameCore.Data;
using GameCore.Data.Shop;
using GameCore.Tools;
using UnityEngine;
using Galvaro.Tools;
using GameCore.Common.AudioSystem;

namespace GameCore.UI.Shop
{
    public class UIShop_SkillsItem : MonoBehaviour
    {

        public UI2DSprite sprAvatar;

        public UILabel labelName;
        public UILabel labelDescription;
        public UILabel labelPrice;

        public GalvaroSimpleButton btnBuy;

        public GameObject objLock;


         public void Init(int currentId, ShopItem shopItem)
        {
            
            var reward = shopItem.rewards.FirstMatch();
            var character = Profile.Inst.value.Characters.Get(reward.customId);
            var characterData = Profile.Inst.value.Config.Characters[reward.customId];

            bool unlocked = character.Unlocked.value;

            // Three columns: id 0 → (-535,0), id 4 → column 1 and row 1 → (0,-270).
            var horizontalIndex = currentId % 3;
            var verticalIndex = currentId / 3;
            transform.localPosition = Vector3.right * (horizontalIndex - 1) * 535 +
                                       Vector3.up * verticalIndex * -270;


            // The buy button and the name are visible only for unlocked characters, and the lock
            // overlay only for locked ones.
            btnBuy.gameObject.SetActiveSafe(unlocked);
            labelName.gameObject.SetActiveSafe(unlocked);
            objLock.SetActiveSafe(!unlocked);
            
            if (unlocked)
            {
                labelName.text = characterData.name;
                labelPrice.text = string.Empty + shopItem.price;

                MainResourcesCollection.GetCharacterImageHd(characterData.id, sprAvatar);

                labelDescription.text = "+1 уровень персонажа";

                // Clearing first keeps a repeated Init from stacking several purchase handlers.
                btnBuy.onClick.Clear();

                EventDelegate.Add(btnBuy.onClick, () =>
                {
                    AudioManager.Play("menu_click");
                    // VerifyBuyItem only checks gold and shows the need-gold popup on failure;
                    // BuyItem sends the request.
                    if (ShopController.VerifyBuyItem(shopItem))
                    {
                        ShopController.BuyItem(shopItem);
                    }
                });
            }
            else
            {
                // Установка аватарки и описания для закрытого
                MainResourcesCollection.GetCharacterImageHd(characterData.id, sprAvatar);
                labelDescription.text = "Недоступен";
            }

            // Установка позиции аватарки
            sprAvatar.transform.localPosition = UIShop_Skills.inst.positionsOfIconImages[currentId];
            
        }
    }
}
