/*
 * Creates a screen button that follows a dropped item's view and, when clicked, sends the drop's
 * position as movement input to the local character. Init instantiates the "ObjectMoveToButton"
 * prefab under the status bar anchor, gives it the drop data and view, and makes it follow the
 * view's transform.
 */
namespace GameCore.UI.Map
{
    using System;
    using GameCore.Common.AudioSystem;
    using GameCore.Common.Game.Controller;
    using Data;
    using UnityEngine;

    public class GoToButton : MonoBehaviour
    {
        public static MoveController controller;
        [NonSerialized]
        public DropObject drop;
        [NonSerialized]
        public DropView dropView;
        private float lastTime;

        void OnClick()
        {
            if (drop == null) { return; }
            
            AudioManager.Play("menu_click");

            MoveController mc = LevelController.instance.characterController;
            mc.playerObject.PlayerMovement.Input(drop.position.value);
        }

        void Update()
        {
            // Removes the button once either reference is null; for the DropView this also covers
            // a destroyed component, which Unity reports as null.
            if (drop == null || dropView == null)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
        }
        public static void Init(DropObject d, DropView dv)
        {
            Transform p = PlayerStatusbarManager.inst.anchor;
            var g = GameCore.UI.Prefab.PrefabObject.InstantiatePrefab("ObjectMoveToButton", p);
            g.GetComponent<GoToButton>().drop = d;
            g.GetComponent<GoToButton>().dropView = dv;
            g.GetComponent<GameCore.UI.Common.Gizmos.UIFollowTarget>().target = dv.transform;
            g.GetComponent<GameCore.UI.Common.Gizmos.UIFollowTarget>().enabled = true;
            g.SetActiveSafe(true);
        }
    }
}
