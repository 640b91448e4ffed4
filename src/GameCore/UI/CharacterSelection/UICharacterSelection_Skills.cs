/*
 * Runs the character skill tree panel. When a character frame is selected, it binds to that
 * frame's character and fills ten skill icons from the character's config. It then keeps the
 * icons, the path arrows between them and the detail popup in step with the character's level,
 * skill level and the profile's shared character upgrade slot. Clicking an icon loads its skill
 * into the popup. The buy and timer buttons either buy the next skill level or, when the slot is
 * busy, open a speed-up or progress dialog. Subscriptions sit in four collectors, each cleared at
 * its own scope: panel, frame, character and popup premium binding.
 */
using System.Collections;
using System.Collections.Generic;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using ProfileModel = GameCore.Data.ProfileModel;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI.Common;
using JetBrains.Annotations;
using ResourceCollection;
using Galvaro.Tools;
using UnityEngine;
using PopupManager = Assets.Scripts.GameCore.UI.PopupManager;

namespace GameCore.UI.CharacterSelection
{
	public class UICharacterSelection_Skills : MonoBehaviour, IUIRootNode
	{
		public UICharacterSelection_Popup popup;
		public Transform pathTree;
		public UIButton closePopupBtn;

		[Header("===== Спарайты скилов =====", order = 1)]
		public Sprite disableSprite;

		public Sprite enableSpriteManiac;
		public Sprite enableSpriteSurvaur;
		public Color colorSurvivor;
		public Color colorManiac;

		public UISkillsConfig UISkillsConfig;

		/// <summary>
		/// Cached character level, compared against a skill's charLevel by the buy button;
		/// refreshed by the Level listener.
		/// </summary>
		private int currentLevelChar;
		/// <summary>
		/// Cached skill level, the number of skills already learned; refreshed by the SkillLevel
		/// listener.
		/// </summary>
		private int currentSkillLevelChar;
		private int charId;
		private bool isManiac;
		/// <summary>
		/// Assigned only in OnCharacterChanged and null before the first selection, which is why
		/// ForceUpdateTree checks it.
		/// </summary>
		[NotNull] private ICharacter _character;
		/// <summary>
		/// The single upgrade slot of the character upgrade group; its Type and Data say what is
		/// being upgraded and for whom.
		/// </summary>
		private IUpgrade _upgrade;
		/// <summary>
		/// True only while the slot holds a skill upgrade for the current character; rebuilt on
		/// each character change.
		/// </summary>
		private ICell<bool> _isUpgrading;

		/// <summary>
		/// Panel-lifetime subscription to the frame selection.
		/// </summary>
		[NotNull] private ConnectionCollector _connections = new ConnectionCollector();
		/// <summary>
		/// Binding to the selected frame's character, replaced on each frame change.
		/// </summary>
		[NotNull] private ConnectionCollector _charFrameConnections = new ConnectionCollector();
		/// <summary>
		/// Listeners on the current character and the upgrade slot, replaced on each character
		/// change.
		/// </summary>
		[NotNull] private ConnectionCollector _characterConnections = new ConnectionCollector();
		/// <summary>
		/// Premium binding for the popup's timer label, replaced on each UpdatePopupButton call.
		/// </summary>
		[NotNull] private ConnectionCollector _skillConnections = new ConnectionCollector();

		public List<UICharacterSelection_SkillsIcon> listSkillIcons = new List<UICharacterSelection_SkillsIcon>();

		public static UICharacterSelection_Skills Inst
		{
			get { return global::GameCore.Common.StateMachine.PanelPool.Get<UICharacterSelection_Skills>(); }

		}


		private void Awake()
		{
			// Fetched in Awake so the slot exists before Start wires the buttons and before any
			// character binding reads it.
			_upgrade = Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.CharacterUpgradeGroup);
		}


