/*
 * Shows an upgrade group's current upgrade: a header built from the upgrade type, a live
 * countdown, and blocks for the current and next research. Start casts DTO to
 * OtherProgressResearchDTO. Init looks up the profile's upgrade for the group, plays the scale
 * tween and binds handlers to the upgrade's TimeLeft and IsActive cells, collecting the bindings
 * in tails. When IsActive turns false, or when something else calls the public ClousePopup (the
 * research blocks receive this instance), the bindings are disposed and the popup is destroyed.
 */
using System;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.Tools;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Common
{
    public class UIOtherProgressResearch : MonoBehaviour, IUIRootNode, IPopupDialogInfo
    {
        private TweenScale tweenScale;

        [Header("Текстовые поля", order = 1)] public UILabel headerLable;
        public UILabel                                       timerLable;

        [Header("Блоки улучшений", order = 1)] public UIBlockResearch currentResearch;

        public UIBlockResearch nextResearch;

        private IUpgrade _upgrade;

        /// <summary>
        /// tails collects every binding made in Init; disposing it in ClousePopup detaches them
        /// together.
        /// </summary>
        public ConnectionCollector tails = new ConnectionCollector();
        public IPopupDialog        PopupDialog { private get; set; }
        public object              DTO         { private get; set; }

        private void Awake()
        {
            // Awake runs before Start, so tweenScale is already set when Init plays it.
            tweenScale = GetComponent<TweenScale>();
        }
        
        private void Start()
        {
            Init(((OtherProgressResearchDTO)DTO).NextUpgrade, ((OtherProgressResearchDTO)DTO).UpgradeGroup);
        }

        private void Init(IUpgrade nextUpgrade, UpgradeGroup upgradeGroup)
        {
            _upgrade = Profile.Inst.value.Upgrades.GetUpgrade(upgradeGroup);
            tweenScale.PlayFormStart();
            // The current block gets null as its upgrade, while the next block gets the upgrade
            // from the DTO.
            currentResearch.Init(this, upgradeGroup, null);
            nextResearch.Init(this, upgradeGroup, nextUpgrade);

            var strHeader = GetDescription(_upgrade);
            headerLable.text = strHeader;

            _upgrade.TimeLeft.Bind(val =>
            {
                // The handler ignores val and rereads TimeLeft.value to format the cooldown text.
                var sTime = StringTools.SecondsToCooldownLocalize(_upgrade.TimeLeft.value);
                timerLable.text = sTime;
            }).AddTo(tails);

            _upgrade.IsActive.Bind(val =>
            {
                // Once the upgrade is no longer active the popup closes itself, and that close
                // also disposes this same binding.
                if (!val)
                    ClousePopup();
            }).AddTo(tails);
        }

        public void ClousePopup()
        {
            // The bindings are disposed before the popup is destroyed, so their handlers stop
            // firing first.
            tails.Dispose();
            AudioManager.Play("menu_click");
            PopupDialog.Destroy();
        }

        /// <summary>
        /// These hold NGUI inline color codes. White highlights names and numbers, and gray
        /// switches back to the body color.
        /// </summary>
        private string colorGray = "[b7b7b7]";

        private string colorWhite = "[ffffff]";

        /// <summary>
        /// Picks a localized template by upgrade type and fills it in. Types other than the five
        /// listed leave the result empty.
        /// </summary>
        private string GetDescription(IUpgrade upgrade)
        {
            ICharacter c            = null;
            var        resultResult = string.Empty;
            var        description  = string.Empty;
            var        nameOrLvl    = string.Empty;
            var        end          = string.Empty;

            var upgradeType = (UpgradeType)upgrade.Type.value;
            switch (upgradeType)
            {
                case UpgradeType.CharacterLevelUpgradeType:
                    c          = Profile.Inst.value.Characters.Get(upgrade.Data.value);
                    description = UII2Localize.Inst.GetLocalization("OtherProgressResearch_levelUp");
                    nameOrLvl   = colorWhite + ResourceCollection.CharacterDescription.GetCharShortNameLocalize(upgrade) + colorGray;
                    // Shows the level the character will reach, so a character at level 4 yields
                    // "5".
                    end        = (c.Level.value + 1).ToString();
                    resultResult = string.Format(description, nameOrLvl, end);
                    break;

                case UpgradeType.CharacterSkillUpgradeType:
                    c          = Profile.Inst.value.Characters.Get(upgrade.Data.value);
                    // The skill shown is the one for the next skill level, taken from the
                    // character's config.
                    var skill = c.Config.GetSkill(c.SkillLevel.value + 1);

                    nameOrLvl = colorWhite + ResourceCollection.CharacterDescription.GetCharShortNameLocalize(upgrade) + colorGray + " ";
                    description = UII2Localize.Inst.GetLocalization("OtherProgressResearch_skillOpens");
                    var skillName = " \"" + UII2Localize.Inst.GetLocalization(skill.title) + "\"";
                    // This case concatenates instead of formatting: white name, gray template
                    // text, then the quoted skill title in white.
                    resultResult = nameOrLvl + description + colorWhite + skillName;
                    break;

                case UpgradeType.WorkbenchSpeedUpgradeType:
                case UpgradeType.WorkbenchWeightUpgradeType:
                    var workbench = GetWorkbench(upgrade.Data.value);
                    description = UII2Localize.Inst.GetLocalization("OtherProgressResearch_WorkbenchUpgrade");
                    end        = workbench.CurrentLevel.value + 1 + string.Empty;
                    // The template receives white as {0}, gray as {1} and the next workbench level
                    // as {2}.
                    resultResult = string.Format(description, colorWhite, colorGray, end);
                    break;

                case UpgradeType.ItemLevelUpgradeType:
                    description = UII2Localize.Inst.GetLocalization("OtherProgressResearch_ItemUpgrade");
                    end        = Profile.Inst.value.GetItemLevelCell(upgrade.Data.value).value + 1 + string.Empty;
                    resultResult = string.Format(description, colorWhite, colorGray, end);
                    break;
            }

            return resultResult;
        }

        private IWorkbench GetWorkbench(int id)
        {
            var profile      = Profile.Inst.value;
            // Ids above 100 are looked up among maniac workbenches and all others among survivor
            // workbenches, so 101 goes to maniac and 100 to survivor.
            var isManiac     = id > 100;
            var Workbenches  = isManiac ? profile.ManiacWorkbenches : profile.SurvivorWorkbenches;
            var resultResult = Workbenches.Get(id);

            return resultResult;
        }
    }
}
