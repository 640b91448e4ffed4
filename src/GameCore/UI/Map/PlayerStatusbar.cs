/*
 * Shows a player's username in red when their role differs from the default Role value and in
 * green otherwise. Init stores the player and enables the component; follow looks up the
 * UIFollowTarget on the same object once and caches it.
 */
namespace GameCore.UI.Map
{
    using GameCore.Common.Game.Controller;
    using Data;
    using GameCore.UI.Common.Gizmos;
    using UnityEngine;

    public class PlayerStatusbar : MonoBehaviour
    {
        public UILabel username;

        private PlayerObject player;
        private UIFollowTarget followValue;
        private UIFollowTarget follow
        {
            get
            {
                if (followValue == null)
                {
                    followValue = gameObject.GetComponent<UIFollowTarget>();
                }
                return followValue;
            }
        }

        public void Init(PlayerObject pl)
        {
            player = pl;
            this.enabled = true;

            username.text = player.playerData.username;
            username.color = player.playerData.role != default(Role) ?
                new Color(0.71f, 0.15f, 0.19f, 1f) : new Color(0.11f, 0.71f, 0.24f, 1f);
        }
    }
}
