using System.Collections.Generic;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Items;
using GameCore.Data;
using ProfileModel = GameCore.Data.ProfileModel;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI.CharacterSelection;
using GameCore.UI.Common;
using I2.Loc;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Shop
{
	/// <summary>
	/// Workshop popup for one item. Init runs in Start, not Awake, because the item only arrives
	/// through DTO once the popup manager has set it.
	/// </summary>
	public class UIWorkShop_ItemInfo : MonoBehaviour, IUIRootNode, IPopupDialogInfo
	{
		public enum Dir
		{
			NextItem,
			PreviousItem
		}

		[Header("Кнопки", order = 1)]
		[SerializeField]
		private UIButton btnClouse;

		[SerializeField]
		private UIButton btnLeftItem;

		[SerializeField]
		private UIButton btnRightItem;

		[Header("Текстовые поля", order = 1)]
		[SerializeField]
		private UILabel header;

		[SerializeField]
		private UILabel description;

		[SerializeField]
		private UILabel timeToReload;

		[SerializeField]
		private UILabel timeToCreate;

		[SerializeField]
		private UILabel weight;

		[SerializeField]
		private UILabel level;

		[SerializeField]
		private UILabel upgradeState;

		[Header("Иконка", order = 1)]
		[SerializeField]
		private UI2DSprite icon;

		[Header("Улучшения")]
		[SerializeField]
		private UIButton btnUpgrade;

		[Header("Закрыто от скила")]
		[SerializeField]
		private GameObject lockSkill;

		[SerializeField]
		private GalvaroSimpleButton lockButton;

		[Header("Улучшается")]
		[SerializeField]
		private UIButton btnLockUpgrade;

		[SerializeField]
		private UIButton btnTimer;

		[Header("Закрыто")]
		[SerializeField]
		private UIButton btnLock;

		[Header("Открыть за золото")]
		[SerializeField]
		private UIButton btnUnlockForGold;

		[Header("")]
		[SerializeField]
		private UILabel skillDescription;

		[SerializeField]
		private UI2DSprite iconSprite;

		[SerializeField]
		private GameObject maniacBg;

		[SerializeField]
		private GameObject survivorBg;

		[SerializeField]
		private UISkillsConfig UISkillsConfig;

		public List<int> listId;

		private int currentIndex;

		private ItemState itemState;

		private CharacterSkillData _skillData;

		private ItemData _item;

		private bool _isManiac;

		private bool itemInfoInitialized;

		private ConnectionCollector _connectionsItem = new ConnectionCollector();

		public IPopupDialog PopupDialog { private get; set; }

		public object DTO { private get; set; }

		public void Awake()
		{
			IUpgrade upgrade = Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.WorkshopUpgradeGroup);
			bool isItemLevelUpgrade = upgrade.Type.value == 3;
			UIUniversalButton labels = btnTimer.GetComponent<UIUniversalButton>();
			if (isItemLevelUpgrade)
			{
				// The countdown label is bound only if the group's upgrade type is 3 when Awake
				// runs. A later change of type does not bind it.
				upgrade.TimeLeft.Bind(delegate(int seconds)
				{
					labels.SetContent(StringTools.SecondsToCooldownLocalize(seconds));
				}).AddTo(_connectionsItem);
			}
			EventDelegate.Add(btnTimer.onClick, delegate
			{
				AudioManager.Play("menu_click");
				PopupManager.Instance.InitializeDialog<UISpeedItemUp>(PopupType.Unique, PriorityOfPopupDialog.Normal);
				// Hides rather than destroys the popup, so OnEnable refreshes the state when it is
				// shown again.
				base.gameObject.SetActiveFast(active: false);
			});
			EventDelegate.Add(btnLockUpgrade.onClick, delegate
			{
				if (itemState == ItemState.Lock)
				{
					AudioManager.Play("menu_blocked");
				}
				else
				{
					AudioManager.Play((itemState != ItemState.MaxUpgrade) ? "menu_click" : "menu_blocked");
				}
			});
			EventDelegate.Add(lockButton.onClick, delegate
			{
				// Character ids up to 100 open the survivor screen, and higher ids open the maniac
				// screen.
				UICharacterSelection.instance.InitScreen((_skillData.charId <= 100) ? Role.Survivor : Role.Maniac);
				UICharacterSelection.instance.SelectCharacter(_skillData.charId);
				UICharacterSelection.instance.GetComponent<UICharacterSelection_CategorySwitcher>().SwitchStateToParametrs();
				// _skillData is set only by SetState when skills are missing, and holds the first
				// missing skill.
				GameObject.FindGameObjectWithTag("CharacterSkills").GetComponent<UICharacterSelection_Skills>().PopupUpdate(_skillData);
			});
			EventDelegate.Add(btnLock.onClick, delegate
			{
				int profileLevel = Profile.Inst.value.Level.value;
				int itemLevel = Profile.Inst.value.GetItemLevelCell(_item.id).value;
				// True when the item's stored level plus one has no ItemUpgradeLevels entry. The
				// skill tooltip is then skipped and only the blocked sound plays.
				bool nextLevelMissing = !Config.Inst.ItemUpgradeLevels.ContainsKey(itemLevel + 1);
				if (_item.unlockLevel > profileLevel)
				{
					string lockLevelText = UII2Localize.Inst.GetLocalization("Workshop_ItemInfo_LockItemsLevel");
					lockLevelText = string.Format(lockLevelText, _item.unlockLevel);
					TooltipManager.instance.SetSpeachText(btnLock.gameObject, lockLevelText, 0f, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 25f + Vector3.left * 50f);
				}
				else if (!nextLevelMissing)
				{
					string lockSkillText = UII2Localize.Inst.GetLocalization("Workshop_ItemInfo_LockItemsSkill");
					TooltipManager.instance.SetSpeachText(btnLock.gameObject, lockSkillText, 0f, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 25f + Vector3.left * 50f);
				}
				AudioManager.Play("menu_blocked");
			});
			bool canUnlockForGold = Profile.Inst.value.CanUnlockForGold.value;
			// _item is assigned only in Init, which normally runs later in Start. The State setter
			// then settles this button's visibility.
			btnUnlockForGold.gameObject.SetActiveSafe(canUnlockForGold && _item != null && Profile.Inst.value.GetItemLevelCell(_item.id).value == 0 && _item.ready);
			if (canUnlockForGold)
			{
				// The handler is attached only if gold unlocking was allowed when Awake ran.
				EventDelegate.Add(btnUnlockForGold.onClick, delegate
				{
					PurchaseController.Inst.PurchaseForGold(Config.Inst.GetCommonProp(CommonProp.ItemForSilver), delegate
					{
						AudioManager.Play("menu_click");
						RestClient.Inst.CallUnlockItem(_item.id);
					});
				});
			}
			EventDelegate.Add(btnUpgrade.onClick, delegate
			{
				AudioManager.Play("menu_click");
				// Data holds the id of the item being upgraded in this group. A value of 0 means
				// no item upgrade is running, so a new one can be bought.
				if (upgrade.Data.value == 0)
				{
					int level = CurrentLevel(_item);
					ItemLevelUpgrade l = Config.Inst.ItemUpgradeLevels[level];
					PurchaseController.Inst.PurchaseUpgrade(l, delegate
					{
						UpgradesController.Inst.StartUpgrade(UpgradeType.ItemLevelUpgradeType, _item.id);
						PopupDialog.Destroy();
					});
				}
				else
				{
					int itemLevel = Profile.Inst.value.GetItemLevelCell(_item.id).value;
					ItemLevelUpgrade l = Config.Inst.ItemUpgradeLevels[itemLevel];
					// upgradeTime is multiplied by 60 for the queued upgrade. For example, 5
					// becomes 300.
					PopupManager.Instance.InitializeDialog<UIOtherProgressResearch>(PopupType.Unique, PriorityOfPopupDialog.Normal, null, new OtherProgressResearchDTO
					{
						NextUpgrade = ProfileModel.Upgrade.Create(UpgradeType.ItemLevelUpgradeType, _item.id, l.upgradeTime * 60, l.Silver),
						UpgradeGroup = UpgradeGroup.WorkshopUpgradeGroup
					});
				}
			});
			EventDelegate.Add(btnLeftItem.onClick, delegate
			{
				GetNextItem(Dir.PreviousItem);
				AudioManager.Play("menu_click");
			});
			EventDelegate.Add(btnRightItem.onClick, delegate
			{
				GetNextItem(Dir.NextItem);
				AudioManager.Play("menu_click");
			});
		}

		private void Start()
		{
			Init(((WorkShopItemInfoDTO)DTO).ItemData);
			itemInfoInitialized = true;
		}

		private void OnEnable()
		{
			// OnEnable fires before Start on the first activation, so the refresh waits until Init
			// has set _item.
			if (itemInfoInitialized)
			{
				SetState(_item);
			}
		}

		private void Init(ItemData data)
		{
			_item = data;
			_isManiac = UIWorkShop.instance.currentRole == Role.Maniac;
			listId = GetItemListId();
			header.text = UII2Localize.Inst.GetLocalization(data.title);
			icon.sprite2D = ResourceCollection.MainResourcesCollection.GetItem_Icon(data);
			string unlockForGoldText = UII2Localize.Inst.GetLocalization("Workshop_ItemInfo_UnlockForGold");
			unlockForGoldText = string.Format(unlockForGoldText, data.unlockLevel);
			string contentText = $"{Config.Inst.GetCommonProp(CommonProp.ItemForSilver)}";
			UIUniversalButton unlockForGoldContent = btnUnlockForGold.GetComponent<UIUniversalButton>();
			unlockForGoldContent.SetContent(unlockForGoldText, contentText);
			// Gives -1 if the id is not in the list. The next step then wraps to index 0.
			currentIndex = listId.FindIndex((int id) => id == data.id);
			SetState(_item);
		}

		private ItemState State
		{
			set
			{
				itemState = value;
				btnUpgrade.gameObject.SetActiveSafe(itemState == ItemState.Unlock);
				upgradeState.gameObject.SetActiveSafe(itemState == ItemState.Unlock || itemState == ItemState.Upgrade);
				// Must be set before btnLock, which reads this button's isActiveAndEnabled.
				btnUnlockForGold.gameObject.SetActiveSafe(itemState == ItemState.Lock && Profile.Inst.value.CanUnlockForGold.value && Profile.Inst.value.GetItemLevelCell(_item.id).value == 0 && _item.ready);
				btnLock.gameObject.SetActiveSafe((itemState == ItemState.Lock && !btnUnlockForGold.isActiveAndEnabled) || itemState == ItemState.MaxUpgrade);
				btnTimer.gameObject.SetActiveSafe(itemState == ItemState.Upgrade);
				btnLockUpgrade.gameObject.SetActiveSafe(itemState == ItemState.Upgrade);
			}
		}

		private void SetState(ItemData data)
		{
			int currentLevel = CurrentLevel(data);
			bool isMaxLevel = !Config.Inst.ItemUpgradeLevels.ContainsKey(NextLevel(data));
			RequirementsForLevelItem itemLevelCurrentRequirments = Profile.Inst.value.GetItemLevelCurrentRequirments(data.id, NextLevel(data));
			UIUniversalButton lockContent = btnLock.GetComponent<UIUniversalButton>();
			description.text = TooltipManager.instance.GetItemDescription(data);
			string reloadPostfix = UII2Localize.Inst.GetLocalization("WorkShop_popup_TimeReload_postfix");
			timeToReload.text = $"{_item.levels[currentLevel].cooldown}{reloadPostfix}";
			string creationTimeText = StringTools.ValueToMinLocalize(data.creationTime);
			timeToCreate.text = creationTimeText;
			string weightPostfix = UII2Localize.Inst.GetLocalization("Workshop_weight_postfix");
			weight.text = $"{data.weight}{weightPostfix}";
			string levelFormat = UII2Localize.Inst.GetLocalization("UIBlockResearch_upgradeLevel");
			level.text = string.Format(levelFormat, currentLevel);
			if (!itemLevelCurrentRequirments.NeedProfileLvl && !itemLevelCurrentRequirments.NeedSomeSkills)
			{
				string upgradeText = string.Empty;
				if (!isMaxLevel)
				{
					IUpgrade upgrade = Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.WorkshopUpgradeGroup);
					// Shows the in-progress controls only when the running upgrade belongs to this
					// item.
					State = ((upgrade.Data.value != _item.id) ? ItemState.Unlock : ItemState.Upgrade);
					int silver = Config.Inst.ItemUpgradeLevels[currentLevel].Silver;
					string termTranslation = LocalizationManager.GetTermTranslation("Workshop_popup_UpgradeFor");
					UIUniversalButton upgradeContent = btnUpgrade.GetComponent<UIUniversalButton>();
					upgradeContent.SetContent(termTranslation, $"{silver}");
					// Gains are next level minus current level, so data.levels must hold entry
					// currentLevel + 1.
					float durationGain = data.levels[currentLevel + 1].duration - data.levels[currentLevel].duration;
					AddParams(durationGain, ref upgradeText, "Item_UpgradeText_TimeAction");
					// Subtracted the other way so a shorter reload reads as a gain. For example,
					// cooldown 30 to 25 gives 5.
					float cooldownGain = data.levels[currentLevel].cooldown - data.levels[currentLevel + 1].cooldown;
					AddParams(cooldownGain, ref upgradeText, "Item_UpgradeText_TimeToReload");
					float param1Gain = data.levels[currentLevel + 1].param1 - data.levels[currentLevel].param1;
					// Each item has its own key. For example, id 7 gives
					// "Item_upgradeText_7_Param1".
					AddParams(param1Gain, ref upgradeText, "Item_upgradeText_" + data.id + "_Param1");
					float param2Gain = data.levels[currentLevel + 1].param2 - data.levels[currentLevel].param2;
					AddParams(param2Gain, ref upgradeText, "Item_upgradeText_" + data.id + "_Param2");
				}
				else
				{
					State = ItemState.MaxUpgrade;
					lockContent.SetContent("workshop_ItemInfo_btnLock_maxLevel");
				}
				upgradeState.text = upgradeText;
			}
			else
			{
				State = ItemState.Lock;
				if (itemLevelCurrentRequirments.NeedProfileLvl)
				{
					string levelRequiredFormat = UII2Localize.Inst.GetLocalization("CharactreSelection_Parametrs_LevelRequired");
					lockContent.SetContent(string.Format(levelRequiredFormat, data.unlockLevel));
				}
				else
				{
					lockContent.SetContent("Workshop_popup_UpgradeNeedSkill");
				}
				if (itemLevelCurrentRequirments.NeedSomeSkills)
				{
					string needSkillFormat = UII2Localize.Inst.GetLocalization("Workshop_popup_UpgradeNeedSkillCharacter");
					// Only the first missing skill is shown, and the loop stops after it.
					foreach (int current in itemLevelCurrentRequirments.MissingSkills)
					{
						CharacterSkillData characterSkillData = Config.Inst.GetSkillById(current);
						_skillData = characterSkillData;
						string skillTitle = UII2Localize.Inst.GetLocalization(characterSkillData.title);
						string charShortName = ResourceCollection.CharacterDescription.GetCharShortNameToId(characterSkillData.charId);
						skillDescription.text = string.Format(needSkillFormat, charShortName, skillTitle);
						iconSprite.sprite2D = ResourceCollection.MainResourcesCollection.GetCharacterSkillIcon(characterSkillData);
						break;
					}
					maniacBg.SetActiveSafe(_isManiac);
					survivorBg.SetActiveSafe(!_isManiac);
				}
			}
			// Follows NeedSomeSkills alone, whichever branch ran above.
			lockSkill.SetActiveSafe(itemLevelCurrentRequirments.NeedSomeSkills);
		}

		private void AddParams(float param, ref string text, string newTag)
		{
			// Zero deltas add nothing, so unchanged stats are left out of the text.
			if (param != 0f)
			{
				bool isEmpty = text == string.Empty;
				string format = UII2Localize.Inst.GetLocalization(newTag);
				param = StringTools.Round(param, 1);
				if (!isEmpty)
				{
					// Parts are joined with a bare comma. For example, "A" then "B" gives "A,B".
					text += ",";
				}
				text += string.Format(format, param);
			}
		}

		public void GetNextItem(Dir dir)
		{
			int nextIndex;
			switch (dir)
			{
			case Dir.NextItem:
				// Wraps from the last item to the first.
				nextIndex = ((listId.Count - 1 <= currentIndex) ? 0 : (currentIndex + 1));
				break;
			case Dir.PreviousItem:
				// Wraps from the first item, or from index -1, to the last.
				nextIndex = ((currentIndex <= 0) ? (listId.Count - 1) : (currentIndex - 1));
				break;
			default:
				nextIndex = currentIndex;
				break;
			}
			// nextIndex indexes the role's item list directly. This relies on listId having been
			// built from the same list in the same order.
			ItemData data = (!_isManiac) ? UIWorkShop.instance.survivorItems[nextIndex] : UIWorkShop.instance.maniacItems[nextIndex];
			Init(data);
		}

		public List<int> GetItemListId()
		{
			List<int> ids = new List<int>();
			// Depends on _isManiac, which Init sets before calling this.
			List<ItemData> items = (!_isManiac) ? UIWorkShop.instance.survivorItems : UIWorkShop.instance.maniacItems;
			using (List<ItemData>.Enumerator enumerator = items.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ItemData current = enumerator.Current;
					ids.Add(current.id);
				}
				return ids;
			}
		}

		private int CurrentLevel(ItemData data)
		{
			int itemLevel = Profile.Inst.value.GetItemLevelCell(data.id).value;
			// A stored level of 0 is shown with level 1 stats. For example, 0 gives 1 and 3 gives
			// 3.
			return (itemLevel != 0) ? itemLevel : 1;
		}

		private int NextLevel(ItemData data)
		{
			int itemLevel = Profile.Inst.value.GetItemLevelCell(data.id).value;
			// Stored level 0 gives 1. Otherwise it is the next level if ItemUpgradeLevels has it,
			// else the stored level unchanged.
			if (itemLevel == 0)
			{
				itemLevel = 1;
			}
			else if (Config.Inst.ItemUpgradeLevels.ContainsKey(itemLevel + 1))
			{
				itemLevel++;
			}
			return itemLevel;
		}

		private void OnDestroy()
		{
			// Releases the TimeLeft binding so it stops updating the label after this popup is
			// gone.
			_connectionsItem.Dispose();
		}
	}
}
