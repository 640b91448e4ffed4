/*
 * Holds a roof object, a Show or Hide action chosen per instance, and a 40-element raycast hit
 * buffer shared by every instance.
 */
using UnityEngine;

namespace GameCore.Common.Game.Objects
{
    public class RoofController : MonoBehaviour
    {
        public GameObject Roof;
        public RoofActions Action;
        public enum RoofActions : int { Show = 0, Hide }

        static RaycastHit[] hits = new RaycastHit[40];

        void OnTriggerEnter(Collider other)
        {

        }

        public static void UpdateRoofStates(GameObject[] roofs)
        {
        }
    }
}
