// Stand-in for the Unity engine (Android bridge): AndroidJavaException.
using System;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message)
        {
        }
    }
}
