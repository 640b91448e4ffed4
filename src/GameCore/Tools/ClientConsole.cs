/*
 * Implements IConsole by forwarding each text to Unity's Debug.Log.
 */
using GameSimulation.Utils;
using UnityEngine;

namespace GameCore.Tools
{
    public class ClientConsole : IConsole
    {
        public void Log(string text)
        {
            Debug.Log(text);
        }
    }
}
