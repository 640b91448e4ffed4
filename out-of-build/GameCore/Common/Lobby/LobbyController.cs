using System.Collections.Generic;
using GameCore.Tools;
using UnityEngine;
using GameCore.Settings;
using GameCore.Data;
using Pathfinding.Serialization.JsonFx;
using GameCore.UI.StatsWindow;
using GameCore.UI.DialogMessageWindow;
using GameCore.UI.Lobby;


namespace GameCore.Common.Lobby
{
    /// <summary>
    /// Обработчик экрана выбора игроков.
    /// </summary>
    public class LobbyController
    {
        /// <summary>
        /// Текущий игрок.
        /// </summary>
        public static UserData currentUser;
        
        /// <summary>
        /// Всего занятых слотов.
        /// </summary>
        public static int capacity { get; private set; }
        
        /// <summary>
        /// Занятых слотов поселян.
        /// </summary>
        public static int survivors { get; private set; }
        
        /// <summary>
        /// Занятых слотов маньяков.
        /// </summary>
        public static int maniacs { get; private set; }
        
        /// <summary>
        /// Сообщения от View.
        /// </summary>
        /// <param name="action">Тип сообщения.</param>
        /// <param name="parameters">Объекты для передачи во View.</param>
        public static void Output(ActionManager.LobbyAction action, params object[] parameters)
        {
            switch (action)
            {
                // Подложить в структуру данные об игроках
                case ActionManager.LobbyAction.Update:
                    // parameters must be the user list, then the survivor slot count, then the
                    // maniac slot count, in that order. Any other types make the casts throw.
                    users = (List<UserData>)parameters[0];
                    survivors = (int)parameters[1];
                    maniacs = (int)parameters[2];
                    // capacity is always the sum of the two slot counts, e.g. 4 survivors plus 1
                    // maniac gives 5.
                    capacity = survivors + maniacs;

                    break;
                
                default:
                    break;
            }
        }

        /// <summary>
        /// Данные игроков.
        /// </summary>
        public static List<UserData> users = new List<UserData>();
    }
}
