using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameCore.Data;

namespace GameCore.Common.Game.Skills
{
    /// <summary>
    /// A player's skills, those of its character up to its skill level (its state fields, synced
    /// with it); started with the player. A skill of the config that is no CharacterAttribute skill
    /// (those raise an attribute, see PlayerProperties) names its class by its subType, a
    /// CustomSkillTypes value that a class carries in its SkillAttribute.
    /// </summary>
    public class PlayerSkills : GameInstanceStateComplex
    {
        private static Dictionary<CustomSkillTypes, Type> _skillClasses;

        private PlayerObject _carrier;
        private List<BaseSkill> _skills = new List<BaseSkill>();
        private EmptyStream _carriersChanged = new EmptyStream();

        public PlayerSkills(PlayerObject carrier)
        {
            _carrier = carrier;
        }

        private static Dictionary<CustomSkillTypes, Type> SkillClasses
        {
            get
            {
                return _skillClasses ?? (_skillClasses = typeof(BaseSkill).Assembly.GetTypes()
                    .Where(type => !type.IsAbstract && typeof(BaseSkill).IsAssignableFrom(type) && type.GetCustomAttribute<SkillAttribute>() != null)
                    .ToDictionary(type => type.GetCustomAttribute<SkillAttribute>().Type));
            }
        }

        /// <summary>
        /// Makes and activates the skills of the player's character up to its skill level.
        /// </summary>
        public void Start()
        {
            var data = _carrier.playerData;
            var character = _carrier.data;
            for (var level = 1; level <= data.skillLevel; level++)
            {
                var skillData = character.GetSkill(level);
                if (skillData == null || skillData.type == SkillType.CharacterAttribute) continue;
                Type type;
                if (!SkillClasses.TryGetValue((CustomSkillTypes) skillData.subType, out type)) continue;
                var skill = (BaseSkill) Activator.CreateInstance(type);
                _skills.Add(skill);
                skill.Activate(_carrier, skillData);
            }
            _carriersChanged.Send();
        }

        /// <summary>
        /// The player's skills (each a property carrier).
        /// </summary>
        internal IEnumerable<IPropertyCarrier> Carriers
        {
            get { return _skills; }
        }

        /// <summary>
        /// Sent when the skills are made.
        /// </summary>
        internal IEmptyStream CarriersChanged
        {
            get { return _carriersChanged; }
        }

        public override void Dispose()
        {
            if (Disposed) return;
            _skills.ClearAndDisposeSafe(ref _skills);
            _carriersChanged.DisposeSafe(ref _carriersChanged);
            _carrier = null;
            base.Dispose();
        }
    }
}
