/*
 * Moves this transform toward a MoveController each LateUpdate and, when rotate is set, eases its
 * yaw toward the player's movement rotation.
 */
using GameCore.Common.Game.Controller;
using UnityEngine;

namespace GameCore.Tools.CameraFollow
{
    [AddComponentMenu("Camera Control/Smooth Follow")]
    public class SmoothFollow : MonoBehaviour
    {
        public MoveController target;

        public bool rotate;

        public float moveDamping = 10f;
        public float rotationDamping = 0.2f;

        public void SetStartPosition()
        {
            this.transform.position = target.transform.position;
        }

        void LateUpdate()
        {
            if (target == null || target.playerObject == null || (target.playerObject.PlayerMovement == null))
                return;

            var oldPos = transform.position;
            var newPos = target.transform.position;
            // Covers moveDamping × deltaTime of the remaining distance per frame, so 10 and 0.02 s
            // move it 20% closer.
            transform.position = Vector3.Lerp(oldPos, newPos, moveDamping * Time.deltaTime);

            if (!rotate) return;

            var oldRot = transform.localEulerAngles;
            // Uses the player rotation plus 90 degrees; LerpAngle turns the shorter way around.
            var newRot = target.playerObject.PlayerMovement.localRotation.value + 90;
            oldRot.y = Mathf.LerpAngle(oldRot.y, newRot, rotationDamping * Time.deltaTime);
            transform.localEulerAngles = oldRot;
        }
    }
}
