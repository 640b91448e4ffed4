// Stand-in for the Unity engine (assertions): the game imports UnityEngine.Assertions but calls nothing in it.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
