// Stand-in for the Unity engine (assets): a font; here only a named object that labels refer to.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
