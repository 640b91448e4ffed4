using GameCore.Common.Game.Controller.AI;

namespace GameCore.Data
{
    public static class AIRoleExtensions
    {
        /// <summary>
        /// The role's name as a survivor bot's debug label shows it.
        /// </summary>
        public static string ToSurvDebug(this AIRole role)
        {
            return role.ToString("G");
        }
    }
}
