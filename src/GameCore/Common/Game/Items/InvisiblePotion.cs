/*
 * Gives survivors an invisibility consumable that starts an InvisibilityEffect on its target for
 * the item's duration. Its validation cell is true only while that effect is inactive, so a second
 * use cannot overlap one already running. InvisiblePotionSmall and InvisiblePotion add only
 * constructors, so they share this behaviour and the invisibility cooldown group.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;
using ZergRush.ReactiveCore;

namespace GameCore.Common.Game.Items
{
    public class SurvivorInvisibleItem : BaseItem
    {

        public override bool OverridesTargetValidation
        {
            get { return true; }
        }

        public override ItemGroupTypes CooldownGroup
        {
            get { return ItemGroupTypes.Survivor_Invisibility; }
        }

        public float DistanceToManiac { get { return 5f; } }

        public SurvivorInvisibleItem(ItemData data) : base(data)
        {
        }

        protected override void ApplyInternal( PlayerObject target ){
            target.PlayerEffects.StartEffect<InvisibilityEffect>(duration);
        }

        protected override BaseItemAbility GetAbility(PlayerObject carrier) { return carrier.PlayerAbilities.GetAbility<UseInvisiblePotionAbility>(); }


        protected override ICell<bool> CreateTargetValidation(GameInstance target)
        {
            var pt = (PlayerObject) target;
            // Map negates the effect's active cell, so the result flips reactively as the effect
            // starts and ends.
            return pt.PlayerEffects.GetEffect<InvisibilityEffect>().active.Map(act=>!act);
        }

    }

    public class InvisiblePotionSmall : SurvivorInvisibleItem
    {
        public InvisiblePotionSmall(ItemData data) : base(data) {}
    }

    public class InvisiblePotion : SurvivorInvisibleItem
    {
        public InvisiblePotion(ItemData data) : base(data){}
    }
}
