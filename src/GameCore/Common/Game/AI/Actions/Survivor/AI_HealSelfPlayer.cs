/*
 * Self-heal action for a survivor. It is allowed only when the survivor is more than 10 units from
 * the maniac's spawn, and each Process call tries a HealItem.
 */
using GameCore.Common.Game.AI.Actions.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Items;

namespace GameCore.Common.Game.AI.Actions.Survivor
{
    public class AI_HealSelfPlayer : AI_AbilityPath<HealSelf>
    {
        public override string DebugName => "HealSelf";

        public override bool Check()
        {
            // CheckPosition runs first, so base.Check is skipped when the survivor is near the
            // spawn.
            return CheckPosition() && base.Check();
        }

        protected bool CheckPosition()
        {
            return player.level.maniacSpawn.position.Distance(controller.Player.GetPosition()) > 10f;
        }

        public override void Process()
        {
            this.UseItem<HealItem>();
        }
    }
}
