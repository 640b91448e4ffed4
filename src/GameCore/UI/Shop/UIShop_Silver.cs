using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Tools;
using GameCore.UI.Shop;
using UnityEngine;
using GameCore.Common;
using GameCore.Data.ProfileModel;
using GameCore.Net.Rest;
using System.Linq;
using UnityEngine.UI;

namespace GameCore.UI.Shop
{
    /// <summary>
    /// Screen listing secondary-currency packs. It builds one element per profile product, and only
    /// the first time it is opened.
    /// </summary>
    public class UIShop_Silver : MonoBehaviour
    {
        private const int STEP_POS_X = 565;
        private const int STEP_POS_Y = -465;

        // Смещение блока магазина среди страниц
        private const int FIRST_POS_X = -504;
        private const int FIRST_POS_Y = 180;

        private static UIShop_Silver instValue;
        /// <summary>
        /// Looked up lazily on UIShop.instance and cached. While the lookup returns null it is
        /// retried on every access.
        /// </summary>
        public static UIShop_Silver inst
        {
            get
            {
                if (instValue == null)
                {
                    instValue = UIShop.instance.GetComponent<UIShop_Silver>();
                }
                return instValue;
            }
        }

        [SerializeField]
        GameObject GoldParent;

        [SerializeField]
        GameObject GoldElevemntPrefab;

        [SerializeField]
        UIShop_SilverElement[] elements;

        [SerializeField]
        Sprite[] ShopIcon;

        [SerializeField]
        GameObject loadingIndicator;

        /// <summary>
        /// This grid cursor is separate from the gold tiles' one but uses the same step and origin.
        /// </summary>
        static int silverElementX = 0;
        static int silverElementY = 0;

        public static void ResetPos()
        {
            silverElementY = 0;
            silverElementX = 0;
        }

        /// <summary>
        /// Same layout as the gold tiles: three per row, 565 apart horizontally and 465 down per
        /// row.
        /// </summary>
        public void SetNextPos(Transform elemenTransform)
        {
            elemenTransform.localPosition = new Vector3(FIRST_POS_X + STEP_POS_X * silverElementX, 
                                                        FIRST_POS_Y + STEP_POS_Y * silverElementY);
            ++silverElementX;
            if (silverElementX == 3)
            {
                silverElementX = 0;
                ++silverElementY;
            }
        }

        bool isInit = false;
        public void Init()
        {
            // Runs once. Later changes to the product list do not rebuild the tiles.
            if (isInit) return;
            isInit = true;

            var products = Profile.Inst.value.SilverProducts.Products;

            // The array is only sized here when the serialized one is empty. A serialized array
            // must hold at least one slot per product.
            if (elements.Length == 0)
            {
                elements = new UIShop_SilverElement[products.Count()];
            }

            // The template is enabled while cloning so the copies start active, then disabled
            // again so the template itself stays hidden.
            GoldElevemntPrefab.SetActiveSafe( true );

            int s = 0;

            // Resetting the cursor here puts the first tile in the top-left cell.
            ResetPos();
            
            foreach(var product in products)
            {
				GameObject obj = NGUITools.AddChild(GoldParent, GoldElevemntPrefab);
				var element = obj.GetComponent<UIShop_SilverElement>();
				elements[s] = element;

                SetNextPos(element.transform);

                // Icons are matched by product order, so ShopIcon needs at least as many sprites
                // as there are products.
                element.Init( product, ShopIcon[s] );
                element.Label = UIShop_SilverElement.ActionLabel.None;

                s++;
            }

            GoldElevemntPrefab.SetActiveSafe(false);
			// The indicator shows only while the product list is empty.
			loadingIndicator.SetActiveSafe(Profile.Inst.value.SilverProducts.Products.Count() == 0);
            
        }
    }
}
