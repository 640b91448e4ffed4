// Stand-in for the Unity engine (attributes): UnityEngine.Scripting.Preserve keeps code from being stripped;
// nothing is stripped here.
using System;

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class PreserveAttribute : Attribute
    {
    }
}
