// Stand-in for the Unity engine (assets): a shader; here only a named object that materials refer to.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
    }
}
