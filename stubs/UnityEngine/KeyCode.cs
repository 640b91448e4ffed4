// Stand-in for the Unity engine (input): KeyCode, the keys the game names, with Unity's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        A = 97,
        B = 98,
        C = 99,
        N = 110,
        Q = 113,
        V = 118,
        X = 120,
        Z = 122,
        RightShift = 303,
    }
}