		private void Start()
		{
			GalvaroSimpleButton button;
			// Each handler captures its own icon, so a click loads that icon's skill into the
			// popup.
			foreach (UICharacterSelection_SkillsIcon icon in listSkillIcons)
			{
				button = icon.transform.GetComponent<GalvaroSimpleButton>();
				EventDelegate.Add(button.onClick, delegate
				{
					popup.skill = icon.skill;
					popup.Init();
					UpdatePopup(icon);
					AudioManager.Play("menu_click");
				});
			}

			EventDelegate.Add(popup.skillUpBtn_buy.onClick, delegate
			{
				// The skill needs a higher character level; the tooltip is formatted with that
				// required level.
				if (popup.skill.charLevel > currentLevelChar)
				{
					AudioManager.Play("menu_error");
					var lockLocalize = UII2Localize.Inst.GetLocalization("CharactreSelection_SkillLock_level");
					TooltipManager.instance.SetSpeachText(popup.skillUpBtn_buy.gameObject,
						string.Format(lockLocalize, popup.skill.charLevel), 2, TooltipManager.BubbleDir.Up_HorizontalAuto,
						Vector3.up*45);
				}
				else if (popup.skill.level - 1 > currentSkillLevelChar)
				{
					// Skills must be learned in order. With current skill level 2, skill level 4
					// gives 4 - 1 = 3 > 2 and is refused, while level 3 gives 2 and passes.
					AudioManager.Play("menu_error");
					string lockLocalize = UII2Localize.Inst.GetLocalization("CharactreSelection_SkillLock_skilllevel");
					TooltipManager.instance.SetSpeachText(popup.skillUpBtn_buy.gameObject, lockLocalize, 2,
						TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up*45);
				}
				else
				{
					// Indexed by the current skill level, so this is the entry for the next level:
					// at skill level 2 it reads index 2, which UpdatePopup uses for skill level 3.
					CharacterSkillLevelUpgrade skillLevelUpgrage = Config.Inst.CharacterSkillLevels[_character.SkillLevel.value];
					if (_upgrade.IsActive.value)
					{
						AudioManager.Play("menu_click");
						// The slot is busy with this character's skill upgrade, so a speed-up
						// dialog opens instead of a purchase.
						if (_upgrade.IsMatching(UpgradeType.CharacterSkillUpgradeType, _character.Id))
						{
							PopupManager.PopupManager.Instance.InitializeDialog<UI.Common.UISpeedSkillUp>
								                    (PopupManager.PopupDialogs.PopupType.Unique, PopupManager.PriorityOfPopupDialog.Low);
						}
						else
						{
							// Another upgrade holds the slot. The dialog shows this one as the
							// next upgrade, with upgradeTime scaled by 60 as in UpdatePopup.
							int time = skillLevelUpgrage.upgradeTime;
							PopupManager.PopupManager.Instance.
								InitializeDialog<UI.Common.UIOtherProgressResearch>
									(PopupManager.PopupDialogs.PopupType.Unique
									, PopupManager.PriorityOfPopupDialog.Normal
									, dto: new PopupManager.PopupDialogs.DTO.OtherProgressResearchDTO
											{
												NextUpgrade = ProfileModel.Upgrade.Create(UpgradeType.CharacterSkillUpgradeType,
													_character.Id, time * 60, skillLevelUpgrage.Silver),
												UpgradeGroup = UpgradeGroup.CharacterUpgradeGroup
											});
						}
					}
					else
					{
						// The slot is idle: buy the level and pass a callback that starts the
						// skill upgrade for this character.
						PurchaseController.Inst.PurchaseUpgrade(
							skillLevelUpgrage, () => { UpgradesController.Inst.StartUpgrade(UpgradeType.CharacterSkillUpgradeType, _character.Id);});
					}
				}
			});

			// Same slot handling as the buy button, but without the level checks.
			EventDelegate.Add(popup.skillUpBtn_timer.onClick, delegate
			{
				CharacterSkillLevelUpgrade skillLevelUpgrage = Config.Inst.CharacterSkillLevels[_character.SkillLevel.value];
				if (_upgrade.IsActive.value)
				{
					AudioManager.Play("menu_click");
					if (_upgrade.IsMatching(UpgradeType.CharacterSkillUpgradeType, _character.Id))
					{
						PopupManager.PopupManager.Instance.InitializeDialog<global::GameCore.UI.Common.UISpeedSkillUp>
							(PopupManager.PopupDialogs.PopupType.Unique, PopupManager.PriorityOfPopupDialog.Low);
					}
					else
					{
						int time = skillLevelUpgrage.upgradeTime;
						PopupManager.PopupManager.Instance.
							InitializeDialog<global::GameCore.UI.Common.UIOtherProgressResearch>
								(PopupManager.PopupDialogs.PopupType.Unique
								, PopupManager.PriorityOfPopupDialog.Normal
								, dto: new PopupManager.PopupDialogs.DTO.OtherProgressResearchDTO
									    {
										    NextUpgrade = ProfileModel.Upgrade.Create(UpgradeType.CharacterSkillUpgradeType,
											    _character.Id, time*60, skillLevelUpgrage.Silver),
										    UpgradeGroup = UpgradeGroup.CharacterUpgradeGroup
									    });
					}
				}
				else
				{
					PurchaseController.Inst.PurchaseUpgrade(
						skillLevelUpgrage, () => { UpgradesController.Inst.StartUpgrade(UpgradeType.CharacterSkillUpgradeType, _character.Id); });
				}
			});

			EventDelegate.Add(closePopupBtn.onClick, delegate
			{
				popup.Disable();
				AudioManager.Play("menu_click");
			});

			// Subscribed last, after every handler is wired, and held for the panel's lifetime.
			UICharacterSelection.characterSelected
			                    .Bind(OnCharacterFrameChanged)
			                    .AddTo(_connections);
		}

