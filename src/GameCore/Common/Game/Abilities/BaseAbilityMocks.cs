/*
 * Defines the concrete item-use abilities for both sides. Maniac items build on
 * BaseManiacItemAbility and BaseManiacThrowItemAbility, and survivor items build directly on
 * BaseItemAbility or BaseThrowItemAbility. Each class picks an ItemGroupTypes value, and every
 * class here overrides or inherits ItemOverridesTargetValidation as true. Throw abilities choose
 * their targets from level.survivors or level.maniacs, and some of them set the target's
 * expectingBeStunned on the server inside OnTriggered. Shared state such as carrier, level,
 * isServer, _isSilent and UpdateGraph comes from the base classes.
 */
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Tools;
using GameCore.Data.MapObjects;
using GameCore.Common.Game.Items;

namespace GameCore.Common.Game.Abilities
{

    /// <summary>
    /// Base for maniac items that are not thrown; it only fixes target validation and silence.
    /// </summary>
    public abstract class BaseManiacItemAbility : BaseItemAbility
    {
        public BaseManiacItemAbility(short id) : base(id)
        {

        }

        public override bool ItemOverridesTargetValidation => true;

        /// <summary>
        /// Built once from carrier.GetPropertyAny&lt;ISilenceProperty&gt;() and cached in
        /// _isSilent, so every later read returns that same cell.
        /// </summary>
        public override ICell<bool> IsSilent
        {
            get { return _isSilent ?? (_isSilent = carrier.GetPropertyAny<ISilenceProperty>()); }
        }
    }
    /// <summary>
    /// Base for maniac throw items; it adds the same cached IsSilent cell and aims at survivors.
    /// </summary>
    public abstract class BaseManiacThrowItemAbility : BaseThrowItemAbility
    {
        public BaseManiacThrowItemAbility(short id) : base(id)
        {

        }

        public override bool ItemOverridesTargetValidation => true;

        public override ICell<bool> IsSilent
        {
            get { return _isSilent ?? (_isSilent = carrier.GetPropertyAny<ISilenceProperty>()); }
        }

        protected override List<GameInstance> CollectTargets()
        {
            // ConvertAll builds a new list on each call, keeping level.survivors order and
            // upcasting each entry to GameInstance.
            return level.survivors.ConvertAll(val => (GameInstance) val);
        }
    }

    public class UseStoneAbility : BaseManiacThrowItemAbility
    {
        public override ItemGroupTypes ItemGroup => ItemGroupTypes.Maniac_Stone;

        public UseStoneAbility(short id) : base(id)
        {
        }
    }

    public class UseThrowingKnifeAbility : BaseManiacThrowItemAbility
    {
        public override ItemGroupTypes ItemGroup => ItemGroupTypes.Maniac_Knife;

        public UseThrowingKnifeAbility(short id) : base(id)
        {
        }

        /// <summary>
        /// Calls the base first on every side, but only the server changes the stun flag.
        /// </summary>
        protected override void OnTriggered(GameInstance target)
        {
            base.OnTriggered(target);
            if(!isServer) return;
            // The cast assumes each target is a PlayerObject; any other GameInstance throws
            // InvalidCastException here.
            var player = (PlayerObject) target;
            // The knife stuns only a target already in PlayerState.Wounded; a healthy target is
            // hit without being flagged.
            if(player.state.value == PlayerState.Wounded)
                player.expectingBeStunned.value = true;
        }
    }

    public class UseSpearAbility : BaseManiacThrowItemAbility
    {
        public override ItemGroupTypes ItemGroup => ItemGroupTypes.Maniac_Spear;

        public UseSpearAbility(short id) : base(id)
        {
        }

        protected override void OnTriggered(GameInstance target)
        {
            base.OnTriggered(target);
            if(!isServer) return;
            var player = (PlayerObject) target;
            // Unlike the knife, the spear flags every hit target, whatever its state.
            player.expectingBeStunned.value = true;
        }
    }

    public class UseKeyAbility : BaseItemAbility
    {
        public UseKeyAbility(short id) : base(id)
        {
        }

        public override bool ItemOverridesTargetValidation => true;

        public override ItemGroupTypes ItemGroup => ItemGroupTypes.NoCooldown;

        /// <summary>
        /// Adds Locked to the carrier states this ability accepts, so a locked carrier can still
        /// use the key.
        /// </summary>
        protected override void SetAllowedStates()
        {
            carrierAllowedStates.Add(PlayerState.Locked);
        }
    }

    public class UseGrenadeAbility : BaseThrowItemAbility
    {
        public UseGrenadeAbility(short id) : base(id)
        {
        }

        public override bool ItemOverridesTargetValidation => true;

        public override ItemGroupTypes ItemGroup => ItemGroupTypes.Survivor_Grenade;
        /// <summary>
        /// Grenades explode, fly at speed 24 and need no prepare time.
        /// </summary>
        public override bool Explosion => true;

        public override float MissileSpeed => 24;

        public override float PrepareTime => 0;

        /// <summary>
        /// Grenade and holy water both target maniacs, in level.maniacs order.
        /// </summary>
        protected override List<GameInstance> CollectTargets()
        {
            return level.maniacs.ConvertAll(val => (GameInstance)val);
        }

