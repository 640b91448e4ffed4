// Stand-in for NGUI: NGUIDebug, NGUI's on-screen log. Nothing is drawn: the lines go to the log.
using UnityEngine;

public class NGUIDebug : MonoBehaviour
{
    public static void Log(string text)
    {
        Debug.Log(text);
    }

    /// <summary>
    /// Clears the on-screen lines: none are shown.
    /// </summary>
    public static void Clear()
    {
    }
}
