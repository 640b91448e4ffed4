/*
 * Fills one offer slot as a coin amount, an item with its count, or a character card, and sizes
 * the image for each kind. Each InitLot overload sets the content kind. Setting the kind enables
 * the long-press component only for items, and only the item overload passes it an id.
 */
using UnityEngine;

namespace GameCore.UI.Offer
{
    public class UILot : MonoBehaviour
    {
        private enum Content
        {
            Coin,
            Item,
            Character
        }

        [SerializeField] private UILabel countLabel;
        [SerializeField] private UI2DSprite image;
        [SerializeField] private Galvaro.Tools.GalvaroLongPress _longPress;

        private Content _content;
        private static int _AllPriority;

        private Content content
        {
            set
            {
                _content = value;
                // Coins and characters turn the long press off, so a reused slot does not keep an
                // old item's long press.
                _longPress.enabled = (_content == Content.Item);
            }
        }

        public void InitLot(int itemID, int count)
        {
            image.width = 180;
            image.height = 180;
            var item = Data.Config.Inst.GetItemById(itemID);
            image.sprite2D = ResourceCollection.MainResourcesCollection.GetItem_Icon(item);
            countLabel.text = count + string.Empty;
            content = Content.Item;
            _longPress.itemId = itemID;
        }

        public void InitLot(Sprite spr, int count)
        {
            image.width = 125;
            image.height = 125;
            image.sprite2D = spr;
            // Coin counts go through AddApostrophe, item counts are written plainly, and character
            // slots show the short name in this label instead.
            countLabel.text = Tools.StringTools.AddApostrophe(count + string.Empty);
            content = Content.Coin;
        }

        public void InitLot(int charID)
        {
            image.width = 180;
            image.height = 250;
            ResourceCollection.MainResourcesCollection.GetCharacterPhotoCard(charID, image);
            countLabel.text = ResourceCollection.CharacterDescription.GetCharShortNameToId(charID);
            content = Content.Character;
        }
    }
}