        protected override void OnTriggered(GameInstance target)
        {
            base.OnTriggered(target);
            if(!isServer) return;
            var player = (PlayerObject) target;
            // A maniac whose GrenadeStunEffect is already active is not flagged again.
            if(!player.PlayerEffects.GrenadeStunEffect.active.value)
                player.expectingBeStunned.value = true;
        }

        protected override ICell<bool> Check_IsCarrierInValidState()
        {
            // Joins the base validity cell with carrier.expectingBeStunned in UpdateGraph. For
            // example, base true and willBeStunned true gives false, so a carrier about to be
            // stunned cannot throw.
            return base.Check_IsCarrierInValidState().MergeInGraph(
                UpdateGraph, carrier.expectingBeStunned, (valid, willBeStunned) => valid && !willBeStunned);
        }
    }

    public class UseHolyWaterAbility : BaseThrowItemAbility
    {
        public UseHolyWaterAbility(short id) : base(id)
        {
        }

        public override bool ItemOverridesTargetValidation => true;

        public override ItemGroupTypes ItemGroup => ItemGroupTypes.Survivor_HolyWater;

        /// <summary>
        /// Target status whose own validity check always returns an interned constant false cell.
        /// </summary>
        public  class UseHolyWaterAbilityTargetStatus : BaseItemAbilityTargetStatus
        {
            public UseHolyWaterAbilityTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph) : base(ability, target, parentGraph)
            {
            }

            protected override ICell<bool> Check_IsTargetValid()
            {
                return StaticCell<bool>.Intern(false);
            }
        }

        /// <summary>
        /// Every target of holy water gets the always-false status above, never the base one.
        /// </summary>
        protected override IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
        {
            return new UseHolyWaterAbilityTargetStatus(this, target, parentGraph);
        }

        public override float MissileSpeed => 24;

        public override float PrepareTime => 0;

        protected override List<GameInstance> CollectTargets()
        {
            return level.maniacs.ConvertAll(val => (GameInstance)val);
        }
    }

    public class UseEnergyDrinkAbility : BaseItemAbility
    {
        /// <summary>
        /// Energy drink, compass, heal, unlock and repair items set willTurnOffInvisibility to
        /// false; the invisibility potion keeps the base value.
        /// </summary>
        public override bool willTurnOffInvisibility => false;

        public UseEnergyDrinkAbility(short id) : base(id)
        {
        }

        public override bool ItemOverridesTargetValidation => true;

        public override ItemGroupTypes ItemGroup => ItemGroupTypes.Survivor_Stimulator;
    }

    public class UseInvisiblePotionAbility : BaseItemAbility
    {
        public UseInvisiblePotionAbility(short id) : base(id)
        {
        }

        public override bool ItemOverridesTargetValidation => true;

        public override ItemGroupTypes ItemGroup => ItemGroupTypes.Survivor_Invisibility;

        /// <summary>
        /// Not an iterator, so the flag is set as soon as ProcessInner is called, before the base
        /// enumerator runs its first step.
        /// </summary>
        protected override System.Collections.IEnumerator ProcessInner()
        {
            carrier.PlayerProperties.expectingInvisibility = true;
            return base.ProcessInner();
        }

        protected override void CancelInner()
        {
            // Base cancellation runs first, and the flag is cleared afterwards, undoing the set in
            // ProcessInner.
            base.CancelInner();
            carrier.PlayerProperties.expectingInvisibility = false;
        }
    }

    /// <summary>
    /// Plain survivor item: only its item group and invisibility behaviour differ from the base.
    /// </summary>
    public class UseSurvivorCompassAbility : BaseItemAbility
    {
        public override bool willTurnOffInvisibility => false;

        public UseSurvivorCompassAbility(short id) : base(id)
        {
        }

        public override bool ItemOverridesTargetValidation => true;

        public override ItemGroupTypes ItemGroup => ItemGroupTypes.Survivor_Compass;
    }

    /// <summary>
    /// Same pattern as the compass, under the Survivor_HealItem group.
    /// </summary>
    public class UseHealItemAbility : BaseItemAbility
    {
        public override bool willTurnOffInvisibility => false;

        public UseHealItemAbility(short id) : base(id)
        {
        }

        public override bool ItemOverridesTargetValidation => true;

        public override ItemGroupTypes ItemGroup => ItemGroupTypes.Survivor_HealItem;
    }

    /// <summary>
    /// Same pattern as the compass, under the Survivor_UnlockItem group.
    /// </summary>
    public class UseUnlockItemAbility : BaseItemAbility
    {
        public override bool willTurnOffInvisibility => false;

        public UseUnlockItemAbility(short id) : base(id)
        {
        }

        public override bool ItemOverridesTargetValidation => true;

        public override ItemGroupTypes ItemGroup => ItemGroupTypes.Survivor_UnlockItem;
    }

    /// <summary>
    /// Same pattern as the compass, under the Survivor_RepairItem group.
    /// </summary>
    public class UseRepairItemAbility : BaseItemAbility
    {
        public override bool willTurnOffInvisibility => false;

        public UseRepairItemAbility(short id) : base(id)
        {
        }

        public override bool ItemOverridesTargetValidation => true;

        public override ItemGroupTypes ItemGroup => ItemGroupTypes.Survivor_RepairItem;
    }

}
