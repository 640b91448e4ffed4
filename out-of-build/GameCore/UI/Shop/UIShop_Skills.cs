/*
 * Builds the character-offer grid. Awake clones one card per offer whose first reward is a
 * Character and passes each card a sequential id from 0, which it uses for layout and avatar
 * position. Init only resets the scroll view. The static inst is looked up lazily on
 * UIShop.instance.
 */
using System.Collections.Generic;
using ResourceCollection;
using GameCore.Data;
using GameCore.Data.Shop;
using GameCore.Tools;
using UnityEngine;
using GameCore.UI.Common;
using GameCore.Common.AudioSystem;

namespace GameCore.UI.Shop
{
    public class UIShop_Skills : MonoBehaviour
    {

        private static UIShop_Skills instValue;
        public static UIShop_Skills inst
        {
            get
            {
                if (instValue == null)
                    instValue = UIShop.instance.GetComponent<UIShop_Skills>();
                return instValue;
            }
        }      
        
        public GameObject objSkillPrefab;
        public GameObject scrollAnchor;
        //Позиции  иконки картинки  - Должно браться актуальное значение прямо из сцены  
        public Vector3[] positionsOfIconImages = new Vector3[8];
        
        public void Init()
        {
            scrollAnchor.GetComponent<UIScrollView>().ResetPosition();
        }

        private void Awake()
        {
            var id = 0;
            //Достаем дату приобретаемых предметов 
            List<ShopItem> shopItems = ShopController.GetShopItems(RewardType.Character);

            foreach (ShopItem item in shopItems)
            {
                var itemSkill = NGUITools.AddChild(scrollAnchor, objSkillPrefab);
                // Each card reads positionsOfIconImages at its id, so there can be no more offers
                // than that array has entries (8 by default).
                itemSkill.GetComponent<UIShop_SkillsItem>().Init(id++, item);

            }

            // Hides the template after cloning, so the clones stay active.
            objSkillPrefab.SetActiveSafe(false);
        }
    }   
}
