/*
 * Gives survivors a compass item that starts a ShowManiacEffect on its target for the item's
 * duration. Target validation maps that effect's active cell to its negation, so the compass can
 * be used only while the effect is not already running.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;
using ZergRush.ReactiveCore;

namespace GameCore.Common.Game.Items
{
    public class SurvivorCompass : BaseItem
    {

        public  override bool OverridesTargetValidation {
            get { return true; }
        }

        public override ItemGroupTypes CooldownGroup
        {
            get { return ItemGroupTypes.Survivor_Compass; }
        }

        public SurvivorCompass(ItemData data) : base(data){}

        protected override void ApplyInternal(PlayerObject target)
        {
            target.PlayerEffects.StartEffect<ShowManiacEffect>(duration);
        }

        protected override BaseItemAbility GetAbility(PlayerObject carrier) { return carrier.PlayerAbilities.GetAbility<UseSurvivorCompassAbility>(); }


        protected override ICell<bool> CreateTargetValidation(GameInstance target)
        {
            // The cast requires a PlayerObject; any other GameInstance throws InvalidCastException
            // here.
            var pt = (PlayerObject) target;
            return pt.PlayerEffects.GetEffect<ShowManiacEffect>().active.Map(act => !act);
        }
    }
}
