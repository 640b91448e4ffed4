/*
 * Keeps a static trail of visited game states for going back. UpdateState clears the trail on
 * MainMenu and otherwise cuts it back to an earlier visit of the same state, so no state appears
 * twice in it. GetLastState then reads the trail backward.
 */
using System.Collections.Generic;
using GameCore.Data;
using UnityEngine;

namespace GameCore.Common
{
    public class StateHistory : MonoBehaviour
    {
        static List<StateMachine.GameState> state_history = new List<StateMachine.GameState>();
        
        public static void UpdateState(StateMachine.GameState state)
        {
            if (state == StateMachine.GameState.MainMenu)
            {
                state_history.Clear();
            }
            else
            {
                // Revisiting a state drops that state and everything after it before adding it
                // again. For example, [MainMenu, A, B, C] followed by B gives [MainMenu, A, B].
                for (int i = 0; i < state_history.Count; i++)
                {
                    if (state_history[i] == state)
                    {
                        state_history.RemoveRange(i, state_history.Count - i);
                        break;
                    }
                }
            }
            state_history.Add(state);
        }
        
        public static StateMachine.GameState GetLastState(params StateMachine.GameState[] states)
        {
            // With no arguments, this returns the entry just before the current one, so the trail
            // must hold at least two states.
            if (states.Length == 0)
                return state_history[state_history.Count - 2];
            
            // Returns the most recent entry that matches any of the given states, or MainMenu when
            // none of them match.
            for (int i = state_history.Count - 1; i >= 0; i--)
            {
                for (int j = 0; j < states.Length; j++)
                {
                    if (state_history[i] == states[j])
                        return state_history[i];
                }
            }
            return StateMachine.GameState.MainMenu;
        }
    }
}
