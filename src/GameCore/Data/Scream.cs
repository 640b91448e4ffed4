using System.Collections.Generic;

namespace GameCore.Data
{
    /// <summary>
    /// A survivor's scream of fear or pain at a point, sent on its screamStream; screams are pooled
    /// (Create takes one, Return gives it back once handled).
    /// </summary>
    public class Scream
    {
        private static readonly Stack<Scream> Pool = new Stack<Scream>();

        public PlayerObject player;
        public ScreamType type;
        public Point position;

        public static Scream Create(PlayerObject player, ScreamType type, Point position)
        {
            Scream scream;
            lock (Pool) scream = Pool.Count > 0 ? Pool.Pop() : new Scream();
            scream.player = player;
            scream.type = type;
            scream.position = position;
            return scream;
        }

        public void Return()
        {
            player = null;
            lock (Pool) Pool.Push(this);
        }

        /// <summary>
        /// The minimap alert the scream raises where it was heard, with the screamer's character
        /// (its voice); a new one on every read.
        /// </summary>
        public MinimapNotification notification
        {
            get
            {
                return new MinimapNotification
                {
                    minimapEvent = type == ScreamType.Fear ? MinimapEvent.PlayerIsScared : MinimapEvent.PlayerIsTorturing,
                    distanceMode = MinimapDistanceMode.MinimapDistance,
                    position = new StaticCell<Point>(position),
                    tag = type == ScreamType.Fear ? "Map_message_survivorScreamFear" : "Map_message_survivorScreamPain",
                    info = player != null && player.playerData != null ? player.playerData.characterId : 0
                };
            }
        }
    }
}
