/*
 * Each LateUpdate, copies the target controller's world position and sets yaw to the player's
 * movement rotation plus 90 degrees. It does nothing until the target, its player object and
 * movement all exist.
 */
using UnityEngine;

using GameCore.Common.Game.Controller;

namespace GameCore.Common.Game
{
    public class FollowPlayerController : MonoBehaviour
    {
        public MoveController target;

        private void LateUpdate()
        {
            if (target == null || target.playerObject == null || target.playerObject.PlayerMovement == null)
                return;

            transform.position = target.transform.position;

            Vector3 angles = transform.localEulerAngles;
            angles.y = target.playerObject.PlayerMovement.localRotation.value + 90;
            transform.localEulerAngles = angles;
        }
    }
}
