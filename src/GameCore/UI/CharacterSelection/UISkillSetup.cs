/*
 * Describes how one skill, matched by Id, writes its value into a label; a "+" is added only for
 * positive values.
 */
using System;
using UnityEngine;

namespace GameCore.UI.CharacterSelection
{
    [Serializable]
    public class UISkillSetup
    {
        public int Id;
        public SkillValuePresentation ValuePresentation;
        public Sprite Icon;

        public void SetupLabel(UILabel label, float value)
        {
            switch (ValuePresentation)
            {
                case SkillValuePresentation.Interger:
                    label.text = (value > 0 ? "+" : string.Empty) + value;
                    break;
                case SkillValuePresentation.Percents:
                    label.text = string.Empty + (value > 0 ? "+" : string.Empty) + value + "%";
                    break;
                case SkillValuePresentation.Milliseconds:
                    // Scaled by 0.001, e.g. 1500 gives "+1.5".
                    label.text = string.Empty + (value > 0 ? "+" : string.Empty) + (value * 0.001f);
                    break;
                case SkillValuePresentation.None:
                    label.text = string.Empty;
                    break;
            }
        }
    }
}