		public void PopupUpdate(CharacterSkillData skillData)
		{
			StartCoroutine(IEnumeratorPopupUpdate(skillData));
		}

		IEnumerator IEnumeratorPopupUpdate(CharacterSkillData skillData)
		{
			popup.skill = skillData;
			// Fixed-update waits separate storing the skill, refreshing the matching icon's popup
			// data and forcing the popup to re-init.
			yield return new WaitForFixedUpdate();
			foreach (var icon in listSkillIcons)
			{
				if (icon.skill == skillData)
					UpdatePopup(icon);
			}

			yield return new WaitForFixedUpdate();
			popup.ForceInit();
		}

		private void OnCharacterFrameChanged(UICharacterSelection_CharacterFrame frame)
		{
			// Drops the previous frame's binding so only the latest frame's character drives the
			// panel.
			_charFrameConnections.Dispose();
			frame.Character
			     .Bind(OnCharacterChanged)
			     .AddTo(_charFrameConnections);
		}

		private void OnCharacterChanged(ICharacter character)
		{
			_character = character;

			// Closed because the popup's skill belongs to the previous character.
			popup.ForceDisable();

			isManiac = _character.Role == Role.Maniac;

			_characterConnections.Dispose();
			charId = _character.Id;
			currentLevelChar = _character.Level.value;
			currentSkillLevelChar = _character.SkillLevel.value;

			// Forced, so scale and tint left by earlier effects are reset.
			UpdateTree(_character, true);

			_character
					.Level
					.ListenUpdates(lvl =>
					{
						currentLevelChar = lvl;
						UpdateTree(_character);
					})
				   .AddTo(_characterConnections);

			_character
					.SkillLevel
					.ListenUpdates(skill =>
					{
						// A new skill level N plays the effect on icon N - 1, e.g. level 3 on
						// listSkillIcons[2]; the value must be at least 1.
						listSkillIcons[skill - 1].InitEffect();
					})
				   .AddTo(_characterConnections);

			_character.SkillLevel
					.ListenUpdates(skill =>
					{
						currentSkillLevelChar = skill;
						UpdateTree(_character);

						// Once the popup's skill is learned, both upgrade buttons hide.
						if (skill == popup.skill.level)
						{
							popup.skillUpBtn_buy.SetActiveSafe(false);
							popup.skillUpBtn_timer.SetActiveSafe(false);
						}
					})
				   .AddTo(_characterConnections);

			// Combines slot type and target id into one flag, e.g. a skill upgrade aimed at a
			// different character id gives false.
			_isUpgrading = _upgrade.Type
					.Merge(_upgrade.Data, (type,data) =>
					{
						return type == (int)UpgradeType.CharacterSkillUpgradeType && data == _character.Id;
					});
			
			_isUpgrading.Bind(UpdatePopupButton).AddTo(_characterConnections);

			_upgrade.TimeLeft
					.Bind(val => popup.UpdateTimer(val))
					.AddTo(_characterConnections);
		}

