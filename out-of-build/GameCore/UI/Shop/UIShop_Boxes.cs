/*
 * Drives two free shop boxes, one giving a random inventory item and one giving a heart, each
 * unlockable once per hour after watching an ad. Clicking an available box opens the dialog in its
 * closed state. The ads button calls AdsController, and on success a reward is prepared and the
 * dialog switches to its opened state. Only the get-reward button grants the reward, stamps the
 * box's timer with the current time and saves, after which UpdateTimers locks the box again.
 * Availability is recomputed from the stored timestamps every 3 s and whenever a label timer
 * finishes.
 */
using System;
using UnityEngine;
using GameCore.Common;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.UI.Common;
using GameCore.Common.AudioSystem;

namespace GameCore.UI.Shop
{
	public class UIShop_Boxes : MonoBehaviour
	{
		private const string strTitleItem = "Загадочный ящик";
		private const string strTitleHeart = "Ящик здоровья";
		private const string strTextItemClosed = "[6F6F6F]Вы получите один случайный предмет после просмотра рекламного ролика";
		private const string strTextItemOpened = "[6F6F6F]Вы получили предмет:[959595] {0}";
		private const string strTextHeartClosed = "[6F6F6F]Вы получите ещё одну жизнь после просмотра рекламного ролика";
		private const string strTextHeartOpened = "[6F6F6F]Заберите свою жизнь";

		private static UIShop_Boxes instValue;
		/// <summary>
		/// Looked up lazily from the component on UIShop.instance and cached after the first
		/// non-null result.
		/// </summary>
		public static UIShop_Boxes inst
		{
			get
			{
				if (instValue == null)
				{
					instValue = UIShop.instance.GetComponent<UIShop_Boxes>();
				}
				return instValue;
			}
		}

		public Galvaro.Tools.GalvaroSimpleButton btnItemBox;
		public Galvaro.Tools.GalvaroSimpleButton btnHeartBox;

		public GameObject panelDialog;
		public Galvaro.Tools.GalvaroPopupAnimator popup;
		public Galvaro.Tools.GalvaroSimpleButton btnDialogShowAds;
		public Galvaro.Tools.GalvaroSimpleButton btnDialogClose;
		public Galvaro.Tools.GalvaroSimpleButton btnDialogGetReward;
		public UILabel labelDialogTitle;
		public UILabel labelDialogText;

		public GameObject dialogImageItemBoxClosed;
		public GameObject dialogImageItemBoxOpened;
		public GameObject dialogImageHeartBoxClosed;
		public GameObject dialogImageHeartBoxOpened;

		public UI2DSprite sprItem;
		public UI2DSprite sprItemFrame;
		public UI2DSprite sprItemBG;

		public Color colorBlueBtnText;
		public Color colorGrayBtnText;

		/// <summary>
		/// Both start true and are overwritten by the first UpdateTimers call.
		/// </summary>
		private bool canLootItem = true;
		private bool canLootHeart = true;
		private float timerUpdateTime = 3f;

		private bool isItemReward = false;
		private bool isRewardReady = false;
		private ItemData itemData;

		private void Awake()
		{
			EventDelegate.Add(btnItemBox.onClick, delegate
			{
				AudioManager.Play("menu_click");

				if (canLootItem)
				{
					// The item box is refused while the inventory is full, so the granted item has
					// space; the heart box has no such check.
					if (StoragePlayerDataOperations.IsInventoryFull())
					{
						TooltipManager.instance.SetSpeachText(btnItemBox.gameObject, "ИНВЕНТАРЬ ЗАПОЛНЕН", 3f, TooltipManager.BubbleDir.Up_HorizontalAuto);
						AudioManager.Play("login_error");
					}
					else
					{
						ShowBoxDialog(strTitleItem, strTextItemClosed, true, false);
					}
				}
			});
			EventDelegate.Add(btnHeartBox.onClick, delegate
			{
				AudioManager.Play("menu_click");

				if (canLootHeart)
				{
					ShowBoxDialog(strTitleHeart, strTextHeartClosed, false, false);
				}
			});

			EventDelegate.Add(btnDialogShowAds.onClick, delegate
			{
				AudioManager.Play("menu_click");

				AdsController.Show(AdsSuccess, AdsSkiped, AdsFailed);
			});
			EventDelegate.Add(btnDialogClose.onClick, delegate
			{
				AudioManager.Play("menu_click");

				popup.Hide();
			});
			EventDelegate.Add(btnDialogGetReward.onClick, delegate
			{
				AudioManager.Play("menu_click");

				// isRewardReady is cleared before granting, so a second press cannot grant twice.
				// Without a successful ad it stays false, and the button only hides the popup.
				if (isRewardReady)
				{
					isRewardReady = false;
					if (isItemReward)
					{
						if (itemData != null)
						{
							StoragePlayerDataOperations.AddInventoryItem(itemData.name);
						}
						// Stamping the current time starts the one-hour cooldown that UpdateTimer
						// measures against.
						StoragePlayerData.inst.timerBoxItem = HeartEnergyRegeneration.GetLastTimeStampReal();
					}
					else
					{
						StoragePlayerData.inst.heartEnergy++;
						StoragePlayerData.inst.timerBoxHeart = HeartEnergyRegeneration.GetLastTimeStampReal();
					}
					CharactersStorage.Save();
					UpdateTimers();
				}

				popup.Hide();
			});
		}

