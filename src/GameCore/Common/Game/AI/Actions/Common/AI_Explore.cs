/*
 * Explores by moving to a random point on the level, and uses at most one of three items each time
 * Process runs.
 */
using GameCore.Common.Game.AI;
using GameCore.Common.Game.AI.Actions;
using GameCore.Common.Game.AI.Actions.Common;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.AI.Actions.Common
{
    public class AI_Explore : AI_Move
    {
        protected override GameInstance GetTarget()
        {
            var point = controller.Player.level.GetRandomPoint();
            return MapPoint.Spawn(point);
        }

        /// <summary>
        /// The items are tried in a fixed order: AncientMask, then BrokenHeart, then DraculaCloak.
        /// A later item is tried only when the earlier UseItem call returns false.
        /// </summary>
        public override void Process()
        {
            if (!this.UseItem<AncientMask>())
                if (!this.UseItem<BrokenHeart>())
                    this.UseItem<DraculaCloak>();
        }
    }
}
