using GameCore.Data;

namespace GameCore.Common.Game
{
    public static class LevelDistances
    {
        /// <summary>
        /// The distance between the two players, kept up to date as they move.
        /// </summary>
        public static ICell<float> GetDistanceCell(PlayerObject from, PlayerObject to)
        {
            return from.position.Merge(to.position, (a, b) => a.Distance(b));
        }
    }
}
