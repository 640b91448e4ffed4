/*
 * Defines the concrete abilities that survivors and maniacs use: self-heal, self-free, thrown
 * items, consumables, melee hits, generator and door sabotage, a knife autocast and two map
 * reveals. Each ability overrides hooks of BaseAbility: active for availability, CheckTarget and
 * CheckDone for per-target rules, GetTargets for the candidate set, and ProcessInner or BaseHit's
 * Prepare/HitResult for the timed effect. Several active getters cache the carrier's item in a
 * field, and the later Prepare or ProcessInner uses that cached item, so active must be read
 * before processing starts. BaseHit splits an attack into a detached Prepare coroutine for visuals
 * and a delayed HitResult that applies the game outcome.
 */
using UnityEngine;
using System.Collections;
using Dev.Tools;

using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;
using System.Collections.Generic;
using GameCore.Common.Game.Skills;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Additional;
using GameCore.Common.Game.Loot;
using GameCore.Tools.Physic;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// Self-heal for a wounded survivor, fed by a FirstAid item or the SelfHealing skill.
    /// </summary>
    public class HealSelf : Heal
    {
        public HealSelf(AbilityData data) : base(data)
        {
        }

        public override bool active
        {
            get
            {
                // The skill is fetched first but only consulted after the early exit below.
                SelfHealing skill = carrier.GetSkill<SelfHealing>();

                // A positive heal-by-other timer blocks self-healing entirely, so the two kinds of
                // heal never overlap.
                if (0 < carrier.timerHealByOther)
                    return false;

                // inProcess keeps the ability active after the heal has started, even if the item
                // or skill readiness changes mid-heal.
                return carrier.GetItem<FirstAid>() != null ||
                    (skill != null && skill.ready) || inProcess;
            }
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            PlayerObject ally = (PlayerObject)target;

            if (0 < ally.timerHealByOther)
                return false;

            // While a heal is running, the target check fails once neither a FirstAid item nor a
            // ready SelfHealing skill remains, which ends the heal when its source disappears.
            if (inProcess)
            {
                SelfHealing skill = carrier.GetSkill<SelfHealing>();

                if (carrier.GetItem<FirstAid>() == null)
                {
                    if (skill == null || !skill.ready)
                        return false;
                }
            }

            // Only the carrier can be the target, and only while Wounded.
            return ally == carrier && ally.CheckState(PlayerState.Wounded);
        }

        public override bool CheckDone(IMapObject target)
        {
            PlayerObject ally = (PlayerObject)target;
            // Completion also requires the carrier to be back in the Normal state, not just the
            // base progress check.
            return base.CheckDone(target) && ally.CheckState(PlayerState.Normal);
        }

        protected override List<IMapObject> GetTargets()
        {
            List<IMapObject> targets = new List<IMapObject>();
            targets.Add(carrier);
            return targets;
        }
    }

    /// <summary>
    /// Lets a Locked survivor free themselves using the SelfTreatment skill or a KeyItem.
    /// </summary>
    public class FreeSelf : Free
    {
        public bool isSkillUsed;
        /// <summary>
        /// Set to true by DoneAction when the self-free completes.
        /// </summary>
        public bool checkAbilitySourse;

        public FreeSelf(AbilityData data) : base(data)
        {
        }

        public override bool active
        {
            get
            {
                if (0 < carrier.timerHealByOther)
                    return false;

                // The skill takes priority over the item: if its cooldown is at or below zero its
                // freeSelfDuration is used and the KeyItem is not checked.
                SelfTreatment skill = carrier.GetSkill<SelfTreatment>();
                if (skill != null && skill.GetCooldown() <= 0)
                {
                    // Reading active has a side effect: it overwrites duration with the chosen
                    // source's freeSelfDuration, so the duration depends on which source was found
                    // on the latest read.
                    duration = skill.freeSelfDuration;
                    return true;
                }

                KeyItem item = carrier.GetItem<KeyItem>();
                if (item != null)
                {
                    duration = item.freeSelfDuration;
                    return true;
                }

                return false;
            }
        }
        protected override void SetAllowedStates()
        {
            // Freeing oneself is the one action allowed while Locked.
            carrierAllowedStates.Add(PlayerState.Locked);
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            PlayerObject ally = (PlayerObject)target;

            if (0 < ally.timerHealByOther)
                return false;

            // Valid only for the carrier itself while Locked, and not while another player's heal
            // timer is running.
            return ally == carrier && ally.CheckState(PlayerState.Locked);
        }

        protected override List<IMapObject> GetTargets()
        {
            List<IMapObject> targets = new List<IMapObject>();
            targets.Add(carrier);
            return targets;
        }

        protected override void DoneAction()
        {
            checkAbilitySourse = true;
        }
    }

    /// <summary>
    /// Throws a grenade at a maniac; the outcome is driven by the grenade's own effect and the
    /// projectile, so HitResult is empty.
    /// </summary>
    public class ThrowGrenade : BaseHit
    {
        public Grenade grenade;

        public ThrowGrenade(AbilityData data) : base(data)
        {
        }

        public override bool active
        {
            get
            {
                // Caches the grenade on every read; Prepare depends on this field being set by a
                // prior read of active, for example through CheckTarget.
                grenade = carrier.GetItem<Grenade>(true);
                return grenade != null;
            }
        }

        public override bool interactable
        {
            get
            {
                return false;
            }
        }

        protected override IEnumerator Prepare()
        {
            EffectProcessor.CancelEffect<InvisibleSurvivalEffect>(carrier);
            carrier.specialActionStream.Send("Throw");

            // The prefab name is taken before the field is cleared, because the field is nulled
            // right after InitEffect.
            string grenadePrefabName = grenade.item.name;
            grenade.InitEffect();
            grenade = null;

            // Short wind-up after the throw animation is triggered, before the projectile is
            // spawned.
            yield return new WaitForSeconds(0.25f);

            FlyingObject.Create(grenadePrefabName, carrier, target, 12f, 0f, 0.8f, -90f, "effect_Grenade", "Shooter_Hit_1");

            // Flight time uses the same speed of 12 passed to FlyingObject.Create; e.g. a target
            // 24 units away gives 24 / 12 = 2 seconds before the flash.
            float time = target.Distance(carrier) / 12f;
            yield return new WaitForSeconds(time);

            // The flash is placed at the target's position at landing time, not at the moment of
            // the throw.
            Flashlight.Create(target.GetPosition());
        }

        protected override void HitResult()
        {

        }

        override protected List<IMapObject> GetTargets()
        {
            return GameLogic.maniacs.ConvertAll<IMapObject>(val => val);
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            PlayerObject maniac = (PlayerObject)target;
            // Besides the base check, the carrier must still hold a grenade; calling active here
            // also refreshes the cached grenade.
            return base.CheckTarget(maniac, checkDistance) && active;
        }
    }

    /// <summary>
    /// Same flow as ThrowGrenade but with a HolyWater item and no follow-up flash or hit sound.
    /// </summary>
    public class ThrowHolyWater : BaseHit
    {
        public HolyWater holyWater;

        public ThrowHolyWater(AbilityData data) : base(data)
        {
        }

        public override bool active
        {
            get
            {
                holyWater = carrier.GetItem<HolyWater>(true);
                return holyWater != null;
            }
        }

        public override bool interactable
        {
            get
            {
                return false;
            }
        }

        protected override IEnumerator Prepare()
        {
            EffectProcessor.CancelEffect<InvisibleSurvivalEffect>(carrier);
            carrier.specialActionStream.Send("Throw");

            // The name is saved before holyWater is cleared after InitEffect.
            string holyWaterPrefab = holyWater.item.name;
            holyWater.InitEffect();
            holyWater = null;

            yield return new WaitForSeconds(0.25f);

            FlyingObject.Create(holyWaterPrefab, carrier, target, 12f, 0f, 0.8f, -90f, "effect_Grenade", null);
        }

        protected override void HitResult()
        {

        }

        override protected List<IMapObject> GetTargets()
        {
            return GameLogic.maniacs.ConvertAll<IMapObject>(val => val);
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            PlayerObject maniac = (PlayerObject)target;
            return base.CheckTarget(maniac, checkDistance) && active;
        }
    }

    /// <summary>
    /// Drinks an EnergyDrink; the whole effect comes from the item's InitEffect.
    /// </summary>
    public class UseEnergyDrink : BaseAbility
    {
        public EnergyDrink energyDrink;

        public UseEnergyDrink(AbilityData data) : base(data)
        {
        }

        public override bool active
        {
            get
            {
                energyDrink = carrier.GetItem<EnergyDrink>(true);
                // Also requires that CheckTarget accept, with the distance check on, the maniac
                // that FirstMatch(null) returns from the maniacs list; the cached energyDrink is
                // what ProcessInner uses.
                return energyDrink != null && CheckTarget(GameLogic.maniacs.FirstMatch(null), true);
            }
        }

        public override bool interactable
        {
            get
            {
                return false;
            }
        }

        protected override IEnumerator ProcessInner()
        {
            energyDrink.InitEffect();
            yield break;
        }

        override protected List<IMapObject> GetTargets()
        {
            List<IMapObject> targets = new List<IMapObject>();
            targets.Add(carrier);
            return targets;
        }
    }

    /// <summary>
    /// Drinks an InvisiblePotion, with the same availability rule and item caching as
    /// UseEnergyDrink.
    /// </summary>
    public class UseInvisiblePotion : BaseAbility
    {
        public InvisiblePotion item;

        public UseInvisiblePotion(AbilityData data) : base(data)
        {
        }

        public override bool active
        {
            get
            {
                item = carrier.GetItem<InvisiblePotion>(true);
                return item != null && CheckTarget(GameLogic.maniacs.FirstMatch(null), true);
            }
        }

        public override bool interactable
        {
            get
            {
                return false;
            }
        }

        protected override IEnumerator ProcessInner()
        {
            item.InitEffect();
            yield break;
        }

        override protected List<IMapObject> GetTargets()
        {
            List<IMapObject> targets = new List<IMapObject>();
            targets.Add(carrier);
            return targets;
        }
    }

    /// <summary>
    /// Base timed attack: recovers, starts Prepare as a separate coroutine, waits, recovers again,
    /// then applies HitResult.
    /// </summary>
    public class BaseHit : BaseAbility
    {
        /// <summary>
        /// Recovery applied at the very start of the attack; subclasses that sabotage objects set
        /// it to 1.
        /// </summary>
        public float preRecover;

        public BaseHit(AbilityData data) : base(data)
        {
        }

        protected override IEnumerator ProcessInner()
        {
            Recover(preRecover);

            // Prepare runs on ActionManager in parallel and is not awaited, so its own waits do
            // not delay HitResult; only prepare / speed does.
            ActionManager.Instance.StartCoroutine(Prepare());
            carrier.abilitySpeed.value = speed;
            // The wait scales inversely with speed; e.g. prepare 1.0 at speed 2 resolves the hit
            // after 0.5 seconds, and the same speed is pushed to abilitySpeed for the carrier.
            yield return new WaitForSeconds(prepare / speed);

            Recover(recover);

            // HitResult runs after the second Recover, so the outcome is applied after the
            // post-attack recovery is set.
            HitResult();
        }

        /// <summary>
        /// The default preparation only announces the attack on the target; subclasses replace it
        /// with animations and projectiles.
        /// </summary>
        virtual protected IEnumerator Prepare()
        {
            carrier.attackStream.Send(target);
            yield break;
        }

        virtual protected void HitResult() { }
    }

    /// <summary>
    /// A BaseHit whose default Prepare does nothing.
    /// </summary>
    public class BaseHitAutocast : BaseHit
    {
        public BaseHitAutocast(AbilityData data) : base(data)
        {
        }

        override protected IEnumerator Prepare()
        {
            yield break;
        }
    }

    /// <summary>
    /// Melee hit from a maniac on a survivor.
    /// </summary>
    public class Hit : BaseHit
    {
        public Hit(AbilityData data) : base(data)
        {
        }

        public override bool interactable
        {
            get
            {
                return false;
            }
        }

        public override bool allowMovement
        {
            get
            {
                return true;
            }
        }

        protected override void HitResult()
        {
            // Range is rechecked at resolution time because the carrier may move during the
            // wind-up; a miss is reported through successAttack.
            if (carrier.Distance(target) > range)
            {
                carrier.successAttack.value = false;
                return;
            }

            PlayerObject player = (PlayerObject)target;

            // A target that turned invisible during the wind-up is skipped without touching
            // successAttack.
            if (player.HasEffect<InvisibleSurvivalEffect>())
                return;

            carrier.hitStream.Send(player);
            player.damageStream.Send(DamageType.Blood);

            // The only difference between the branches is the last argument to
            // ActionManager.Input, true when the carrier has a ChainsawEffect.
            if (carrier.HasEffect<ChainsawEffect>())
            {
                ActionManager.Input(carrier, player, ActionManager.PlayerAction.Damage, true);
            }
            else
            {
                ActionManager.Input(carrier, player, ActionManager.PlayerAction.Damage, false);
            }

            carrier.successAttack.value = true;
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            PlayerObject player = (PlayerObject)target;

            if (player.HasEffect<InvisibleSurvivalEffect>())
                return false;

            // Locked or other states cannot be struck; only Normal, Adrenaline and Wounded
            // survivors qualify.
            return base.CheckTarget(player, checkDistance) &&
                player.CheckState(PlayerState.Normal, PlayerState.Adrenaline, PlayerState.Wounded);
        }

        override protected List<IMapObject> GetTargets()
        {
            return GameLogic.survivors.ConvertAll<IMapObject>(val => val);
        }
    }

    /// <summary>
    /// Maniac damages a generator's repair progress until it explodes.
    /// </summary>
    public class BreakGenerator : BaseHit
    {
        public BreakGenerator(AbilityData data) : base(data)
        {
            // Each attempt starts with one unit of recovery before the wind-up.
            preRecover = 1f;
        }

        public override bool repeatable
        {
            get
            {
                return true;
            }
        }

        override public ICell<float> GetProgressCell(IMapObject target)
        {
            Generator generator = (Generator)target;
            // The progress shown is the inverse of repair progress; e.g. a generator repaired to
            // 0.7 shows 0.3 broken.
            return generator.repairProgress.Select(val => 1 - val);
        }

        public override bool active
        {
            get
            {
                // Available only while the power is off.
                return !GameLogic.powerOn.value;
            }
        }

        public override bool allowMovement
        {
            get
            {
                return false;
            }
        }

        protected override void HitResult()
        {
            Generator generator = (Generator)target;
            // Hit strength is 1.01 scaled by the carrier's "generator.hits" modifier; how it
            // reduces repairProgress is decided by Generator.Hit.
            generator.Hit(carrier, 1.01f, carrier.GetModifier("generator.hits"));

            // Reaching zero explodes and resets the generator and grants the maniac a counted
            // sabotage and 50 experience.
            if (generator.repairProgress.value <= 0)
            {
                generator.Explode();
                generator.ResetRepairingState();

                RewardsController.maniakGeneratorCount++;
                carrier.expStream.Send(50, false);
            }
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            Generator generator = (Generator)target;

            // Only unfinished generators that still have some repair progress can be targeted; an
            // untouched generator at 0 is not a target.
            return base.CheckTarget(generator, checkDistance) && !generator.repaired.value && generator.repairProgress.value > 0;
        }

        public override bool CheckDone(IMapObject target)
        {
            Generator generator = (Generator)target;
            // Completion mirrors the explosion condition in HitResult.
            return base.CheckDone(target) && generator.repairProgress.value <= 0;
        }

        override protected List<IMapObject> GetTargets()
        {
            return GameLogic.generators.ConvertAll<IMapObject>(val => val);
        }
    }

    /// <summary>
    /// Maniac batters a door until its hp reaches zero.
    /// </summary>
    public class BreakDoor : BaseHit
    {
        public BreakDoor(AbilityData data) : base(data)
        {
            preRecover = 1f;
        }

        public override bool repeatable
        {
            get
            {
                return true;
            }
        }

        public override bool checkVisibility
        {
            get
            {
                // Doors are targetable without a visibility check.
                return false;
            }
        }

        public override bool allowMovement
        {
            get
            {
                return false;
            }
        }

        override public ICell<float> GetProgressCell(IMapObject target)
        {
            Door door = (Door)target;
            // Progress is the inverse of door hp, so hp 0.25 shows 0.75.
            return door.hp.Select(val => 1 - val);
        }

        /// <summary>
        /// Same flow as BaseHit.ProcessInner but without the second Recover call after the wind-up.
        /// </summary>
        protected override IEnumerator ProcessInner()
        {
            Recover(preRecover);

            ActionManager.Instance.StartCoroutine(Prepare());
            carrier.abilitySpeed.value = speed;
            yield return new WaitForSeconds(prepare / speed);

            HitResult();
        }

        protected override void HitResult()
        {
            Door target = (Door)this.target;
            
            target.Hit(carrier, 1.01f, carrier.GetModifier("door.hits"));

            // Breaking the door grants a counted sabotage and 20 experience; the door's own Hit
            // handles the hp change.
            if (target.hp.value <= 0)
            {
                RewardsController.maniakDoorCount++;
                carrier.expStream.Send(20, false);
            }
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            Door door = (Door)target;

            // A maniac under HolyWaterEffect cannot attack doors.
            if (carrier.HasEffect<HolyWaterEffect>())
                return false;

            // Only closed doors with hp left qualify.
            return base.CheckTarget(door, checkDistance) && door.hp.value > 0 && !door.opened;
        }

        public override bool CheckDone(IMapObject target)
        {
            Door door = (Door)target;
            return base.CheckDone(target) && door.hp.value <= 0;
        }

        override protected List<IMapObject> GetTargets()
        {
            return GameLogic.doors.ConvertAll<IMapObject>(val => val);
        }
    }

    /// <summary>
    /// Uses the Destruct skill to wreck a generator that survivors have already repaired.
    /// </summary>
    public class DestroyGenerator : BaseHit
    {
        /// <summary>
        /// Passed to HitDestroy as the hit total; it is not set anywhere here.
        /// </summary>
        public float totalHits;

        public DestroyGenerator(AbilityData data) : base(data)
        {
            preRecover = 1f;
        }

        public override bool repeatable
        {
            get
            {
                return true;
            }
        }

        public override bool active
        {
            get
            {
                var skill = carrier.GetSkill<Destruct>();
                // Needs the power off, a valid Destruct skill and at least one remaining use.
                return !GameLogic.powerOn.value && AbilityProcessor.CheckSkill(skill) && skill.uses > 0;
            }
        }

        override public ICell<float> GetProgressCell(IMapObject target)
        {
            Generator generator = (Generator)target;
            // Unlike BreakGenerator the progress is used directly, rising towards 1.
            return generator.destroyProgress;
        }

        public override bool allowMovement
        {
            get
            {
                return false;
            }
        }

        protected override void HitResult()
        {
            Generator generator = (Generator)target;
            generator.HitDestroy(carrier, 1f, totalHits);

            // A destroyProgress of 1 or more explodes and resets the generator and grants 50
            // experience.
            if (generator.destroyProgress.value >= 1)
            {
                generator.Explode();
                generator.ResetRepairingState();

                RewardsController.maniakGeneratorCount++;
                carrier.expStream.Send(50, false);
            }
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            Generator generator = (Generator)target;

            if (carrier.HasEffect<HolyWaterEffect>())
                return false;

            // Only repaired generators qualify, and HolyWaterEffect blocks this just like door
            // breaking.
            return base.CheckTarget(generator, checkDistance) && generator.repaired.value;
        }

        public override bool CheckDone(IMapObject target)
        {
            Generator generator = (Generator)target;
            // Done once the generator is no longer marked repaired.
            return base.CheckDone(target) && !generator.repaired.value;
        }

        override protected List<IMapObject> GetTargets()
        {
            return GameLogic.generators.ConvertAll<IMapObject>(val => val);
        }
    }

    /// <summary>
    /// Autocast knife throw that may slow and poison a survivor.
    /// </summary>
    public class ThrowKnife : BaseHitAutocast
    {
        /// <summary>
        /// Probability passed to RollWithChance when the hit resolves.
        /// </summary>
        public float chance;
        public float duration;
        /// <summary>
        /// Value passed to both SpeedModifyEffect and PoisonKnifeEffect.
        /// </summary>
        public float speed;

        public ThrowKnife(AbilityData data) : base(data)
        {
            // Autocast is on from construction; CheckCarrier refuses the ability whenever this
            // flag is false.
            isActiveAutocast = true;
        }

        public override bool interactable
        {
            get
            {
                return false;
            }
        }

        public override bool special
        {
            get
            {
                return true;
            }
        }

        public override bool active
        {
            get
            {
                 // Availability only needs the FavoriteCleaver skill to exist; readiness is
                 // checked in CheckCarrier.
                 return carrier.GetSkill<FavoriteCleaver>() != null;
            }
        }
        public override bool allowMovement
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Replaces BaseHitAutocast's empty Prepare with a throw animation and a knife projectile
        /// after half a second.
        /// </summary>
        override protected IEnumerator Prepare()
        {
            carrier.specialActionStream.Send("Throw");

            yield return new WaitForSeconds(0.5f);

            FlyingObject.Create("Knife", carrier, target, 18f, 0.1f, 0.4f, 0f);
        }

        protected override void HitResult()
        {
            // A failed roll leaves the target untouched, with no effects and no hit or damage
            // events.
            if (!GameLogic.random.RollWithChance(chance))
                return;

            PlayerObject player = (PlayerObject)target;

            // Both effects run for the same duration; the state names limit where each effect
            // applies.
            EffectProcessor.ApplyEffect(player, new SpeedModifyEffect(speed, "normal", "adrenaline", "wounded"), duration);
            EffectProcessor.ApplyEffect(player, new PoisonKnifeEffect(speed, "normal", "wounded"), duration);
            carrier.hitStream.Send(player);

            player.damageStream.Send(DamageType.Poison);
        }

        public override bool CheckCarrier(bool forUse = false)
        {
            if (!isActiveAutocast)
                return false;

            // The skill must pass AbilityProcessor.CheckSkill before the base carrier checks run.
            if (!AbilityProcessor.CheckSkill(carrier.GetSkill<FavoriteCleaver>()))
                return false;

            return base.CheckCarrier(forUse);
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            PlayerObject player = (PlayerObject)target;

            if (player.HasEffect<InvisibleSurvivalEffect>())
                return false;

            // Unlike Hit, only survivors in the Normal state can be knifed.
            return base.CheckTarget(player, checkDistance) && player.CheckState(PlayerState.Normal);
        }

        override protected List<IMapObject> GetTargets()
        {
            return GameLogic.survivors.ConvertAll<IMapObject>(val => val);
        }
    }

    /// <summary>
    /// Shows the map to the carrier for the ability's duration.
    /// </summary>
    public class ShowMap : BaseAbility
    {
        /// <summary>
        /// Distance handed to MapEffect.
        /// </summary>
        public float mapDistance;

        public ShowMap(AbilityData data) : base(data)
        {
        }

        public override bool interactable
        {
            get
            {
                return false;
            }
        }

        public override bool special
        {
            get
            {
                return true;
            }
        }

        public override bool allowMovement
        {
            get
            {
                return true;
            }
        }

        public override bool active
        {
            get
            {
                // Available through a valid BestialFlair skill or by holding a Map item.
                return AbilityProcessor.CheckSkill(carrier.GetSkill<BestialFlair>()) || carrier.GetItem<Map>() != null;
            }
        }

        protected override IEnumerator ProcessInner()
        {
            EffectProcessor.ApplyEffect(carrier, new MapEffect(mapDistance), duration);
            yield break;
        }

        /// <summary>
        /// Cancelling removes the map effect early instead of waiting for its duration to end.
        /// </summary>
        protected override void CancelInner()
        {
            EffectProcessor.RemoveEffect<MapEffect>(carrier);
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            // No target is involved, so every target and completion check passes.
            return true;
        }

        public override bool CheckDone(IMapObject target)
        {
            return true;
        }
    }

    /// <summary>
    /// Tracks a maniac on the carrier's minimap while a Compass is held.
    /// </summary>
    public class ShowManiac : BaseAbility
    {
        public ShowManiac(AbilityData data) : base(data)
        {
        }

        public override bool interactable
        {
            get
            {
                return false;
            }
        }

        public override bool special
        {
            get
            {
                return true;
            }
        }

        public override bool allowMovement
        {
            get
            {
                return true;
            }
        }

        public override bool active
        {
            get
            {
                return carrier.GetItem<Compass>() != null;
            }
        }

        protected override IEnumerator ProcessInner()
        {
            // The tracked maniac is whatever FirstMatch(null) returns from the maniacs list.
            PlayerObject maniac = GameLogic.maniacs.FirstMatch(null);

            MinimapNotification notification = new MinimapNotification();
            notification.minimapEvent = MinimapEvent.Door;
            notification.target = maniac;
            notification.time = duration;

            // The notification is sent once; the loop below keeps changing the same instance that
            // was passed to SendNotification.
            carrier.SendNotification(notification);

            float time = duration;
            float updateTime = 0.1f;
            // Updates every 0.1 seconds until the duration runs out; e.g. a duration of 3 gives
            // about 30 updates of position and distance.
            while (time > 0)
            {
                notification.position = maniac.GetPosition();
                // The label shows the current distance to the maniac rounded to whole units by the
                // F0 format.
                notification.text = string.Format("Маньяк ({0:F0} м.)", carrier.Distance(maniac));
                time -= updateTime;
                yield return new WaitForSeconds(updateTime);
            }
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            return true;
        }

        public override bool CheckDone(IMapObject target)
        {
            return true;
        }
    }
}
