// Stand-in for the Unity engine (Android bridge): AndroidJavaObject. There is no Java VM on this
// host, so making one fails, as it does in Unity off Android.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new AndroidJavaException("java.lang.UnsupportedOperationException: no Java VM on this platform (" + className + ")");
        }

        internal AndroidJavaObject()
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            throw new AndroidJavaException("no Java VM on this platform");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            throw new AndroidJavaException("no Java VM on this platform");
        }

        public void CallStatic(string methodName, params object[] args)
        {
            throw new AndroidJavaException("no Java VM on this platform");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw new AndroidJavaException("no Java VM on this platform");
        }

        public void Call(string methodName, params object[] args)
        {
            throw new AndroidJavaException("no Java VM on this platform");
        }

        public void Dispose()
        {
        }
    }
}
