/*
 * Opens a gate with the OpenGate ability, but only while the level's power is on. The power test
 * runs before base.Check.
 */
using GameCore.Common.Game.AI.Actions.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Common.Game.Abilities;

namespace GameCore.Common.Game.AI.Actions.Survivor
{
    public class AI_OpenDoor : AI_AbilityPath<OpenGate>
    {
        public override bool Check()
        {
            return player.level.powerOn.value && base.Check();
        }
    }
}
