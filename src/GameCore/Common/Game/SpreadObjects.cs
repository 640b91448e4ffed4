using System;
using System.Collections.Generic;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game
{
    public static class SpreadObjects
    {
        /// <summary>
        /// Picks amount of the objects, spread over the map rather than at random: the first at
        /// random, then each time the one farthest from those already picked (by the distance to
        /// the nearest of them).
        /// </summary>
        public static List<T> InitObjectsSpreaded<T>(List<T> objects, int amount) where T : GameInstance
        {
            var left = new List<T>(objects);
            var picked = new List<T>();
            if (amount <= 0 || left.Count == 0) return picked;

            var first = left.Random();
            picked.Add(first);
            left.Remove(first);

            while (picked.Count < amount && left.Count > 0)
            {
                T best = null;
                var bestDistance = float.NegativeInfinity;
                foreach (var candidate in left)
                {
                    var nearest = float.PositiveInfinity;
                    foreach (var chosen in picked)
                        nearest = Math.Min(nearest, candidate.Distance(chosen));
                    if (nearest <= bestDistance) continue;
                    bestDistance = nearest;
                    best = candidate;
                }
                picked.Add(best);
                left.Remove(best);
            }

            return picked;
        }
    }
}
