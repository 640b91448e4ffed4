/*
 * Per-state movement speed and duration settings, collected from child StateConfig components at
 * Start into a dictionary keyed by the state's integer value; two children with the same state
 * make ToDictionary throw.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace GameCore.Data.Config
{
    public class StateConfig : MonoBehaviour
    {
        // Состояние игрока
        public PlayerState state;

        // Скорость движения игрока в этом режиме
        public float speed;
        
        // Длительность состояния
        public float duration;
    }
    
    public class StatesList : MonoBehaviour
    {
        [HideInInspector]
        public Dictionary<int, StateConfig> states;

        void Start ()
        {
            states = GetComponentsInChildren<StateConfig>().ToDictionary(val => (int)val.state);
        }
    }
}
