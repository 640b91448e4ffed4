/*
 * Detail popup for one character skill on the selection screen. It shows the skill's icon, stat
 * text, localized title and description, a background chosen by active state and role, and timer
 * and buy buttons priced from the skill's level config. skill must be set before ApplySetup,
 * UpdateAllText or UpdateBtn, since they read it. Init and ForceInit show the popup with its
 * tweeners played forward. Disable plays them backward and hides when the first tweener finishes,
 * while ForceDisable hides at once; both unselect the icon given through Icon.
 */
using Galvaro.Tools;
using GameCore.Data;
using GameCore.Tools;
using GameCore.UI.Common;
using I2.Loc;
using UnityEngine;
using System.Collections.Generic;

namespace GameCore.UI.CharacterSelection
{
    public class UICharacterSelection_Popup : MonoBehaviour
    {
        public UI2DSprite
            bgIconOnMan,
            bgIconOnSur,
            bgIconOff,
            enableIcon;

        public UIButton
            skillUpBtn_timer,
            skillUpBtn_buy;

        public UILabel
            labelStat,
            labelTitle,
            labelDiscription;

        public UIButton_CenterText btnText;

        [Header("Кнопка c таймером", order = 1)]
        public UILabel timeUpgrade;


        public Sprite greenBtn, greyBtn;

        UICharacterSelection_SkillsIcon icon;
        Vector2 startPos;

        public UISkillsConfig UISkillsConfig;
        [HideInInspector]
        public CharacterSkillData skill;
        [HideInInspector]
        public int pricePay;

        public List<UITweener> _tweeners = new List<UITweener>();

        UIUniversalButton btnLabels_Timer, btnLabels_Buy;
        /// <summary>
        /// Unselects the previously linked icon before storing the new one, so the old icon doesn't
        /// stay marked.
        /// </summary>
        public UICharacterSelection_SkillsIcon Icon
        {
            set
            {
                if (icon != null)
                    icon.SelectItem = UICharacterSelection_SkillsIcon.IconSelect.NotSelected;
                icon = value;
            }
        }

        void Awake()
        {
            btnLabels_Timer = skillUpBtn_timer.GetComponent<UIUniversalButton>();
            btnLabels_Buy = skillUpBtn_buy.GetComponent<UIUniversalButton>();
        }


        /// <summary>
        /// isManiac false shows bgIconOnMan, true shows bgIconOnSur. The shown background's first
        /// child appears only when labelStat has text, so set the stat text before calling.
        /// </summary>
        public void ActiveBG(bool isSkillActive, bool isManiac)
        {
            bgIconOnMan.SetActiveSafe(isSkillActive && !isManiac);
            bgIconOnSur.SetActiveSafe(isSkillActive && isManiac);
            bgIconOff.SetActiveSafe(!isSkillActive);

            if (isManiac == false)
            {
                bgIconOnMan.transform.GetChild(0).SetActiveSafe(labelStat.text != string.Empty);
            }
            else
            {
                bgIconOnSur.transform.GetChild(0).SetActiveSafe(labelStat.text != string.Empty);
            }
        }

        public void UpdateSkillIcon(Sprite spr)
        {
            enableIcon.sprite2D = spr;
        }

        /// <summary>
        /// Одиночные характеристики
        /// </summary>
        public void ApplySetup(UISkillSetup setup, float value, bool isActive, CharacterSkillData data)
        {
            enableIcon.sprite2D = ResourceCollection.MainResourcesCollection.GetCharacterSkillIcon(data);
            // Inactive skills tint the stat label and icon grey (0.71 per channel); active ones
            // are white.
            labelStat.color = isActive == false ? new Color(0.71f, 0.71f, 0.71f) : Color.white;
            enableIcon.color = isActive == false ? new Color(0.71f, 0.71f, 0.71f) : Color.white;
            // The setup formats value into labelStat.
            setup.SetupLabel(labelStat, value);
            labelTitle.GetComponent<Localize>().SetTerm(skill.title);
            labelDiscription.GetComponent<Localize>().SetTerm(skill.description);
        }

