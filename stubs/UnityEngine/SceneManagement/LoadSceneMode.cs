// Stand-in for the Unity engine (scenes): whether a loaded scene replaces the loaded ones or joins them.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }
}
