// Stand-in for the Unity engine (Android bridge): AndroidJavaClass; making one fails (no Java VM here).
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw new AndroidJavaException("java.lang.UnsupportedOperationException: no Java VM on this platform (" + className + ")");
        }
    }
}