		public void ForceUpdateTree()
		{
			if ( _character != null )
			{
				UpdateTree(_character, true);
			}
		}

		/// <summary>
		/// Sets icon i from skill level i + 1 in three states. It is Active when SkillLevel ≥ i +
		/// 1, and Unlock when Level ≥ (i + 1) * 3. Otherwise it is Lock. At level 7 and skill level
		/// 1: skill 1 Active, skill 2 (needs 6) Unlock with plus, skill 3 (needs 9) Lock. The loop
		/// is fixed at ten and expects at least ten icons.
		/// </summary>
		void UpdateTree(ICharacter character, bool forceUpdate = false)
		{
			// Only the first Unlock icon gets the plus mark and activePlus, marking the next skill
			// to buy.
			bool findFirstLocked = true;
			for (int i = 0; i < 10; i++)
			{
				CharacterSkillData skill = character.Config.GetSkill(i + 1);
				UISkillSetup setup = UISkillsConfig.GetSkillSetup(skill.id);

				// Assigned before UpdateSkillIcon, which reads the icon's skill field.
				listSkillIcons[i].skill = skill;
				
				if ( forceUpdate )
				{
					listSkillIcons[i].transform.localScale = Vector3.one;
					listSkillIcons[i].tc.color = Color.white;
				}

				if ( setup == null )
				{
					listSkillIcons[i].UpdateLabel(skill.type, skill.value);
					listSkillIcons[i].UpdateSkillIcon();
				}
				else
				{
					listSkillIcons[i].ApplySetup(setup, skill.value, skill);
				}
				listSkillIcons[i].skill = skill;
				if ( character.SkillLevel.value >= i + 1 )
				{
					// Arrow i - 1 leads into icon i and lights only once icon i is learned.
					if ( i != 0 )
						UpdatePath(i - 1, true);

					// Survivor backgrounds also shift by (40, 14); maniac ones stay at the origin.
					listSkillIcons[i].ActiveBG(!isManiac ? enableSpriteSurvaur : enableSpriteManiac, !isManiac ? new Vector2(40, 14): new Vector2(0, 0));
					listSkillIcons[i].SetState = UICharacterSelection_SkillsIcon.IconState.Active;
					listSkillIcons[i].lightIcon.SetActiveSafe(true);
				}
				else if ( character.Level.value >= (i + 1) * 3 )
				{
					if ( i != 0 )
						UpdatePath(i - 1, false);

					listSkillIcons[i].ActiveBG(disableSprite, Vector2.zero);
					listSkillIcons[i].SetState = UICharacterSelection_SkillsIcon.IconState.Unlock;
					listSkillIcons[i].ActivePlusIcon(findFirstLocked);
					listSkillIcons[i].activePlus = findFirstLocked;
					listSkillIcons[i].lightIcon.SetActiveSafe(false);
					findFirstLocked = false;
				}
				else
				{
					if ( i != 0 )
						UpdatePath(i - 1, false);

					listSkillIcons[i].ActiveBG(disableSprite, Vector2.zero);
					listSkillIcons[i].SetState = UICharacterSelection_SkillsIcon.IconState.Lock;
					listSkillIcons[i].lightIcon.SetActiveSafe(false);
				}

				listSkillIcons[i].lightIcon.alpha = 0;
			}
		}

