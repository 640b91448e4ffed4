/*
 * Shows the level-up panel for the character picked on the selection screen. characterSelected
 * leads to a frame, and that frame's Character leads to OnCharacterChanged, which binds the
 * character's level, unlock state, the premium flag and the shared character upgrade slot to the
 * labels and two buttons. The buy button pays for the next level and starts the upgrade. While an
 * upgrade runs, either button opens a speed-up or level-up popup for this character's upgrade, or
 * a popup about another character's upgrade. Bindings live in three collectors that are all
 * released in OnDisable.
 */
using GameCore.Data;
using ProfileModel = GameCore.Data.ProfileModel;
using GameCore.Net.Rest;
using GameCore.UI.Common;
using GameCore.UI.LevelUp;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using GameCore.Tools;
using UnityEngine;
using System;
using System.Collections.Generic;
using GameCore.Common.AudioSystem;
using ProtoBuf;

namespace GameCore.UI.CharacterSelection
{
    public class UICharacterSelection_Parametrs : MonoBehaviour
    {
        [Header("==== Характеристики ====", order = 1)]
        public List<UICharacterSelection_Parametr_InvetarCell> listLabelItems = new List<UICharacterSelection_Parametr_InvetarCell>();
        [Header("==== Кнопки управления ====", order = 1)]
        public Galvaro.Tools.GalvaroSimpleButton levelUpBtn_buy;
        public Galvaro.Tools.GalvaroSimpleButton levelUpBtn_timer;
        [Header("==== Время прокачки скила ====", order = 1)]
        public UILabel labelTime;
        [Header("==== Спрайты кнопок ====", order = 1)]
        public Sprite offBtn;
        public Sprite onBtn;

        /// <summary>
        /// Static, so the role of the character shown last can be read from any class without a
        /// reference to this panel.
        /// </summary>
        public static Role currentRole;
        ICharacter _character;
        Role lastRole;

        /// <summary>
        /// True when the character's config has no entry for level + 1. It hides the buy button and
        /// stops UpdateTimeUpdrade from touching the time label.
        /// </summary>
        bool isMaxLevel;
        /// <summary>
        /// The profile's single upgrade slot for the character group, shared by all characters. The
        /// handlers use IsMatching to tell whether the running upgrade belongs to the shown
        /// character.
        /// </summary>
        private IUpgrade _upgrade;
        private UIUniversalButton btnLabels_buy;
        private UIUniversalButton btnLabels_timer;
        ConnectionCollector _connections = new ConnectionCollector();
        ConnectionCollector _charFrameConnections = new ConnectionCollector();
        /// <summary>
        /// Three connection scopes: _connections lives while the object is enabled, _charFrameConnections
        /// is reset on every frame change, and _characterConnections is reset on every character
        /// change, so old bindings never update the new character.
        /// </summary>
        ConnectionCollector _characterConnections = new ConnectionCollector();

