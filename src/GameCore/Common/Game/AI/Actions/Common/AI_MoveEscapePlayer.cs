/*
 * Allows player-targeted movement only while level power is on and a target exists.
 */
namespace GameCore.Common.Game.AI.Actions.Common
{
    public class AI_MoveEscapePlayer : AI_MovePlayer
    {
        public override bool Check()
        {
            return player.level.powerOn.value && GetTarget() != null;
        }
    }
}
