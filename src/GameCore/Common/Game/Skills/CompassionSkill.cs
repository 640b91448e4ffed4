/*
 * Skill classes, each registered through the Skill attribute with a skill type and a value kind.
 * Several have no body and take effect only through the property interfaces they implement.
 * Compassion and PerfectRescuer answer property queries with an interned constant cell for one
 * enum case and null for every other case. Ambulance is the only one here that binds a reactive
 * effect.
 */
using GameCore.Common.Game.Effects;
using GameCore.Data;
using ZergRush;
using ZergRush.ReactiveCore;


namespace GameCore.Common.Game.Skills
{
    [Skill(CustomSkillTypes.Compassion, SkillValueType.Integer)]
    public class Compassion : BaseSkill, ICanSeeEventProperty
    {
        /// <summary>
        /// Yields a constant true cell only for PlayerIsTorturing; any other event gets null.
        /// </summary>
        public ICell<bool> GetCanSeeEventProperty(MinimapEvent eventType)
        {
            switch (eventType)
            {
                case MinimapEvent.PlayerIsTorturing:
                    return Cell.Intern(true);
            }

            return null;
        }
    }

    [Skill(CustomSkillTypes.Ambulance, SkillValueType.Percents)]
    public class Ambulance : BaseSkill
    {
        protected override void ActivateInner()
        {
            // Only the server instance binds the effect.
            if (!carrier.isServer) return;
            // AssistanceEffect follows whether woundedSurvivors is positive (2 gives true, 0 gives
            // false), takes Value as its speed, and the binding is kept in connections with the
            // skill's other subscriptions.
            carrier.PlayerEffects
                .BindEffect<AssistanceEffect>(
                    carrier.level.woundedSurvivors.Map(w => w > 0),
                    ef => ef.speed.value = Value,
                    0)
                .AddTo(connections);
        }
    }

    [Skill(CustomSkillTypes.Bandage, SkillValueType.Integer)]
    public class Bandage : BaseSkill, INoWoundedStepsProperty
    {
    }

    [Skill(CustomSkillTypes.Grounding, SkillValueType.Integer)]
    public class Grounding : BaseSkill, INoGeneratorExplosionProperty
    {
    }

    [Skill(CustomSkillTypes.Stealth, SkillValueType.Integer)]
    public class Stealth : BaseSkill, INoNormalStepsProperty
    {
    }

    [Skill(CustomSkillTypes.PerfectRescuer, SkillValueType.Integer)]
    public class PerfectRescuer : BaseSkill, IPropertyBonusProperty
    {
        /// <summary>
        /// Only the free property gets a bonus, a constant 99999; every other property gets null.
        /// </summary>
        public ICell<float> GetPropertyBonus(CharacterPropertyEnum property)
        {
            switch (property)
            {
                case CharacterPropertyEnum.free:
                    return Cell.Intern<float>(99999);
            }

            return null;
        }
    }

    [Skill(CustomSkillTypes.Resistance, SkillValueType.Integer)]
    public class Resistance : BaseSkill, INoPainScreamProperty
    {
    }

    [Skill(CustomSkillTypes.Athlete, SkillValueType.Percents)]
    public class Athlete : BaseSkill, INoCriticalProperty
    {
    }
}