        public void UpdateAllText(string value, bool isActive)
        {
            labelStat.color = isActive == false ? new Color(0.71f, 0.71f, 0.71f) : Color.white;
            enableIcon.color = isActive == false ? new Color(0.71f, 0.71f, 0.71f) : Color.white;
            labelStat.text = value;
            labelTitle.GetComponent<Localize>().SetTerm(skill.title);
            labelDiscription.GetComponent<Localize>().SetTerm(skill.description);
        }

        /// <summary>
        /// Обновляет таймер оставшееся до конца прокачки скила
        /// </summary>
        /// <param name="time">Оставшиеся время в секундах</param>
        public void UpdateTimer(int time)
        {
            // Does nothing when no UIUniversalButton was found on the timer button.
            if (btnLabels_Timer != null)
            {
                var description = string.Empty + StringTools.SecondsToCooldownLocalize(time);
                btnLabels_Timer.SetContent(description);
            }
        }

        /// <summary>
        /// Включает или выключает видимость кнопок
        /// </summary>
        /// <param name="timer">Активность кнопки таймера</param>
        /// <param name="buy">Активность кнопки покупки</param>
        public void UpdateButtonState(bool timer, bool buy)
        {
            skillUpBtn_timer.SetActiveSafe(timer);
            skillUpBtn_buy.SetActiveSafe(buy);
        }

        public void DisableButton()
        {
            skillUpBtn_timer.SetActiveSafe(false);
            skillUpBtn_buy.SetActiveSafe(false);
        }

        public void UpdateBtn(bool enableBtn, bool activeBtn)
        {
            // Looked up with skill.level - 1, so level 1 reads entry 0.
            var unit = Config.Inst.CharacterSkillLevels[skill.level - 1];
            // Stored even when the buy button ends up hidden.
            pricePay = unit.Silver;
            if (activeBtn)
            {
                var text = UII2Localize.Inst.GetLocalization("BuySlot_BtnText");
                btnLabels_Buy.SetContent(text, string.Empty + unit.Silver);
            }
            else
            {
                // The locked text is formatted with the character level the skill requires.
                var text = UII2Localize.Inst.GetLocalization("CharactreSelection_Parametrs_LevelRequired");
                btnLabels_Buy.SetContent(string.Format(text, skill.charLevel));
            }

            skillUpBtn_buy.SetActiveSafe(activeBtn);
            skillUpBtn_buy.normalSprite2D = !activeBtn ? greyBtn : greenBtn;
        }

        public void Init()
        {
            // Clearing first removes a hide callback queued by an earlier Disable, so reopening
            // during the closing animation doesn't hide the popup afterwards.
            _tweeners[0].onFinished.Clear();
            // Animates only when currently hidden; ForceInit always replays.
            if (!gameObject.activeSelf)
            {
                PlayAnim(_tweeners, Direction.Forward);
                gameObject.SetActiveSafe(true);
            }
        }

        public void ForceInit()
        {
            _tweeners[0].onFinished.Clear();
            PlayAnim(_tweeners, Direction.Forward);
            gameObject.SetActiveSafe(true);
        }

        public void ForceDisable()
        {
            if (icon != null)
                icon.SelectItem = UICharacterSelection_SkillsIcon.IconSelect.NotSelected;

            gameObject.SetActiveSafe(false);
        }

        /// <summary>
        /// Needs at least one tweener: PlayAnim tolerates an empty list, but this method and Init
        /// index entry 0 directly.
        /// </summary>
        public void Disable()
        {
            if (icon != null)
                icon.SelectItem = UICharacterSelection_SkillsIcon.IconSelect.NotSelected;
            PlayAnim(_tweeners, Direction.Backword);
            // A new hide callback is added on each call and is cleared only by Init or ForceInit.
            EventDelegate.Add(_tweeners[0].onFinished, () =>
                {
                    gameObject.SetActiveSafe(false);
                });
        }

        enum Direction { Forward, Backword }
        void PlayAnim(List<UITweener> tweeners, Direction dir)
        {
            if (tweeners.Count == 0)
                return;
            if (dir == Direction.Forward)
            {
                foreach (var item in tweeners) { item.PlayFormStart(); }
            }
            else
            {
                foreach (var item in tweeners) { item.PlayFormEnd(); }
            }
        }
    }
}
