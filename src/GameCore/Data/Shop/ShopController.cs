/*
 * Static helpers over the shop offers in the profile config. They list all offers or those whose
 * first reward has a given type, check gold before a purchase, and send the buy request through
 * RestClient. Callers run VerifyBuyItem and then BuyItem, because BuyItem does no check of its
 * own.
 */
using System.Collections.Generic;
using System.Linq;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI;
using GameCore.UI.Common;
using UnityEngine;
using GameCore.Common.AudioSystem;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;


namespace GameCore.Data.Shop
{
	public class ShopController
	{

        public static List<ShopItem> GetShopItems()
        {
            return Profile.Inst.value.Config.ShopItems.Values.ToList();
        }

        /// <summary>
        /// Only the first reward of each offer is tested. The order follows the dictionary's
        /// enumeration, which the item grids depend on.
        /// </summary>
        public static List<ShopItem> GetShopItems(RewardType type)
        {
            var list = new List<ShopItem>();

            foreach (var kvp in Profile.Inst.value.Config.ShopItems)
            {
                var item = kvp.Value;

                var reward = item.rewards.FirstMatch();

                if (reward.type == type)
                {
                    list.Add(item);
                }
            }

            return list;
        }

		public static void BuyItem(ShopItem item, bool force = false)
		{
			// force is passed to the REST call unchanged.
			RestClient.Inst.CallBuyItem(item.id, force);
		}

		public static bool VerifyBuyItem(ShopItem item)
		{

			// Gold equal to the price passes.
			if (Profile.Inst.value.Gold.value < item.price)
			{
				AudioManager.Play("login_error");
				PopupManager.Instance.InitializeDialog<UIDialog_NeedGold>(PopupType.Unique, PriorityOfPopupDialog.High, null, null);
				return false;
			}

			return true;
		}
	}
}
