/*
 * Maniac throw item in the spear cooldown group: a hit both wounds and stuns the target, adding
 * each effect only if it is not already active. Players can be targeted only while in the Normal,
 * Adrenaline or Wounded state, and the item works through the carrier's UseSpearAbility.
 */
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using ZergRush.ReactiveUI;

namespace GameCore.Common.Game.Items
{
    public class Spear : ManiacThrowItem
    {
        public override ItemGroupTypes CooldownGroup
        {
            get { return ItemGroupTypes.Maniac_Spear; }
        }


        public Spear(ItemData data) : base(data)
        {
        }


        protected override void ApplyInternal(PlayerObject target)
        {
            // The two checks are independent, so a target who is already wounded is still stunned
            // by the same hit.
            if (!target.PlayerEffects.HasEffect<WoundedEffect>())
                target.PlayerEffects.StartEffect<WoundedEffect>();
            if (!target.PlayerEffects.HasEffect<StunnedEffect>())	//тут больше одного эффекта
                target.PlayerEffects.StartEffect<StunnedEffect>();
        }


        protected override ICell<bool> CreateTargetValidation(GameInstance target)
        {
            PlayerObject player = (PlayerObject)target;
            // Maps the player's reactive state cell, so whether the target is valid changes
            // whenever their state changes.
            return player.state.Map(state => state == PlayerState.Normal || state == PlayerState.Adrenaline || state == PlayerState.Wounded);
        }
        

        protected override BaseItemAbility GetAbility(PlayerObject carrier)
        {
            return carrier.PlayerAbilities.GetAbility<UseSpearAbility>(false);
        }
    }
}
