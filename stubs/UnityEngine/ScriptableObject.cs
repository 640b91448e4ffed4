// Stand-in for the Unity engine (assets): UnityEngine.ScriptableObject, a data object of the script's own
// that is not attached to a GameObject. CreateInstance makes one and calls its Awake and OnEnable.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        static readonly List<ScriptableObject> s_All = new List<ScriptableObject>();

        public ScriptableObject()
        {
            s_All.Add(this);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            so.Wake();
            return so;
        }

        internal void Wake()
        {
            Messages.Table table = Messages.For(GetType());
            Messages.Call(this, table.Awake);
            Messages.Call(this, table.OnEnable);
        }

        internal void DestroyAsset()
        {
            Messages.Table table = Messages.For(GetType());
            Messages.Call(this, table.OnDisable);
            Messages.Call(this, table.OnDestroy);
            s_All.Remove(this);
        }

        internal static List<ScriptableObject> AllLive()
        {
            return new List<ScriptableObject>(s_All);
        }
    }
}
