/*
 * Concrete skills, each built from SkillData and run once Activate has set the carrier. Most are
 * passive: Process hands one or two effects, each tagged with a string key, to EffectProcessor for
 * the carrier. Others fetch an ability from the carrier and copy their level, id and tuning values
 * onto it, or subscribe to game streams to run a cooldown or react to events. Skills that override
 * SwitchBlocked remove, cancel or reapply their effect when the blocked state changes. Bonecrusher
 * and Slam check the base class's GetNotBlockedState before acting.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Controller;
using GameCore.Common.Game.Controller.Generator;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Effects.Types;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Settings;
using GameCore.Tools;
using System;
using System.Linq;
using UnityEngine;

namespace GameCore.Common.Game.Skills {
    public class Coolness : BaseSkill {
        public float stepDuration;

        public Coolness (SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            // Hands stepDuration to the carrier as a duration effect under the "stepNormal" key;
            // EffectProcessor decides how the value is used.
            EffectProcessor.ApplyEffect(carrier, new DurationEffect(stepDuration, "stepNormal"), 0, 0);
        }
    }

    public class WeaponMaster : BaseSkill {
        public float grenadeStun;

        public WeaponMaster (SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            // grenadeStun goes onto the carrier's own "stun" duration key, not onto another
            // player.
            EffectProcessor.ApplyEffect(carrier, new DurationEffect(grenadeStun, "stun"), 0, 0);
        }
    }

    public class Fortitude : BaseSkill {
        public float painSound;
        public float fearSound;

        public Fortitude (SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            // Applies two separate chance effects, one per scream type, and each takes its own
            // probability field.
            EffectProcessor.ApplyEffect(carrier, new ChanceEffect(painSound, Scream.PAIN), 0, 0);
            EffectProcessor.ApplyEffect(carrier, new ChanceEffect(fearSound, Scream.FEAR), 0, 0);
        }
    }

    public class Courage : BaseSkill {
        public float repairSpeed;
        public float expBonus;

        public Courage (SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            // Both effects use the "repair" key, each with its own value.
            EffectProcessor.ApplyEffect(carrier, new SpeedModifyEffect(repairSpeed, "repair"), 0, 0);
            EffectProcessor.ApplyEffect(carrier, new ExpEffect(expBonus, "repair"), 0, 0);
        }
    }

    public class Motivation : BaseSkill {
        public float toolBoxPower;

        public Motivation (SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            // The power bonus is keyed to "toolBox".
            EffectProcessor.ApplyEffect(carrier, new PowerEffect(toolBoxPower, "toolBox"), 0, 0);
        }
    }

    public class SelfTreatment : BaseSkill {
        public float freeSelfDuration;
        public float cooldown;
        /// <summary>
        /// Seconds left before the next self-free starts a new cooldown; the game timer counts it
        /// down and it can fall below zero.
        /// </summary>
        private float _cooldown;
        FreeSelf ability;

        public SelfTreatment (SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            // Copies this skill's level and id onto the FreeSelf ability and flags the ability as
            // driven by a skill.
            ability = carrier.GetAbility<FreeSelf>();
            ability.skillLevel = level;
            ability.skillId = id;
            ability.isSkillUsed = true;

            // On each completion, the cooldown restarts only if the previous one has run out and
            // the ability has checkAbilitySourse set. The flag is then cleared, so the next
            // restart needs it set again.
            ability.doneStream.Listen(v => {
                if (_cooldown <= 0 && ability.checkAbilitySourse)
                {
                    _cooldown = cooldown;
                    ability.checkAbilitySourse = false;
                }
            }, Priority.Normal);

            // Subtracts each game-time delta from the cooldown. There is no lower bound, so the
            // value keeps falling after it reaches zero.
            GameLogic.gameTimer.time.diff.Listen(delta => _cooldown -= delta, Priority.Normal);
        }

        public override float GetCooldown ()
        {
            // Returns the fraction of the cooldown still remaining. For example, 3 of 10 seconds
            // left gives 0.3; once the cooldown has expired the result is zero or negative.
            return _cooldown / cooldown;
        }
    }

    public class Vitality : BaseSkill {
        public float deathDuration;
        public float woundedSpeed;

        public Vitality (SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            // The longer "death" duration and the "wounded" speed bonus come from separate fields.
            EffectProcessor.ApplyEffect(carrier, new DurationEffect(deathDuration, "death"), 0, 0);
            EffectProcessor.ApplyEffect (carrier, new SpeedModifyEffect (woundedSpeed, "wounded"), 0, 0);
        }
    }

    public class FirstAid : BaseSkill {
        public float healSpeed;
        public float expBonus;

        public FirstAid (SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            EffectProcessor.ApplyEffect (carrier, new SpeedModifyEffect (healSpeed, "heal"), 0, 0);
            EffectProcessor.ApplyEffect(carrier, new ExpEffect(expBonus, "heal"), 0, 0);
        }
    }

    public class MasterOfHealing : BaseSkill {
        public float firstAidPower;

        public MasterOfHealing (SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            // The same firstAidPower value boosts both the "firstAid" and "bandage" keys.
            EffectProcessor.ApplyEffect (carrier, new PowerEffect (firstAidPower, "firstAid"), 0, 0);
            EffectProcessor.ApplyEffect (carrier, new PowerEffect (firstAidPower, "bandage"), 0, 0);
        }
    }

    public class Painkiller : BaseSkill {
        public float painChance;

        public Painkiller (SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            EffectProcessor.ApplyEffect (carrier, new ChanceEffect (painChance, "healOtherPain"), 0, 0);
        }
    }

    public class Bandaging : BaseSkill {
        public float stepDuration;

        public Bandaging (SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            // Unlike Coolness, this targets the "stepWounded" key.
            EffectProcessor.ApplyEffect (carrier, new DurationEffect (stepDuration, "stepWounded"), 0, 0);
        }
    }

    public class Assistance : BaseSkill {
        public float woundedSpeed;
        /// <summary>
        /// Cell handed to the speed effect; the binding in Process rewrites it whenever the wounded
        /// count changes.
        /// </summary>
        FloatCell _value;

        public Assistance (SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            _value = new FloatCell();

            // Each level step recorded in the Wounded state gets its time set to 2.5 and is added
            // to the carrier's steps. Steps in any other state are ignored.
            Level.instance.steps.Listen (step => {
                if (step.state != PlayerState.Wounded)
                {
                    return;
                }

                step.time = 2.5f;
                carrier.AddStep(step);
            }, Priority.Normal);

            GameLogic.woundedSurvivors.Bind(val => {
                // The bonus is woundedSpeed while any survivor is wounded and 0 when the count is
                // 0 or less. For example, 2 wounded survivors with woundedSpeed 0.2 gives 0.2.
                _value.value = val <= 0 ? 0 : woundedSpeed;
            }, Priority.Normal);

            EffectProcessor.ApplyEffect (carrier, new SpeedModifyEffect (_value, "normal"), 0, 0);
        }
    }

    public class HippocratesOath : BaseSkill {
        public float freeSpeed;
        public float expBonus;

        public HippocratesOath (SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            EffectProcessor.ApplyEffect (carrier, new SpeedModifyEffect (freeSpeed, "free"), 0, 0);
            EffectProcessor.ApplyEffect(carrier, new ExpEffect(expBonus, "free"), 0, 0);
        }
    }

    public class SelfHealing : BaseSkill {
        public float healSelfDuration;
        public float cooldown;
        HealSelf ability;
        float _cooldown;
        public bool ready
        {
            // True once the cooldown has run down to zero or below; it starts out true because
            // _cooldown begins at 0.
            get { return _cooldown <= 0; } 
        }

        public SelfHealing (SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            ability = carrier.GetAbility<HealSelf>();
            ability.duration = healSelfDuration;
            ability.skillLevel = level;
            ability.skillId = id;

            // Each completed heal restarts the full cooldown, with no check that the previous one
            // had expired.
            ability.doneStream.Listen(v => _cooldown = cooldown, Priority.Normal);

            // Counts down by game time the same way SelfTreatment does.
            GameLogic.gameTimer.time.diff.Listen(delta => _cooldown -= delta, Priority.Normal);
        }

        public override float GetCooldown ()
        {
            // Returns the remaining fraction of cooldown, as in SelfTreatment.
            return _cooldown / cooldown;
        }
    }

    public class Destruct : BaseSkill {
        public float hits;
        public float uses;
        DestroyGenerator ability;
        System.IDisposable disposable;

        public Destruct(SkillData data)
            : base(data)
        {
        }

        protected override void Process()
        {
            ability = carrier.GetAbility<DestroyGenerator>();
            // hits becomes the total number of hits the ability uses.
            ability.totalHits = hits;
            ability.skillLevel = level;
            ability.skillId = id;
            // The subscription handle is kept so the listener can be removed after the last use.
            disposable = ability.doneStream.Listen(OnAbilityUsed, Priority.Normal);
        }

        void OnAbilityUsed()
        {
            // Counts uses down once per completion. For example, uses 2 returns early on the first
            // completion (1 left) and unsubscribes on the second (0 left).
            if ((uses -= 1) > 0)
                return;

            // Dropping the ability reference and disposing the listener stops this skill from
            // reacting to later completions.
            ability = null;
            if (disposable != null)
            {
                disposable.Dispose();
                disposable = null;
            }
        }
    }

    public class Rage : BaseSkill {
        public float hitsDelta;
        HitsEffect effect;

        public Rage(SkillData data)
            : base(data)
        {
        }

        protected override void Process ()
        {
            // Guard so that Process, which SwitchBlocked also calls, does not apply a second
            // HitsEffect while one is held.
            if (effect == null)
            {
                effect = new HitsEffect(hitsDelta, "generator");
                EffectProcessor.ApplyEffect(carrier, effect, 0, 0);
            }
        }

        public override void SwitchBlocked(bool newState)
        {
            // Blocking removes the held effect and forgets it, so a later Process can apply a
            // fresh one; any other call falls through to Process.
            if (newState && effect != null)
            {
                EffectProcessor.RemoveEffect(carrier, effect);
                effect = null;
            }
            else
            {
                Process();
            }

            base.SwitchBlocked(newState);
        }
    }

    public class Persistence : BaseSkill {
        public float stepsDuration;
        DurationEffect effect;

        public Persistence(SkillData data)
            : base(data)
        {
        }

        protected override void Process()
        {
            // Follows Rage's pattern of applying the effect once and removing it on block, here
            // for a "steps" duration effect.
            if (effect == null)
            {
                effect = new DurationEffect(stepsDuration, "steps");
                EffectProcessor.ApplyEffect(carrier, effect, 0, 0);
            }
        }

        public override void SwitchBlocked(bool newState)
        {
            if (newState && effect != null)
            {
                EffectProcessor.RemoveEffect(carrier, effect);
                effect = null;
            }
            else
            {
                Process();
            }

            base.SwitchBlocked(newState);
        }
    }

    public class FavoriteCleaver : BaseSkill {
        public float chance;
        public float duration;
        public float speed;
        ThrowKnife ability;

        public FavoriteCleaver(SkillData data)
            : base(data)
        {
        }

        protected override void Process()
        {
            // Only pushes values onto ThrowKnife; the ability itself uses the chance, duration and
            // speed.
            ability = carrier.GetAbility<ThrowKnife>();
            ability.chance = chance;
            ability.duration = duration;
            ability.speed = speed;
            ability.skillLevel = level;
            ability.skillId = id;
        }
    }

    public class Bonecrusher : BaseSkill {
        public float adrenalineSpeed;

        public Bonecrusher(SkillData data)
            : base(data)
        {
        }

        protected override void Process()
        {
            // val is the player the carrier hit; nothing happens while the skill is blocked.
            carrier.hitStream.Listen(val => {
                if (GetNotBlockedState())
                {
                    // Picks one random occupied slot and makes the hit player drop that item
                    // through the normal input path.
                    var item = (val.slots.Where(slot => slot.value != null).Select(slot => slot.value)).Random();
                    if (item != null)
                    {
                        ActionManager.Input(val, ActionManager.PlayerAction.DropItem, item);
                    }

                    // Broken legs do not stack: a player who already has the effect only loses the
                    // item.
                    if (EffectProcessor.HasEffect<BrokenLegsEffect>(val))
                    {
                        return;
                    }

                    EffectProcessor.ApplyEffect (val, new BrokenLegsEffect (adrenalineSpeed), 0, 0);
                }
            }, Priority.Normal);
        }
    }

    public class Slam : BaseSkill {
        public float doorHitSpeed;

        public Slam(SkillData data)
            : base(data)
        {
        }

        protected override void Process()
        {
            if (GetNotBlockedState())
            {
                // For example, doorHitSpeed 0.5 gives a door-breaking speed of 1.5; while blocked,
                // the speed is reset to 1.
                carrier.GetAbility<GameCore.Common.Game.Abilities.BreakDoor>().speed = 1 + doorHitSpeed;
            }
            else
            {
                carrier.GetAbility<GameCore.Common.Game.Abilities.BreakDoor>().speed = 1;
            }
        }

        public override void SwitchBlocked(bool newState)
        {
            // The base call must run first so that GetNotBlockedState inside Process sees the new
            // state.
            base.SwitchBlocked(newState);

            Process();
        }
    }

    public class BestialFlair : BaseSkill {
        public float mapDistance;
        public float duration;
        public float cooldown;
        ShowMap ability;

        public BestialFlair(SkillData data)
            : base(data)
        {
        }

        protected override void Process()
        {
            // Copies the map range, duration and cooldown onto ShowMap along with the skill's
            // level and id.
            ability = carrier.GetAbility<ShowMap>();
            ability.mapDistance = mapDistance;
            ability.duration = duration;
            ability.cooldown = cooldown;
            ability.skillLevel = level;
            ability.skillId = id;
        }

        public override void SwitchBlocked(bool newState)
        {
            // ability is null until Process has run, so blocking before activation cancels
            // nothing.
            if (newState && ability != null)
            {
                ability.Cancel();
            }

            base.SwitchBlocked(newState);
        }
    }

    public class Madness : BaseSkill {
        public float duration;
        public float speed;
        public float cooldown;
        Chainsaw ability;

        public Madness(SkillData data)
            : base(data)
        {
        }

        protected override void Process()
        {
            ability = carrier.GetAbility<Chainsaw>();
            ability.duration = duration;
            ability.speed = speed;
            ability.cooldown = cooldown;
            ability.skillLevel = level;
            ability.skillId = id;
        }

        public override void SwitchBlocked(bool newState)
        {
            // Uses the same cancel-on-block rule as BestialFlair, here for the Chainsaw ability.
            if (newState && ability != null)
            {
                ability.Cancel();
            }

            base.SwitchBlocked(newState);
        }
    }
}
