/*
 * Animates one attribute row: a localized name from the attribute table for the character's role,
 * and a value that tweens from the previous level's figure to the current one. Awake caches the
 * four tweens on the value label, and Init resets them and then schedules them with a stagger
 * given by _delay. Reverse plays the scale tween backwards.
 */
using GameCore.Data;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.CharacterSelection
{
    public class UICharacterSelection_Parametr_Cell : MonoBehaviour
    {
        public UILabel labelParametrName;
        public UILabel labelCurrentValue;

        public UI2DSprite gradient;

        private TweenAlpha curAlpha;
        private TweenColor curColor;
        private TweenScale curScale;
        private TweenValue curValue;

        /// <summary>
        /// Base step for staggering rows; Init spaces consecutive rows by (delay - 0.1), which is
        /// 0.15 seconds.
        /// </summary>
        float delay = 0.25f;

        public void Awake()
        {
            curAlpha = labelCurrentValue.GetComponent<TweenAlpha>();
            curColor = labelCurrentValue.GetComponent<TweenColor>();
            curScale = labelCurrentValue.GetComponent<TweenScale>();
            curValue = labelCurrentValue.GetComponent<TweenValue>();
        }

        public void Init(CharacterAttribute attribute, ICharacter character, float _delay, bool isActiveGradient = false)
        {
            Reset();
            string description = string.Empty;

            if (character.Role == Role.Survivor)
            {
                description = ResourceCollection.AttributionDescription.Instace.survivorAttribution.Find((att) => att.name == attribute.name).tagName;
            }
            else if(character.Role == Role.Maniac)
            {
                description = ResourceCollection.AttributionDescription.Instace.maniacAttribution.Find((att) => att.name == attribute.name).tagName;
            }

            description = UII2Localize.Inst.GetLocalization(description);

            labelParametrName.text = description;

            // The from value comes from the level below the current one, so the row shows the gain
            // from the last level-up; for example 8 to 11 gives a count of 3.
            int from = character.Config.GetAttribute(character.Level.value - 1, (CharacterAttributeEnum)attribute.id);
            int to = character.Config.GetAttribute(character.Level.value, (CharacterAttributeEnum)attribute.id);

            int count = to - from;

            curValue.to = to;
            curValue.from = from;

            // Only a positive gain animates colour, scale and value. Otherwise the final value is
            // written directly.
            if(count > 0)
            {
                // For _delay 2 the colour and scale tweens start at 0.75 + 0.15 * 2 = 1.05
                // seconds, and the alpha tween starts at 1.0.
                curColor.delay = 0.75f + (delay - 0.1f) * _delay;
                curScale.delay = 0.75f + (delay - 0.1f) * _delay;

                // The number starts counting only after the scale tween has finished.
                curValue.delay = curScale.delay + curScale.duration;

                curColor.enabled = true;
                curScale.enabled = true;
                curScale.PlayForward();

                curValue.enabled = true;
            }else labelCurrentValue.text = to.ToString();

            gradient.SetActiveSafe(isActiveGradient);
            curAlpha.delay = 0.7f + (delay - 0.1f) * _delay;
            curAlpha.enabled = true;
        }

        /// <summary>
        /// Puts the label back to the start values of its tweens and hidden, so a row can be
        /// initialized again without leftovers from an earlier animation.
        /// </summary>
        public void Reset()
        {
            labelCurrentValue.text = string.Empty;

            labelCurrentValue.alpha = 0;
            labelCurrentValue.gameObject.transform.localScale = curScale.from;
            labelCurrentValue.color = curColor.from;

            curAlpha.SetNull();
            curColor.SetNull();
            curValue.SetNull();

            curColor.enabled = false;

            curScale.enabled = false;

            curValue.enabled = false;
        }

        public void Reverse()
        {
            curScale.delay = 0.15f;
            curScale.PlayReverse();
        }
    }

}