		public void Init()
		{
			UpdateTimers();
		}

		public void Reset()
		{
			ReactiveUI.SetActiveSafe(panelDialog, false);
			UpdateTimers();
		}

		/// <summary>
		/// Polls every 3 s, so a box that unlocks shows as free within about 3 s even without a
		/// timer callback.
		/// </summary>
		private void Update()
		{
			timerUpdateTime -= Time.deltaTime;
			if (timerUpdateTime <= 0f)
			{
				timerUpdateTime = 3f;
				UpdateTimers();
			}
		}

		private void UpdateTimers()
		{
			canLootItem = UpdateTimer(btnItemBox.transform.GetComponentInChildren<UILabel>(), StoragePlayerData.inst.timerBoxItem);
			canLootHeart = UpdateTimer(btnHeartBox.transform.GetComponentInChildren<UILabel>(), StoragePlayerData.inst.timerBoxHeart);
		}

		/// <summary>
		/// Returns whether the box is available and styles its button to match. Example: last claim
		/// at 1000 and now 2800 gives sec 1800, so the box stays locked with a grey label and a
		/// forward timer limited to 3600. At 4600, sec reaches 3600 and the button shows as free.
		/// </summary>
		private bool UpdateTimer(UILabel l, int lastTimerValue)
		{
			int sec = HeartEnergyRegeneration.GetLastTimeStampReal() - lastTimerValue;
			if (sec < 3600)
			{
				// A label is registered with HeartEnergyRegeneration only once; later calls just
				// update its start value, so the 3 s polling does not stack timers.
				if (!HeartEnergyRegeneration.CheckLabelInTimerList(l))
				{
					new HeartEnergyRegeneration.LabelTimer(l, string.Empty, string.Empty, 3600, lastTimerValue, delegate
					{
						UpdateTimers();
					}).type = HeartEnergyRegeneration.LabelTimerType.ForwardWithLimit;
				}
				else
				{
					HeartEnergyRegeneration.UpdateLabelInTimerList(l, lastTimerValue);
				}

				l.color = colorGrayBtnText;
				l.transform.parent.GetComponent<UI2DSprite>().shader = ResourceCollection.ShadersCollection.inst.shaderGray;
				return false;
			}
			HeartEnergyRegeneration.RemoveLabelInTimerList(l);
			l.text = "Бесплатно";
			l.color = colorBlueBtnText;
			l.transform.parent.GetComponent<UI2DSprite>().shader = ResourceCollection.ShadersCollection.inst.shaderColored;
			return true;
		}

		private void ShowBoxDialog(string title, string text, bool isItem, bool isOpened)
		{
			isItemReward = isItem;

			labelDialogTitle.text = title;
			labelDialogText.text = text;

			// Exactly one of the four box images is shown, chosen by item or heart and by closed
			// or opened.
			ReactiveUI.SetActiveSafe(dialogImageItemBoxClosed, (isItem) && (!isOpened));
			ReactiveUI.SetActiveSafe(dialogImageItemBoxOpened, (isItem) && (isOpened));
			ReactiveUI.SetActiveSafe(dialogImageHeartBoxClosed, (!isItem) && (!isOpened));
			ReactiveUI.SetActiveSafe(dialogImageHeartBoxOpened, (!isItem) && (isOpened));

			// The closed state offers watching an ad or closing; the opened state offers only
			// collecting the reward.
			ReactiveUI.SetActiveSafe(btnDialogShowAds.gameObject, !isOpened);
			ReactiveUI.SetActiveSafe(btnDialogClose.gameObject, !isOpened);
			ReactiveUI.SetActiveSafe(btnDialogGetReward.gameObject, isOpened);

			if (isItem)
			{
				if ((isOpened) && (itemData != null))
				{
					sprItem.sprite2D = ResourceCollection.MainResourcesCollection.GetItem_Icon(itemData.id);
					sprItemFrame.color = ResourceCollection.MainResourcesCollection.GetItem_Color(itemData.level);
					sprItemBG.color = ResourceCollection.MainResourcesCollection.GetItem_Color(itemData.level);
				}
			}

			ReactiveUI.SetActiveSafe(panelDialog, true);
		}

		private void AdsSuccess()
		{
			isRewardReady = true;
			if (isItemReward)
			{
				// The item is picked when the ad succeeds and is kept in itemData until it is
				// collected.
				itemData = CharactersStorage.GetRandomItem();
				ShowBoxDialog(strTitleItem, String.Format(strTextItemOpened, itemData.title), isItemReward, true);
			}
			else
			{
				ShowBoxDialog(strTitleHeart, strTextHeartOpened, isItemReward, true);
			}
		}

		/// <summary>
		/// The static handlers for ad outcomes just show an error dialog; no reward state is
		/// changed.
		/// </summary>
		public static void AdsFailed()
		{
			UIDialogs_Standart.inst.InitDialog("ОШИБКА ВОСПРОИЗВЕДЕНИЯ", "Попробуйте позже");
		}

		public static void AdsSkiped()
		{
			UIDialogs_Standart.inst.InitDialog("РЕКЛАМА БЫЛА ПРОПУЩЕНА", "Попробуйте позже");
		}
	}
}
