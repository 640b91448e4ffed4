using System;
using System.Collections.Generic;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game
{
    public static class SpreadObjects
    {
        /// <summary>
        /// Picks amount of the objects, spread over the map rather than at random.
        /// </summary>
        public static List<T> InitObjectsSpreaded<T>(List<T> objects, int amount) where T : GameInstance
        {
            throw new NotImplementedException();
        }
    }
}
