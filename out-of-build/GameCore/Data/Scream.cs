/*
 * Holds one fear or pain scream by a player, with its chance and success flag, and builds a
 * minimap notification that describes it.
 */
namespace GameCore.Data
{
    public class Scream
    {
        public static string FEAR = "fear";
        public static string PAIN = "pain";

        public PlayerObject player;
        public string type;
        public float chance;
        public bool success;

        /// <summary>
        /// Builds a new notification on each read. Any type other than FEAR gives the torturing
        /// event and the pain text.
        /// </summary>
        public MinimapNotification notification
        {
            get
            {
                MinimapNotification notification = new MinimapNotification();
                notification.minimapEvent = type == FEAR? MinimapEvent.PlayerIsScared : MinimapEvent.PlayerIsTorturing;
                notification.target = player;
                notification.text = string.Format("{0} {1}", player.state.shortUsername, type == FEAR ? "кричит от страха" : "вопит от боли");
                return notification;
            }
        }

        public Scream(PlayerObject player, string type, float chance)
        {
            this.player = player;
            this.type = type;
            this.chance = chance;
        }
    }
}
