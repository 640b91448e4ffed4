/*
 * Makes a frightened survivor flee when the maniac is close. On each pass it tries one defensive
 * item and then paths away using the EscapeSimple path type. Start and stop use different
 * thresholds, which keeps the action from flickering on and off.
 */
using GameCore.Common.Game.AI.Actions.Common;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Movement;
using GameCore.Data;
using GameCore.Data.MapObjects;
namespace GameCore.Common.Game.AI.Actions.Survivor
{
    public class AI_FindSafePlace : AI_Move
    {
        /// <summary>
        /// This is the fear level needed to start. The finish test uses a lower bound of 0.4. With
        /// fear at 0.5, a running flight continues, but a new one cannot start.
        /// </summary>
        public float fearThreshold = 0.7f;
        
        public override string DebugName => "SafePlace";
        /// <summary>
        /// Distance is measured to maniacs[0]. The action ends at AI_FindSafePlaceDistance plus
        /// AI_FindSafePlaceDeltaToFinish. For example, with values 10 and 3, it starts within 10
        /// and stops at 13 or more.
        /// </summary>
        public override bool finished => base.finished || player.fear.value <= 0.4f || player.position.value.Distance(player.level.maniacs[0].position.value) >= controller.AI_FindSafePlaceDistance + controller.AI_FindSafePlaceDeltaToFinish;

        public override void Process()
        {
            // The items are tried in the order Grenade, HolyWater, EnergyDrink, InvisiblePotion.
            // The chain stops at the first UseItem that returns true.
            if (!this.UseItem<Grenade>())
                if (!this.UseItem<HolyWater>())
                    if (!this.UseItem<EnergyDrink>())
                        this.UseItem<InvisiblePotion>();
            
            base.Process();
            repathTime = 0.7f;
        }

        /// <summary>
        /// The path starts 0.25 ahead of the survivor and is built toward the maniac's position
        /// using PathType.EscapeSimple. A null pathfinding object passes a null astar.
        /// </summary>
        protected override void FindPath()
        {
            if (currentTarget == null) return;
            controller.Player.PlayerMovement.Input(
                player.PlayerMovement.pathfinder.ConstructPath(player.PlayerMovement.GetAheadPoint(0.25f), currentTarget.GetPosition(), PathType.EscapeSimple, player.level.pathfinding?.astar)
            );
        }

        /// <summary>
        /// The action is never chosen while EscapeLevelForce is set. Otherwise it needs the maniac
        /// within range and fear at or above fearThreshold.
        /// </summary>
        public override bool Check()
        {
            return !controller.EscapeLevelForce 
                   && player.position.value.Distance(player.level.maniacs[0].position.value) <= controller.AI_FindSafePlaceDistance 
                   && player.fear.value >= fearThreshold;
        }

        protected override GameInstance GetTarget()
        {
            return player.level.maniac;
        }
    }
}
