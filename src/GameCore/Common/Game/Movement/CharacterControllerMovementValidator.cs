/*
 * Checks a requested 2D move against physics by moving the player's CharacterController, measuring
 * how far it really went, and then restoring the controller's local position. That displacement is
 * added to the controller's parent only when asked, so callers can probe a move without committing
 * it. Both overloads return the actual displacement in 2D.
 */
using GameCore.Data.MapObjects;
using GameCore.Data;
using GameCore.Tools;
using UnityEngine;
using GameCore.Common.Game.Controller;

namespace GameCore.Common.Game.Movement
{
    public class CharacterControllerMovementValidator : IMovementValidator
    {
        public Point ValidateMovement(PlayerObject player, Point movement, float deltaTime, bool apply)
        {
            var controller = (CharacterController)Level.PhysicsControllers[player.instanceId];  
            var oldPos = controller.transform.localPosition;
            var oldPos2 = controller.transform.position;

            // Adds an upward stepOffset and gravity, both scaled by deltaTime. With stepOffset
            // 0.3, gravity -9.81 and deltaTime 0.02, the vertical part is (0.3 − 9.81) × 0.02 ≈
            // −0.19.
            var vectorMovement = movement.Convert2DToTopDown() + (Vector3.up * controller.stepOffset + Physics.gravity) * deltaTime;
            controller.Move(vectorMovement);

            var frameMovement = controller.transform.position - oldPos2;

            // Undoes the probe move, so only the parent carries the character's position.
            controller.transform.localPosition = oldPos;

            if (apply)
            {
                controller.transform.parent.position += frameMovement;
            }
            
            return frameMovement.ConvertTopDownTo2D();
        }

        /// <summary>
        /// On the first call, finds the controller through the player's MoveController and its
        /// current view, then caches it in controllerRef for later calls. Offline simulation always
        /// applies the move.
        /// </summary>
        public Point ValidateMovement(PlayerObject player, Point movement, float deltaTime, bool apply, ref object controllerRef)
        {
            CharacterController controller;
            MoveController ctrl;
            if (controllerRef == null)
            {                
                ctrl = LevelController.GetMoveController(player.instanceId);
                controller = ctrl.ViewsController.CurrentView.CharacterController;
                controllerRef = controller;
            }
            else
            {
                controller = (CharacterController) controllerRef;
            }
            var oldPos = controller.transform.localPosition;
            var oldPos2 = controller.transform.position;

            var vectorMovement = movement.Convert2DToTopDown() + (Vector3.up * controller.stepOffset + Physics.gravity) * deltaTime;
            controller.Move(vectorMovement);

            var frameMovement = controller.transform.position - oldPos2;

            controller.transform.localPosition = oldPos;

            if (apply || Config.IsOfflineSimulation)
            {
                controller.transform.parent.position += frameMovement;
            }

            return frameMovement.ConvertTopDownTo2D();
        }
    }
}
