/*
 * On each physics step, reads the first touch or the held left mouse button. Presses that start on
 * UI are ignored. Otherwise the screen point is raycast onto the Floor and Objects layers, and the
 * hit is converted to 2D and sent as a movement target.
 */
using GameCore.Common.Game.Controller;
using GameCore.Data;
using GameCore.Tools;
using UnityEngine;
using System.Linq;

namespace GameCore.Common.Game
{
    public class InputController : MonoBehaviour
    {
        private MoveController controller;

        /// <summary>
        /// Latched for the rest of a press; cleared only when every touch or the mouse button is
        /// released.
        /// </summary>
        private bool ignoreInputs;
        private bool continuous;

        void Awake()
        {
            controller = GetComponent<MoveController>();
        }

        void FixedUpdate()
        {
            if (Input.touchSupported)
                TouchInput();
            else
                MouseInput();
        }

        void TouchInput()
        {
            if (!Input.touches.Any())
            {
                ignoreInputs = false;
                continuous = false;
                return;
            }

            if (ignoreInputs)
                return;

            // Only the first touch is used, so multi-touch does not give extra targets.
            Touch touch = Input.touches.First();

            Check(touch.position);
        }

        void MouseInput()
        {
            if (!Input.GetMouseButton(0))
            {
                ignoreInputs = false;
                continuous = false;
                return;
            }

            if (ignoreInputs)
                return;

            Check(Input.mousePosition);
        }

        void Check(Vector3 input)
        {
            // A press that hits UI is ignored until release, even if it is later dragged off the
            // UI.
            if (UICamera.Raycast(input))
            {
                ignoreInputs = true;
                return;
            }

            Ray ray = Camera.main.ScreenPointToRay(input);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask.GetMask("Floor", "Objects")))
            {
                Point position = GeomUtils.ConvertTopDownTo2D(hit.point);
                
                bool result = controller.playerObject.PlayerMovement.Input(position);
                
                continuous = true;
                
                // A rejected target is retried on each later step while the press is held. An
                // accepted one ends input for this press.
                if (result)
                    ignoreInputs = true;
            }
        }
    }
}
