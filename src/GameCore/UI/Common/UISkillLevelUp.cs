/*
 * Shows a popup for a character's new skill level. It plays a sound and a scale tween, fills the
 * title, description, icon and value text from the character's skill config entry for its current
 * level, and shows a survivor or maniac stamp. The character comes from a SkillLevelUpDTO that
 * must be assigned to DTO before Start runs. The next button runs the next queued action and
 * destroys the dialog.
 */
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.UI.CharacterSelection;
using GameCore.UI.Rewards;
using I2.Loc;
using UnityEngine;
using Galvaro.Tools;

namespace GameCore.UI.Common
{
    public class UISkillLevelUp : MonoBehaviour, IUIRootNode, IUIPopUpWindow, IPopupDialogInfo
    {
        [SerializeField]
        private UIButton nextBtn;

        [SerializeField]
        private UILabel title;

        [SerializeField]
        private UILabel description;

        [SerializeField]
        private UILabel state;

        [SerializeField]
        private UI2DSprite icon;

        [SerializeField]
        private GameObject survivorStamp;

        [SerializeField]
        private GameObject maniacStamp;

        [SerializeField]
        private UISkillsConfig UISkillsConfig;

        [SerializeField]
        private TweenScale tweenScale;

        //UIPopupWindow slots
        public IPopupDialog PopupDialog { private get; set; }
        public object DTO { private get; set; }

        void Awake()
        {
            nextBtn.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play("menu_click");
                // The next queued action is run before this dialog is destroyed.
                ActionQueueController.Inst.CallAction();
                PopupDialog.Destroy();
            }));
        }

        private void Start()
        {
            // Throws if DTO holds any other type. A null DTO fails on the next line when Character
            // is read.
            var dto = (Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO.SkillLevelUpDTO)DTO;
            Init(dto.Character);
        }

        private void Init(ICharacter character)
        {
            AudioManager.Play("menu_buy_skill", 0.2f);
            GalvaroTweensAnimator.PlayFormStart(tweenScale);
            ReactiveUI.SetActiveSafe(gameObject, true);
            var level = character.SkillLevel.value;

            // With no skill entry for the current level, the title, description, icon and value
            // text keep whatever they already showed.
            if (character.Config.skills.ContainsKey(level))
            {
                SetValue(character.Config.skills[level]);
            }

            UpdateStamp(character.Role);

            var btn = nextBtn.GetComponent<UIUniversalButton>();
            btn.SetContent("LevelUp_Button_next");
        }

        private void SetValue(CharacterSkillData skillData)
        {
            title.text = UII2Localize.Inst.GetLocalization(skillData.title);
            description.text = UII2Localize.Inst.GetLocalization(skillData.description);
            var spec = UISkillsConfig.GetSkillSetup(skillData.id);
            icon.sprite2D = ResourceCollection.MainResourcesCollection.GetCharacterSkillIcon(skillData);

            // The value text is built from the skill's type together with its value.
            state.text = UICharacterSelection_SkillsIcon.GetDisplayValueWithType(skillData.type, skillData.value); ;
        }

        private void UpdateStamp(Role role)
        {
            // Any role other than Survivor or Maniac hides both stamps.
            ReactiveUI.SetActiveSafe(survivorStamp, role == Role.Survivor);
            ReactiveUI.SetActiveSafe(maniacStamp, role == Role.Maniac);
        }
    }
}
