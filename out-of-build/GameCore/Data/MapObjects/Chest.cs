using UnityEngine;
using GameCore.Common.Game.Items;

namespace GameCore.Data.MapObjects
{
    /// <summary>
    /// Сундук
    /// </summary>
    public class Chest : MapObject
    {
        /// <summary>
        /// Опустошен ли сундук
        /// </summary>
        public bool opened { get { return unlockProgress.value >= 1; } }

        /// <summary>
        /// Прогресс взлома сундука
        /// </summary>
        public FloatCell unlockProgress = new FloatCell();

        /// <summary>
        /// Предмет/Ничего в сундуке
        /// </summary>
        public BaseItem item;

        /// <summary>
        /// Количество монет в сундуке
        /// </summary>
        public int gold;
        
        /// <summary>
        /// Количество сердец в сундуке
        /// </summary>
        public int heart;

        /// <summary>
        /// Returns the unlock progress from 0 to 1. At 1 or more, opened reports the chest as
        /// emptied.
        /// </summary>
        public override float GetState()
        {
            return unlockProgress.value;
        }

        /// <summary>
        /// Always returns Point.Empty, so no position offset is given for the player.
        /// </summary>
        public override Point GetAnchor(PlayerObject player){
            return Point.Empty;
        }
    }
}
