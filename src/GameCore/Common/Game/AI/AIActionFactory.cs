/*
 * Creates an action by reflection, joining the entry's Class and Target with no separator under
 * the Actions namespace.
 */
using GameCore.Tools;
using GameCore.Common.Game.AI.Actions;
using GameCore.Data;

namespace GameCore.Common.Game.AI
{
    public static class AIActionFactory
    {
        public static AIBaseAction CreateAction(GameDataStorage.AIAction action)
        {
            return ReflectionUtil.Instantiate<AIBaseAction>($"GameCore.Common.Game.AI.Actions.{action.Class}{action.Target}");
        }
    }
}
