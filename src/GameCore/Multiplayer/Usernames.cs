/*
 * Holds an inspector-set array of names, exposed through a static Instance that Awake assigns.
 */
using UnityEngine;

namespace GameCore.Multiplayer
{
    public class Usernames : MonoBehaviour
    {
        public static Usernames Instance;

        public string[] names;

        private void Awake()
        {
            Instance = this;
        }
    }
}
