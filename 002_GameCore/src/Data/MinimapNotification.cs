using System;

namespace GameCore.Data
{
    /// <summary>
    /// An alert on a player's minimap (a scream, an explosion, a gate opening, ...): where it is,
    /// how long it shows after its delay, its text term, and the direction and distance from the
    /// player who sees it.
    /// </summary>
    // Rules: see 001_GameCore/src/GameCore/Data/MinimapNotification.cs:8 (the older version, on
    // IMapObject); port them onto this form.
    public class MinimapNotification
    {
        public MinimapEvent minimapEvent;
        public MinimapDistanceMode distanceMode;
        public ICell<Point> position;
        public string tag;

        /// <summary>
        /// The character the alert concerns (its voice lines), for screams.
        /// </summary>
        public int info;

        public float time;
        public float delay;

        /// <summary>
        /// The higher, the sooner it shows among the alerts.
        /// </summary>
        public int Priority
        {
            get { throw new NotImplementedException(); }
        }

        public ICell<float> GetDirectionCell(PlayerObject player)
        {
            throw new NotImplementedException();
        }

        public ICell<float> GetDistanceCell(PlayerObject player)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The distance band the minimap names (Map_message_&lt;band&gt;).
        /// </summary>
        public ICell<int> GetMinimapDistanceCell(PlayerObject player)
        {
            throw new NotImplementedException();
        }
    }
}
