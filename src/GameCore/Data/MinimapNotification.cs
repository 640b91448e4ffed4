
namespace GameCore.Data
{
    /// <summary>
    /// An alert on a player's minimap (a scream, an explosion, a gate opening, ...): where it is,
    /// how long it shows after its delay, its text term, and the direction and distance from the
    /// player who sees it.
    /// </summary>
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
        /// Distances below NearDistance are band 0, below MiddleDistance band 1, beyond band 2.
        /// </summary>
        public const float NearDistance = 15f;
        public const float MiddleDistance = 30f;

        /// <summary>
        /// The higher, the sooner it shows among the alerts: the later events of MinimapEvent (a
        /// survivor's screams, an activation, an explosion) before the earlier ones (gates, doors).
        /// </summary>
        public int Priority
        {
            get { return (int) minimapEvent; }
        }

        /// <summary>
        /// The yaw from the player to the alert, kept up to date as the player moves.
        /// </summary>
        public ICell<float> GetDirectionCell(PlayerObject player)
        {
            return player.Position.Merge(position, (from, to) => from.Direction(to));
        }

        public ICell<float> GetDistanceCell(PlayerObject player)
        {
            return player.Position.Merge(position, (from, to) => from.Distance(to));
        }

        /// <summary>
        /// The distance band the minimap names (Map_message_&lt;band&gt;).
        /// </summary>
        public ICell<int> GetMinimapDistanceCell(PlayerObject player)
        {
            return GetDistanceCell(player).Map(distance => distance < NearDistance ? 0 : distance < MiddleDistance ? 1 : 2);
        }
    }
}
