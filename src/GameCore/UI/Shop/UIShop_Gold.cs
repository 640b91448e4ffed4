/*
 * Fills the gold tab of the shop and reacts to completed gold purchases. Init creates or reuses
 * one element per entry in PurchaseDataCollector.GoldShop, sets its icon and corner label, and
 * lays the elements out in order. PurchaseSuccess finds the product by id and plays a sound. It
 * then shows a tooltip over that product's buy button if the button is visible, or a simple
 * success dialog otherwise. ExecuteOnInit lets other code queue one action for the next time this
 * component wakes.
 */
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore.Common;
using static GameCore.Common.StateMachine;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.UI;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.UI.Shop
{
	public class UIShop_Gold : MonoBehaviour
	{
        /// <summary>
        /// Invoked once in Awake and then cleared, so each queued action runs a single time.
        /// </summary>
        public static Action ExecuteOnInit;

        #region var

        public GameObject GoldParent;
		public GameObject GoldElevemntPrefab;

		public  UIShop_GoldElement[] elements; 
        public Sprite[] ShopIcon;

		static UIShop_Gold instValue;
        #endregion

        [SerializeField]
        private GameObject loadingIndicator;

        #region Property

        public static UIShop_Gold inst
		{
			get
			{
				// Cached after the first successful FindObjectOfType. A destroyed instance
				// compares equal to null in Unity, so the lookup runs again.
				if(instValue == null) instValue = FindObjectOfType<UIShop_Gold>();
				return instValue;
			}
		}

        #endregion

        #region Method
        /// <summary>
        /// Only the first GoldShop entry with a matching id is handled, because of the break at the
        /// end. goldCount is text: "500" gives val 500 in the message, and unparsable text leaves
        /// val at 0.
        /// </summary>
        public static void PurchaseSuccess(string product_id)
        {
			UILogList.Log($"Покупка соврешена = {product_id}", UILogList.Tag.Purchase);
			foreach (PurchaseDataCollector.ProductDataShop purchaseData in PurchaseDataCollector.GoldShop)
			{
				if (string.Compare(purchaseData.id, product_id) == 0)
				{
					var val = 0;
					int.TryParse(purchaseData.goldCount, out val);

					UILogList.Log($"### ADD GOLD = {purchaseData.goldCount} = {val}", UILogList.Tag.Purchase);
					AudioManager.Play("menu_buy_item");
                    bool isFind = false;
                    if (inst.elements != null)
                    {
						for (int i = 0; i < inst.elements.Length; i++)
						{
							// The loop stops at the first element with this product id even if its
							// button is hidden; in that case isFind stays false and the dialog is
							// shown instead.
							if (inst.elements[i] != null && inst.elements[i].currentData != null && inst.elements[i].currentData.id == product_id)
							{
								if (inst.elements[i].btnBuy != null && inst.elements[i].btnBuy.gameObject.activeInHierarchy)
								{
									UILogList.Log($"### ADD GOLD SHOW TOOLTIP ###", UILogList.Tag.Purchase);
									isFind = true;
									string message = UII2Localize.Inst.GetLocalization("Tooltip_GoldShop_OfferStart");
									message = string.Format(message, val);

									// The tooltip is anchored to the buy button, raised 20 units
									// above it.
									TooltipManager.instance.SetSpeachText(inst.elements[i].btnBuy.gameObject, message, 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 20f);
								}
								break;
							}
						}
					}
					if (isFind == false)
					{
						UILogList.Log($"### ADD GOLD SHOW STANDART DIALOG ###", UILogList.Tag.Purchase);
						var titleText = UII2Localize.Inst.GetLocalization("Shop_GoldWindow_Header_PurchaseCompletedSuccessfully");
						var messageText = string.Format(UII2Localize.Inst.GetLocalization("Shop_GoldWindow_Text_PurchaseCompletedSuccessfully"), val);

						var textOnButtonOK = I2.Loc.LocalizationManager.GetTranslation("MainMenu_DialogWindow_ButtonYes_Exit");
						var distributionLabelsForButtons = new Dictionary<ButtonType, string> { { ButtonType.ButtonPositive, textOnButtonOK } };

						PopupManager.Instance.InitializeSimpleDialog(PopupType.SimpleDialog, titleText, messageText, distributionLabelsForButtons, PriorityOfPopupDialog.High);
					}
					UILogList.Log($"### ADD GOLD = SAVED", UILogList.Tag.Purchase);
					break;
				}
			}
		}

		void Awake()
        {
            if(ExecuteOnInit != null)
                ExecuteOnInit();
            ExecuteOnInit = null;
        }

		/// <summary>
		/// Refreshes the list only while the gold tab is visible in the hierarchy.
		/// </summary>
		public static void ReInit()
		{
			if (UIShop_Gold.inst.gameObject.activeInHierarchy)
			{
				UIShop_Gold.inst.Init();
			}
		}

		public void Init()
		{
			// The array is sized from GoldShop only when it is empty. An array that already has
			// entries keeps its length and is indexed by product position below, as is ShopIcon.
			if (elements.Length == 0)
			{
				elements = new UIShop_GoldElement[PurchaseDataCollector.GoldShop.Count];
			}
			
			// ResetPos followed by one SetNextPos per element lays the elements out in list order
			// from the starting position.
			UIShop_GoldElement.ResetPos();

			List<PurchaseDataCollector.ProductDataShop> dataList = PurchaseDataCollector.GoldShop;
            for (int i = 0; i < dataList.Count; i++)
            {
				if (i < dataList.Count)
				{
					UIShop_GoldElement element;
					if (elements[i] == null)
					{
						GameObject goldElementObj = NGUITools.AddChild(GoldParent, GoldElevemntPrefab);
						element = goldElementObj.GetComponent<UIShop_GoldElement>();
						elements[i] = element;
					}
					else
					{
						element = elements[i];
					}
  					
                    element.goldIcon.sprite2D = ShopIcon[i];
  
					// Labels depend on list position: the second product gets the red label and
					// the sixth the blue one, so reordering GoldShop moves them.
					if (i == 1)
						element.Init(dataList[i], UIShop_GoldElement.ActionLabel.RedLabel);
					else if (i == 5)
						element.Init(dataList[i], UIShop_GoldElement.ActionLabel.BlueLabel);
					else
						element.Init(dataList[i], UIShop_GoldElement.ActionLabel.None);

					// Reactivates reused elements as well as new ones.
					element.gameObject.SetActive(true);
					
					element.SetNextPos();
                }
			  	
            }
		}
		#endregion
	}
}
