using UnityEngine;
using GameCore.Data.MapObjects;
using GameCore.Common.Game.Items;
using GameCore.Settings;
using GameCore.Server.Game;
using GameCore.Common.Game.FloydMap;
using GameCore.Common.Game.Controller.Generator;
using GameCore.Data.Config;
using GameCore.Common.Game;
using GameCore.Prefabs;
using GameCore.UI.Map;

namespace GameCore.Data
{
    /// <summary>
    /// Per-level scene settings: state timings, step tracking, loot view, door opening time and
    /// death time.
    /// </summary>
    public class LevelData : MonoBehaviour {
        /// <summary>
        /// Состояния игрока и их множители на время состояния
        /// </summary>
        public StatesList states;
        
        /// <summary>
        /// Поведение карты, следующей за игроком
        /// </summary>
        public FollowPlayerController FollowPlayer;
        
        /// <summary>
        /// Добавление предметов под ногами при перемещении игрока
        /// </summary>
        public Steps steps;
        
        /// <summary>
        /// Компонент управления состоянием карты лута
        /// </summary>
        public DropView drop;
        
        /// <summary>
        /// Время на открытие двери в состоянии открытия
        /// </summary>
        public float doorOpenTime;
        
        /// <summary>
        /// Время состояния "Mertv"
        /// </summary>
        public float deathTime;
    }
}
