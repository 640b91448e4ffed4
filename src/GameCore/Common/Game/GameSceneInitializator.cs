/*
 * Static Ready flag that is true from this scene object's Start until it is destroyed.
 */
using UnityEngine;

namespace GameCore.Common.Game
{
    public class GameSceneInitializator : MonoBehaviour
    {
        public static bool Ready { get; private set; }

        void Start()
        {
            Ready = true;
        }

        public void OnDestroy()
        {
            Ready = false;
        }
    }
}
