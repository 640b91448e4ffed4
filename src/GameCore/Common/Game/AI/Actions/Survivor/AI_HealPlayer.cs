/*
 * Heals another player through the Heal ability path. Each Process call only tries to use a
 * HealItem.
 */
using GameCore.Common.Game.AI.Actions.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Items;

namespace GameCore.Common.Game.AI.Actions.Survivor
{
    public class AI_HealPlayer : AI_AbilityPath<global::GameCore.Common.Game.Abilities.Heal>
    {
        public override string DebugName => "Heal";

        public override void Process()
        {
            this.UseItem<HealItem>();
        }
    }
}
