/*
 * Builds an AI action by reflection, joining the Actions namespace with the action's Class and
 * Target strings.
 */
namespace GameCore.Common.Game.Controller.AI
{
	using Actions;

	using GameCore.Data;
	using GameCore.Tools;

	public static class AIActionFactory
	{
		public static AIBaseAction CreateAction(CharactersStorage.AIAction action)
		{
			// For example, Class "A" and Target "B" give
			// "GameCore.Common.Game.Controller.AI.Actions.AB".
			var aiAction = ReflectionUtil.Instantiate<AIBaseAction>(
				string.Format("{0}.{1}{2}", "GameCore.Common.Game.Controller.AI.Actions", action.Class, action.Target));

			return aiAction;
		}
	}
}
