/*
 * Detail popup for one shop item, with left and right browsing through the current role's grid and
 * a buy button. Init opens the popup over the shop frame stored in lastStateShop, chooses the
 * role's id list from that frame, fills the labels and icons, and rebinds the buy button to the
 * shown offer. GetNextItem steps through listId with wrap-around and calls Init again with the
 * neighbouring offer. Awake wires the close and arrow buttons once.
 */
using UnityEngine;
using GameCore.Data;
using GameCore.Data.Shop;
using GameCore.Tools;
using ResourceCollection;
using System.Collections.Generic;
using GameCore.Common.AudioSystem;

namespace GameCore.UI.Shop
{
	public class UIShop_Items_Popup : MonoBehaviour
	{
		static UIShop_Items_Popup instPopup;

		public static UIShop_Items_Popup inst
		{
			get
			{
				if (instPopup == null)
					instPopup = UIShop.instance.GetComponent<UIShop_Items_Popup>();
				return instPopup;
			}
		}


		[Header("==Кнопки==", order = 1)]
		//кнопки палевой колонки popup-a
		public UIButton leftItemBnt;
		public UIButton rigthItemBnt;

		//кнопки нижней кнопки popup-a
		public UIButton clousePopupBnt;
		public UIButton buyBnt;


		[Header("==Поля для заполнения==", order = 1)]
		//поля для заполнения popup-a
		public UILabel labelTitle;
		public UILabel labelDescription;
		public UILabel labelCount;

		public UILabel lablePrice;
		public UILabel lableReloadDescription;


		[Header("==Изображения==", order = 1)]
		//изображения для popup-a
		public UI2DSprite IconItem;
		public UI2DSprite IconItemBG;


		[Header("==Ссылка на попап==", order = 1)]
		public GameObject popup;


        /// <summary>
        /// Offer ids in the grid's display order, refreshed on each Init from UIShop_Items.
        /// </summary>
        public List<int> listId;
		/// <summary>
		/// Holds the id of the shown offer, not its position in listId.
		/// </summary>
		int currentIndex;

		public enum Dir
		{
			NextItem,
			PreviousItem
		}

        /// <summary>
        /// The close handler brings back the frame that Init hid.
        /// </summary>
        public void Awake()
		{
			// событие закрытие попапа
			EventDelegate.Add(clousePopupBnt.onClick, () =>
				{
                    popup.SetActiveFast(false);
                    UIShop.instance.lastStateShop.SetActive(true);
                    AudioManager.Play("menu_click");
				});

            EventDelegate.Add(leftItemBnt.onClick , () =>
            {
                GetNextItem(Dir.PreviousItem);
                AudioManager.Play("menu_click");
            });

            EventDelegate.Add(rigthItemBnt.onClick, () =>
            {
                GetNextItem(Dir.NextItem);
                AudioManager.Play("menu_click");
            });
        }

		public void Init(ShopItem data)
		{
        

            // Only the first Init hides the frame. Browsing while the popup is open leaves
            // lastStateShop as it is, so closing still restores the right frame.
            if (!popup.activeSelf)
            {
                UIShop.instance.lastStateShop.SetActive(false);
                popup.SetActiveFast(true);
            }

			// If lastStateShop is neither item frame, listId keeps its previous value.
			if (UIShop.instance.lastStateShop == UIShop.instance.objFrameItemsManiac)
            {
                listId = UIShop_Items.inst.GetItemListId(Role.Maniac);
            }
			else if (UIShop.instance.lastStateShop == UIShop.instance.objFrameItemsSurvivor)
            {
                listId = UIShop_Items.inst.GetItemListId(Role.Survivor);
            }

			var reward = data.rewards.FirstMatch();

			var itemData = Profile.Inst.value.Config.Items[reward.customId];


			//Название предмета
			labelTitle.text = itemData.title;

			//Описание Предмета
			labelDescription.text = itemData.description;

			//Получить локализацию ПОЛУЧИТЬ
			var getLocal = UII2Localize.Inst.GetLocalization("Shop_popup_count");
			labelCount.text = reward.amount + " " + getLocal;

			//Цена предмета
			lablePrice.text = data.price.ToString();

			//Получить локализацию Время перезагрузки 
			var reloadDescription = UII2Localize.Inst.GetLocalization("Shop_popup_TimeReload");

			//Получить локализацию пост-перезагрузки
			var reloadPostfix = UII2Localize.Inst.GetLocalization("Shop_popup_TimeReload_postfix");

			//Время перезагрузки
			lableReloadDescription.text = "[B7B7B7FF]" + reloadDescription + " [FFFFFFFF][b]" + itemData.cooldown + "[/b][B7B7B7FF] " + reloadPostfix;

			//Изображение самого предмета
			IconItem.sprite2D = MainResourcesCollection.GetItem_Icon(itemData);

			//BG картинка предмета
			IconItemBG.sprite2D = MainResourcesCollection.GetShopItem_BackGround(itemData.level, itemData.role);

			//покупка
			buyBnt.onClick.Clear ();

            
			// The buy button is cleared before this Add. Without the clear, each Init would stack
			// another handler, and one click would also buy every offer viewed earlier.
			EventDelegate.Add(buyBnt.onClick, () =>
				{
                    // Shifts 35 units right, then adds the local positions of the count label and
                    // three of its ancestors, like the card's OnBuy does.
                    UIShop_Items.inst.DialogAccept(data, new Vector3(35, 0, 0) + labelCount.transform.localPosition + labelCount.transform.parent.localPosition + labelCount.transform.parent.parent.localPosition + labelCount.transform.parent.parent.parent.localPosition);
                });

			currentIndex = data.id;
		}

        public void GetNextItem(Dir dir)
        {
            int nextItemIndex = 0;
            switch (dir)
            {
                case Dir.NextItem:
                    // Example with listId [3,5,8]: current 8 wraps to 3, and current 5 moves to
                    // position 2 and gives 8.
                    nextItemIndex =  listId[listId.Count - 1]  <= currentIndex ? listId[0] : listId[listId.FindIndex(id => id == currentIndex) + 1];
                    break;

                case Dir.PreviousItem:
                    // With [3,5,8], current 3 wraps to 8, and current 8 gives 5.
                    nextItemIndex = listId[0] == currentIndex ? listId[listId.Count - 1] : listId[listId.FindIndex(id => id == currentIndex) - 1];
                    break;
                default:
                    nextItemIndex = currentIndex;
                    break;
            }
    
            // Looks up the offer by id in the maniac list when the maniac frame is active, and in
            // the survivor list otherwise.
            var getItem = UIShop.instance.lastStateShop == UIShop.instance.objFrameItemsManiac ? UIShop_Items.inst.currentListManiac.Find((item) => item.id == nextItemIndex) : UIShop_Items.inst.currentListSurvivor.Find((item) => item.id == nextItemIndex);
            inst.Init(getItem);
        }
    }
}
