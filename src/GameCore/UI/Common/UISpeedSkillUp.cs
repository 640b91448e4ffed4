/*
 * Popup for speeding up the character skill upgrade, either by paying to skip or by watching an
 * ad. Awake wires the three buttons and binds the ads sprite. Start looks up the upgrade and its
 * character, and only when both exist does it play the opening tween, fill the texts and bind to
 * the upgrade's state. All bindings go into _tails, which is disposed on close or destroy. Disable
 * plays the closing tween and runs a callback, by default destroying the popup, when the tween
 * finishes.
 */
using System;
using Assets.Scripts.GameCore.UI.Helpers;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI.CharacterSelection;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Common
{
	public class UISpeedSkillUp : MonoBehaviour, IUIRootNode, IPopupDialogInfo
	{
		public IPopupDialog PopupDialog
		{
			private get; set;
		}
        public UI2DSprite icon;
        public UI2DSprite photo;
        public TweenScale tweenScale;
        [Header("Иконки маньяка и выжившего", order = 1)]
        public GameObject survivor;

        public GameObject maniac;
        [Header("Текстовые поля", order = 1)]
        public UILabel titleLable;
		public UILabel descriptionLable;

        public UILabel timeLable;
        public UILabel attributeSkillLable;
		[Header("Кнопки", order = 1)]
        public UIButton btnClouse;
        public UIButton btnWatchADS;
        public UIButton btnSkipTime;
		public object DTO
		{
			private get; set;
		}

		public void Awake()
		{
			adsBtnLabel = btnWatchADS.GetComponent<UIUniversalButton>();
			// Skip closes the popup first. Its close callback starts the purchase, with SpeedUp in
			// the purchase callback, and destroys the popup right away without waiting for the
			// purchase result.
			EventDelegate.Add(btnSkipTime.onClick, delegate
			{
				Disable(delegate
				{
					PurchaseController.Inst.PurchaseSpeedUpUpgrade(_upgrade, delegate
					{
						UpgradesController.Inst.SpeedUp(UpgradeType.CharacterSkillUpgradeType, _character.Id);
					});
					PopupDialog.Destroy();
				});
			});
			EventDelegate.Add(btnWatchADS.onClick, delegate
			{
				// With ads locked, the click only plays the blocked sound and shows a tooltip. The
				// label is still refreshed as though a reduction had been applied.
				if (!Profile.Inst.value.AdsAvailable.value)
				{
					AudioManager.Play("menu_blocked", 0f, true);
					string localization = UII2Localize.Inst.GetLocalization("Tooltip_ADS_Lock");
					TooltipManager.instance.SetSpeachText(btnWatchADS.gameObject, localization, 0f, TooltipManager.BubbleDir.Up_HorizontalAuto);
					adsBtnLabel.SetWatchADSLabel(_upgrade, true, CommonProp.AdsBoostTouchKoef);
					return;
				}
				else
				{
					AudioManager.Play("menu_click", 0f, true);
					// The SpeedUpAds call runs in the ad callback. The label below is refreshed
					// immediately with isButtonClick true, so it shows the time expected after the
					// reduction.
					AdsController.Show(AdsPlacement.PerkLevelBoost, Config.Inst.GetCommonProp(CommonProp.AdsPerkLevelBoostReward), delegate
					{
						UpgradesController.Inst.SpeedUpAds(UpgradeType.CharacterSkillUpgradeType, _character.Id);
					}, null, null);
					adsBtnLabel.SetWatchADSLabel(_upgrade, true, CommonProp.AdsBoostTouchKoef);
				}
			});
			EventDelegate.Add(btnClouse.onClick, delegate
			{
				Disable(null);
			});
			// Swaps the ads button sprite whenever ad availability changes. The binding lives in
			// _tails, so it stops when the popup closes.
			Profile.Inst.value.AdsAvailable.Bind(delegate (bool val)
			{
				btnWatchADS.normalSprite2D = (!val ? disabledBtn : enableBtn);
			}, Priority.Default).AddTo(this._tails);
		}

		private void OnDestroy()
		{
			this._tails.Dispose();
		}

		private void Start()
		{
			this._upgrade = Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.CharacterUpgradeGroup);
			// The upgrade's Data value is used as the character id. With no upgrade, _character
			// stays null and Start does nothing further.
			this._character = this._upgrade != null ? Profile.Inst.value.Characters.Get(this._upgrade.Data.value) : null;
			if (this._character != null && this._upgrade != null)
			{
				// Clearing first removes close handlers still attached from an earlier Disable, so
				// they don't fire when the opening tween finishes.
				this.tweenScale.onFinished.Clear();
				this.tweenScale.PlayFormStart();
				this.FillingLabel();
				this.UpdateIcon();
				// Closes the popup as soon as the upgrade stops being active.
				this._upgrade.IsActive.Bind(delegate (bool val)
				{
					if (!val)
					{
						Disable(null);
					}
				}, Priority.Default).AddTo(this._tails);
				// On every TimeLeft change, rebuilds the cooldown text and rewrites the skip
				// button with its current SkipPrice.
				this._upgrade.TimeLeft.Bind(delegate (int val)
				{
					string text = val.SecondsToCooldownLocalize();
					timeLable.text = "[6A6A6AFF]" + UII2Localize.Inst.GetLocalization("UISpeedLevelUp_Title") + " [FFFFFFFF]" + text;
					UIUniversalButton componentReference = btnSkipTime.GetComponent<UIUniversalButton>();
					componentReference.SetContent("Workshop_SpeedWith", _upgrade.SkipPrice + string.Empty);

				}, Priority.Default).AddTo(this._tails);
			}
		}
		public void FillingLabel()
		{
			// Describes the skill the character gets at the next level, i.e. the current
			// SkillLevel + 1.
			CharacterSkillData skill = this._character.Config.GetSkill(this._character.SkillLevel.value + 1);
			string skillOpensText = UII2Localize.Inst.GetLocalization("OtherProgressResearch_skillOpens");
			string charNameText = "[b7b7b7] " + ResourceCollection.CharacterDescription.GetCharShortNameLocalize(this._upgrade) + "[b7b7b7] ";
			string skillTitle = UII2Localize.Inst.GetLocalization(skill.title);
			string skillTitleText = " \n[ffffff]\"" + skillTitle + "\"";
			titleLable.text = charNameText + skillOpensText + skillTitleText;
			descriptionLable.text = UII2Localize.Inst.GetLocalization(skill.description);
			this.adsBtnLabel.SetWatchADSLabel(this._upgrade, false, CommonProp.AdsBoostTouchKoef);
		}

		/// <summary>
		/// Disposing _tails before the closing tween stops the IsActive, TimeLeft and AdsAvailable
		/// callbacks from running during the animation. The action runs only from
		/// tweenScale.onFinished.
		/// </summary>
		private void Disable(Action action = null)
		{
			if (action == null)
			{
				action = delegate
				{
					PopupDialog.Destroy();
				};
			}
			this._tails.Dispose();
			AudioManager.Play("menu_click", 0f, true);
            EventDelegate.Add(tweenScale.onFinished, delegate{
                action();
            });
            tweenScale.PlayFormEnd();
		}

		private void UpdateIcon()
		{
			CharacterSkillData skill = this._character.Config.GetSkill(this._character.SkillLevel.value + 1);
			// Uses the same next-level skill as FillingLabel for the icon and attribute text. The
			// maniac and survivor markers are toggled so at most one matches the character's role.
			this.icon.sprite2D = ResourceCollection.MainResourcesCollection.GetCharacterSkillIcon(skill);
			ResourceCollection.MainResourcesCollection.GetCharacterImageHd(this._character.Id, photo);
			this.attributeSkillLable.text = UICharacterSelection_SkillsIcon.GetDisplayValueWithType(skill.type, skill.value);
			maniac.SetActiveSafe(this._character.Role == Role.Maniac);
			survivor.SetActiveSafe(this._character.Role == Role.Survivor);
		}
		private UIUniversalButton adsBtnLabel;
		private IUpgrade _upgrade;

		private ICharacter _character;

		[Header("Спрайты для кнопки рекламы", order = 1)]
		[SerializeField]
		private Sprite enableBtn;

		[SerializeField]
		private Sprite disabledBtn;

		/// <summary>
		/// Holds every binding made in Awake and Start. It is disposed in both Disable and
		/// OnDestroy.
		/// </summary>
		private ConnectionCollector _tails = new ConnectionCollector();
	}
}
