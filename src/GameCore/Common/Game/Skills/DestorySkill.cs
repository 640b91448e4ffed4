/*
 * Skills that mostly act on the server when activated. Destruct is an active skill whose ability
 * is the carrier's DestroyGenerator. BloodThirst binds an effect to level survivor counts.
 * Immunity fixes the durations of three effects. FacesOfDeath starts an effect on survivors.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using ZergRush;
using ZergRush.ReactiveCore;
using UnityEngine;

namespace GameCore.Common.Game.Skills
{
    [Skill(CustomSkillTypes.Destruct, SkillValueType.Integer)]
    public class Destruct : ActiveSkill, IAllowProperty<IDestroyGeneratorAction>
    {
        protected override BaseAbility GetAbility()
        {
            return carrier.PlayerAbilities.GetAbility<DestroyGenerator>();
        }
    }   
    
    [Skill(CustomSkillTypes.BloodThirst, SkillValueType.Percents)]
    public class BloodThirst : BaseSkill
    {
        protected override void ActivateInner()
        {
            if (!carrier.isServer) return;
            // The merged cell is true when either count is positive, so w=0 and l=1 gives true; it
            // is false only when both are zero.
            carrier.PlayerEffects
                .BindEffect<BloodThirstEffect>(
                    carrier.level.woundedSurvivors.Merge(carrier.level.lockedSurvivors, (w, l) => w > 0 || l > 0),
                    ef => ef.speed.value = Value,
                    0)
                .AddTo(connections);
        }
    }

    [Skill(CustomSkillTypes.Immunity, SkillValueType.Integer)]
    public class Immunity : BaseSkill
    {
        protected override void ActivateInner()
        {
            if (!carrier.isServer) return;
            // These three durations are set from skill.value, not from Value as the bound effects
            // use.
            carrier.PlayerEffects.GrenadeStunEffect.FixDuration(skill.value);
            carrier.PlayerEffects.HolyWaterEffect.FixDuration(skill.value);
            carrier.PlayerEffects.SlowEffect.FixDuration(skill.value);
        }
    }   
    
    [Skill(CustomSkillTypes.FacesOfDeath, SkillValueType.Integer)]
    public class FacesOfDeath : BaseSkill
    {
        protected override void ActivateInner()
        {
            if (!carrier.isServer) return;
            // Runs once, at activation, over the survivors listed at that moment, and starts
            // FacesOfDeathEffect on each one.
            foreach (var survivor in carrier.level.survivors)
            {
                survivor.PlayerEffects.StartEffect<FacesOfDeathEffect>(val => val.deathTimeDelta.value = skill.value);
            }
        }
    }
}