		/// <summary>
		/// Child 0 is the inactive arrow, 1 the survivor arrow and 2 the maniac arrow; one is shown
		/// per call.
		/// </summary>
		void UpdatePath(int arrowId, bool isActive)
		{
			pathTree.GetChild(arrowId).GetChild(2).SetActiveSafe(isActive && isManiac);
			pathTree.GetChild(arrowId).GetChild(1).SetActiveSafe(isActive && !isManiac);
			pathTree.GetChild(arrowId).GetChild(0).SetActiveSafe(!isActive);
		}

		/// <summary>
		/// Re-applies popup data from whichever icon holds the popup's current skill.
		/// </summary>
		public void UpdatePopup()
		{
			foreach (var icon in listSkillIcons)
			{
				if ( icon.skill == popup.skill )
				{
                    UpdatePopup(icon);
				}
			}
		}

		private void UpdatePopup(UICharacterSelection_SkillsIcon icon)
		{
			popup.Icon = icon;
			UISkillSetup setup = UISkillsConfig.GetSkillSetup(icon.skill.id);

			if ( setup == null )
			{
				popup.UpdateSkillIcon(icon.enableIconSkill.sprite2D);
				popup.UpdateAllText(icon.label.text, icon.studied);
			}
			else
			{
				popup.ApplySetup(setup, icon.skill.value, icon.studied, icon.skill);
			}
			
			// Indexed by level - 1, the entry for this skill's own level; scaled by 60 before
			// formatting as seconds.
			int sec = Config.Inst.CharacterSkillLevels[icon.skill.level - 1].upgradeTime;
			var localizeTime = UII2Localize.Inst.GetLocalization("CharacterSelection_Time");
			popup.timeUpgrade.text = string.Format(localizeTime, StringTools.SecondsToCooldownLocalize(sec * 60));

			popup.UpdateBtn(!icon.studied, icon.activePlus);
			popup.ActiveBG(icon.studied, isManiac);

			// activePlus is passed as showTime, so only the next buyable skill shows its upgrade
			// time.
			UpdatePopupButton(_isUpgrading.value, icon.activePlus);

			icon.SelectItem = UICharacterSelection_SkillsIcon.IconSelect.Selected;
		}

		/// <summary>
		/// Overload used by the _isUpgrading binding; it always allows the time label.
		/// </summary>
		void UpdatePopupButton(bool isUpgrading)
		{
			UpdatePopupButton(isUpgrading, true);
		}
		
		void UpdatePopupButton(bool isUpgrading, bool showTime)
		{
			// Clears the previous premium binding so only one stays live.
			_skillConnections.Dispose();

			// With skill level 3 and popup skill 4 during an upgrade, active2 is true and active1
			// false; with no upgrade they swap.
			bool active1 = popup.skill.level > _character.SkillLevel.value && !isUpgrading;
			bool active2 = popup.skill.level == _character.SkillLevel.value + 1 && isUpgrading;
			
			popup.UpdateButtonState(active2, active1);
			if (isUpgrading && popup.skill.level == _character.SkillLevel.value + 1)
				popup.timeUpgrade.text = UII2Localize.Inst.GetLocalization("CharacterSelection_NewUpdate");
			
			// The time label shows only without premium, for an unlearned skill, and when showTime
			// allows it.
			Profile.Inst
				.value
				.PremiumActive
				.Bind(isPremium => popup.timeUpgrade.SetActiveSafe(!isPremium && popup.skill.level > _character.SkillLevel.value && showTime))
				.AddTo(_skillConnections);
		}

		void OnDestroy()
		{
			_connections.Dispose();
			_charFrameConnections.Dispose();
			_characterConnections.Dispose();
			_skillConnections.Dispose();
		}
	}
}