        void Awake()
        {
            btnLabels_buy = levelUpBtn_buy.GetComponent<UIUniversalButton>();
            btnLabels_timer = levelUpBtn_timer.GetComponent<UIUniversalButton>();
        }
        public void OnEnable()
        {
            // The timer button does nothing unless some upgrade in the character group is active.
            EventDelegate.Add(levelUpBtn_timer.onClick, () =>
            {
                var unit = Config.Inst.CharacterLevels[_character.Level.value];
                if (_upgrade.IsActive.value)
                {
                    AudioManager.Play("menu_click");
                    if (_upgrade.IsMatching(UpgradeType.CharacterLevelUpgradeType,_character.Id))
                    {
                        Assets.Scripts.GameCore.UI.PopupManager.PopupManager.Instance.InitializeDialog<UISpeedLevelUp>(PopupType.Unique, PriorityOfPopupDialog.Normal);
                    }
                    else
                    {
                        // upgradeTime is multiplied by 60 before use as seconds, e.g. 5 becomes
                        // 300 seconds in the popup's upgrade.
                        var currentUpgradeTime = unit.upgradeTime;

                        Assets.Scripts.GameCore.UI.PopupManager.PopupManager.Instance.InitializeDialog<UIOtherProgressResearch>(
                            PopupType.Unique,
                            PriorityOfPopupDialog.Normal,
                            null,
                            new OtherProgressResearchDTO()
                            {
                                NextUpgrade = ProfileModel.Upgrade.Create(UpgradeType.CharacterLevelUpgradeType, _character.Id, currentUpgradeTime * 60, unit.Silver),
                                UpgradeGroup = UpgradeGroup.CharacterUpgradeGroup
                            }
                        );
                    }

                }
            });
            EventDelegate.Add(levelUpBtn_buy.onClick, () =>
            {
                var unit = Config.Inst.CharacterLevels[_character.Level.value];
                // While the group slot is busy this handler only opens popups and returns, so it
                // never starts a second purchase.
                if (_upgrade.IsActive.value)
                {
                    AudioManager.Play("menu_click");
                    if (_upgrade.IsMatching(UpgradeType.CharacterLevelUpgradeType, _character.Id))
                    {
                        Assets.Scripts.GameCore.UI.PopupManager.PopupManager.Instance.InitializeDialog<UILevelUp_Character>(PopupType.Unique,PriorityOfPopupDialog.Low);
                    }
                    else
                    {                        
                        var currentUpgradeTime = unit.upgradeTime;

                        Assets.Scripts.GameCore.UI.PopupManager.PopupManager.Instance.InitializeDialog<UIOtherProgressResearch>(
                            PopupType.Unique, 
                            PriorityOfPopupDialog.Normal, 
                            null, 
                            new OtherProgressResearchDTO()
                            {
                                NextUpgrade = ProfileModel.Upgrade.Create(UpgradeType.CharacterLevelUpgradeType, _character.Id, currentUpgradeTime * 60, unit.Silver),
                                UpgradeGroup = UpgradeGroup.CharacterUpgradeGroup
                            }
                        );
                    }
                    return;
                }

                // The upgrade is started from the purchase's callback, not directly, so it follows
                // the payment step.
                PurchaseController.Inst.PurchaseUpgrade(unit, () =>
                {
                    UpgradesController.Inst.StartUpgrade(UpgradeType.CharacterLevelUpgradeType, _character.Id);
                });               

            });
            // Bound on enable and disposed on disable, so a hidden panel stops reacting to
            // selection.
            UICharacterSelection.characterSelected.Bind(OnCharacterFrameChanged).AddTo(_connections);
        }

        void OnCharacterFrameChanged(UICharacterSelection_CharacterFrame frame)
        {
            // Dropping the old frame's binding first means only the newest frame's character
            // drives the panel.
            _charFrameConnections.Dispose();
            frame.Character.Bind(OnCharacterChanged).AddTo(_charFrameConnections);
        }

        void OnCharacterChanged(ICharacter character)
        {
            // Disposing first stops the old character's bindings, including the cell bindings
            // UpdateParams adds to this collector, from writing to the shared labels.
            _characterConnections.Dispose();
            _character = character;

            currentRole = character.Role;

            // Read once. The level, unlock and next-level bindings use this snapshot, and only the
            // PremiumActive binding sees later changes until the character is shown again.
            bool premiumActive = Profile.Inst.value.PremiumActive.value;

            _character.Level.Bind(level =>
                {
                    // Example: with config levels 1 to 5, level 3 finds key 4 and is not max;
                    // level 5 misses key 6 and is max.
                    isMaxLevel = !_character.Config.levels.ContainsKey(level + 1);
                    labelTime.SetActiveSafe(!isMaxLevel && !premiumActive);
                    UpdateParams();
                }).AddTo(_characterConnections);            

            // The value named close is passed as is to the attribute cells and negated for the
            // buttons and time text.
            _character.Unlocked.Bind(close =>
            {
                var TextlevelUpLock = UII2Localize.Inst.GetLocalization("CharactreSelection_Parametrs_LevelRequired");
                var levelForUpLock = _character.Config.unlockLevel;
                DisabeleAddParams(close);
                UpdateButton(!close);
                UpdateTimeUpdrade(!close);
                labelTime.SetActiveSafe(close && !premiumActive);
            }).AddTo(_characterConnections);

            // Several bindings set labelTime's visibility, so whichever of them fires last decides
            // it.
            Profile.Inst.value.PremiumActive.Bind(isPremium =>
            {
                labelTime.SetActiveSafe(_character.Unlocked.value && !isPremium);

            }).AddTo(_characterConnections);

            _upgrade = Profile.Inst.value.Upgrades.GetUpgrade(UpgradeGroup.CharacterUpgradeGroup);
            // Merged flag that is true only when the running upgrade is a character level upgrade
            // whose data equals this character's Id. True shows the timer button and the
            // new-update text; false shows the buy button and the base time.
            _upgrade.Type.Merge(
                _upgrade.Data,
                (type, data) => type == (int)UpgradeType.CharacterLevelUpgradeType && data == _character.Id).
                Bind(val =>
                {
                    UpdateButton(val);
                    UpdateTimeUpdrade(val);
                }).AddTo(_characterConnections);

            // True when the character is unlocked and a next level exists in its config.
            _character.Unlocked.Merge(_character.Level,
                (unlock, level) => unlock && _character.Config.levels.ContainsKey(level + 1))
                .Bind(val =>
                {
                    labelTime.SetActiveSafe(val && !premiumActive);
        
                }).AddTo(_characterConnections);


            // TimeLeft belongs to the whole group slot, but the timer button is only visible when
            // the slot holds this character's upgrade.
            _upgrade.TimeLeft.Bind(val =>
            {
                var description = string.Empty + StringTools.SecondsToCooldownLocalize(val);
                btnLabels_timer.SetContent(description);

            }).AddTo(_characterConnections);

            // Chosen once per character change by comparing profile level with unlockLevel; it is
            // not rebound when the profile level changes.
            var isAvailable = _character.Config.unlockLevel <= Profile.Inst.value.Level.value;
            levelUpBtn_buy.GetComponent<UI2DSprite>().sprite2D = !isAvailable ? offBtn : onBtn;
        }

