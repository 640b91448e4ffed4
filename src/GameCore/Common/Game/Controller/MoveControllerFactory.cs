/*
 * Attaches a movement controller component to a character and returns it. For the local player the
 * type follows the control setting: touch or joystick. For other characters, or for any other
 * setting, a remote controller is used. Each frame the joystick controller turns the stick offset
 * into a short step target, rotated by the camera's yaw. When the stick is idle it turns the
 * player toward its ability target or ends path following, and it walks survivors out through a
 * gate's exit. The touch controller leaves input to an added InputController, and all three
 * controllers finish with the base Update.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Movement;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Enums;
using GameCore.UI.Map;
using UnityEngine;

namespace GameCore.Common.Game.Controller
{
    public class MoveControllerFactory
    {
        /// <summary>
        /// The component is added to the character before it is returned. An unhandled control type
        /// breaks out of the switch and falls through to the remote controller.
        /// </summary>
        public static MoveController Create(GameObject character, bool isMe)
        {
            if (isMe)
                switch (SettingsController.instance.controlType)
                {
                    case ControlType.Touch:
                        return character.AddComponent<Player.PlayerTouchController>();
                    case ControlType.Joystick:
                        return character.AddComponent<Player.PlayerJoystickController>();
                    default:
                        break;
                }
            return character.AddComponent<Remote.RemoteController>();
        }
    }
}

namespace GameCore.Common.Game.Controller.Player
{
    public class PlayerJoystickController : MoveController
    {
        private UIJoyStick joystick;
        /// <summary>
        /// True while the bound speed is above zero; set only by the binding in AfterInit.
        /// </summary>
        private bool _active;

        /// <summary>
        /// Used as the rate passed to Point.Lerp, multiplied by Time.deltaTime: at 60 fps that is 8
        /// × 0.0167 ≈ 0.13 per frame.
        /// </summary>
        private float lerp = 8f;

        protected override void AfterInit()
        {
            this.joystick = UIMap.inst.joystick;
            joystick.SetActiveSafe(true);

            GoToButton.controller = this;

            playerObject.speed.Bind(val => { _active = val > 0; });
            
            // Survivors are walked out automatically: each time they end up behind a gate,
            // movement is sent to that gate's exit.
            if (playerObject.playerData.role == Role.Survivor)
            {
                playerObject.IsBehindGates
                    .ListenUpdates(gate =>
                    {
                        // A null update means the player is no longer behind a gate, so there is
                        // no exit to walk to.
                        if (gate == null)
                            return;

                        playerObject.PlayerMovement.Input(gate.Exit.GetPosition());
                    })
                    .AddTo(playerObject.tails);
            }
        }

        protected override void Update()
        {
            // Returning here also skips base.Update, so nothing moves until a view is shown.
            if (ViewsController == null || ViewsController.CurrentView == null)
                return;

            // While the start countdown runs, neither joystick input nor base.Update is processed.
            if(playerObject.startTimer.value > 0)
                return;

            bool stillMoving = playerObject.PlayerMovement.StillMoving;
            Vector2 touchPosition = joystick.GetTouchPosition;
            bool isBehindGates = playerObject.IsBehindGates.value != null;

            // Stick input counts only when not behind gates, and it cancels the current ability
            // first.
            if (!isBehindGates && touchPosition.sqrMagnitude > 0f)
            {
                LevelController.me.PlayerAbilities.TryCancelCurrentAbilityFromJoystick();
                LevelController.me.PlayerMovement.MovingInput = true;
            }
            else
                LevelController.me.PlayerMovement.MovingInput = false;

            if (!playerObject.isRecovering && _active && !isBehindGates)
            {
                Point currentPosition = playerObject.PlayerMovement.localPosition.value;

                if (touchPosition.sqrMagnitude > 0f)
                {
                    float rotation = LevelController.instance.cameraController.dynamicCamera.transform.eulerAngles.y;
                    // The stick's y is negated and the vector is rotated by the camera's y angle,
                    // so stick directions follow the camera's view.
                    Point inputDirection = new Point(touchPosition.x, -touchPosition.y).Rotate(rotation);

                    // Starting from rest snaps straight to the stick direction. While already
                    // moving, it blends from the current facing to smooth turns.
                    Point direction = stillMoving ? Point.Lerp(Point.FromAngle(playerObject.PlayerMovement.localRotation.value),
                        inputDirection, lerp * Time.deltaTime) : inputDirection;

                    playerObject.PlayerMovement.StopMovement(StopReason.Input);

                    // The target is one direction vector ahead of the current position and is
                    // replaced every frame, after the previous movement is stopped.
                    playerObject.PlayerMovement.SetFinalTarget(currentPosition + direction);
                    playerObject.PlayerMovement.SetRotation((short)direction.Direction());
                }
                else if (playerObject.PlayerAbilities.CurrentAbility.value != null && playerObject.PlayerAbilities.CurrentAbilityState.value != PlayerAbilities.AbilityStates.Attack)
                {
                    // This is reached with the stick idle and an ability chosen but not attacking.
                    // Movement stops, and the player faces the target unless the target is null or
                    // itself.
                    playerObject.PlayerMovement.StopMovement(StopReason.Ability);

                    GameInstance target = playerObject.PlayerAbilities.CurrentAbilityTarget.value;

                    if (target != null && target != playerObject)
                    {
                        float direction = currentPosition.Direction(target.GetPosition());

                        playerObject.PlayerMovement.SetRotation((short)direction);
                    }
                }

                // Releasing the stick ends any path being followed, unless an attack is in
                // progress.
                if (touchPosition.sqrMagnitude == 0.0f && playerObject.PlayerAbilities.CurrentAbilityState.value != PlayerAbilities.AbilityStates.Attack)
                {
                    if(playerObject.PlayerMovement.followingPath)
                        playerObject.PlayerMovement.StopMovement(StopReason.Default);
                }
            }

            base.Update();
        }

        /// <summary>
        /// Hides the shared UI joystick when this controller goes away.
        /// </summary>
        void OnDestroy()
        {
            joystick.SetActiveSafe(false);
            joystick = null;
        }
    }

    public class PlayerTouchController : MoveController
    {
        protected override void AfterInit()
        {
            // Touch control gets its movement targets from the InputController added to the same
            // object.
            this.gameObject.AddComponent<InputController>();
        }

        protected override void Update()
        {
            if (ViewsController == null || ViewsController.CurrentView == null)
                return;

            base.Update();
        }
    }
}

namespace GameCore.Common.Game.Controller.Remote
{
    public class RemoteController : MoveController
    {
        /// <summary>
        /// Remote characters add no input source here.
        /// </summary>
        protected override void AfterInit()
        {
        }
    }
}
