/*
 * Skill presentation asset. GetSkillSetup returns the first entry with a matching Id or null, and
 * callers then fall back to type-based formatting.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.UI.CharacterSelection
{
    [CreateAssetMenu(menuName = "Config/UI Skills")]
    public class UISkillsConfig : ScriptableObject
    {
        public UISkillSetup DefaultSkillSetup;
        public List<UISkillSetup> SkillSetups;

        public UISkillSetup GetSkillSetup(int id)
        {
            for (int i = 0; i < SkillSetups.Count; i++)
            {
                UISkillSetup setup = SkillSetups[i];
                if(setup.Id == id)
                    return setup;
            }

            return null;
        }
    }
}