        void DisabeleAddParams(bool isActive)
        {
            foreach (var item in listLabelItems)
            {
                item.SetVisibleNextAttribute(isActive);
            }
        }

        /// <summary>
        /// Fills cells in the order of the role's attribute list, so listLabelItems needs at least
        /// as many cells as the role has attributes. It then shows the current level's silver price
        /// on the buy button unless at max level.
        /// </summary>
        void UpdateParams()
        {
            int i = 0;
            var attributes = Config.Inst.GetCharacterAttributesByRole(_character.Role);
            foreach (var attribute in attributes)
            {
                listLabelItems[i].InitCell(attribute, _character, _characterConnections);
                i++;
            }
            {
                var text = UII2Localize.Inst.GetLocalization("CharacterSelection_buy");
                if (!isMaxLevel)
                {
                    var description = string.Empty + Config.Inst.CharacterLevels[_character.Level.value].Silver;
                    btnLabels_buy.SetContent(text, description);
                }
            }
        }

        /// <summary>
        /// Timer shows when this character's upgrade runs and it is unlocked. Buy shows when no own
        /// upgrade runs, it is unlocked and not at max level. Both are hidden for a locked
        /// character.
        /// </summary>
        void UpdateButton(bool val)
        {
            levelUpBtn_timer.SetActiveSafe(val && _character.Unlocked.value);
            levelUpBtn_buy.SetActiveSafe(!val && _character.Unlocked.value && !isMaxLevel);
        }

        void DisableBtn()
        {
            levelUpBtn_timer.SetActiveSafe(false);
            levelUpBtn_buy.SetActiveSafe(false);
        }

        void UpdateTimeUpdrade(bool val)
        {
            // At max level the time label is left untouched.
            if (isMaxLevel)
                return;

            if (val) { labelTime.text = UII2Localize.Inst.GetLocalization("CharacterSelection_NewUpdate"); }
            else
            {
                labelTime.SetActiveSafe(true);
                // Base upgrade time of the current level, scaled by 60 for the cooldown text as in
                // the click handlers.
                var timeAndValue = Config.Inst.CharacterLevels[_character.Level.value].upgradeTime;
                var text = UII2Localize.Inst.GetLocalization("CharacterSelection_Time");
                labelTime.text = string.Format(text, StringTools.SecondsToCooldownLocalize(timeAndValue * 60));
            }
        }

        /// <summary>
        /// Click handlers added in OnEnable are not removed here; only the three binding scopes are
        /// released.
        /// </summary>
        private void OnDisable()
        {
            _connections.Dispose();
            _charFrameConnections.Dispose();
            _characterConnections.Dispose();
        }
    }
}
