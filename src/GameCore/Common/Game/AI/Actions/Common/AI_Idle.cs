/*
 * Reports itself as finished at once and opts out of the idle check, so it never holds the AI for
 * more than one pass.
 */
using GameCore.Common.Game.AI;
using GameCore.Common.Game.AI.Actions;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.AI.Actions.Common
{
    public class AI_Idle : AIBaseAction
    {
        public override bool IgnoreIdleCheck => true;
        public override bool finished => true;
    }
}
