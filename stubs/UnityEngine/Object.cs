// Stand-in for the Unity engine (object model): UnityEngine.Object, the base of every engine object,
// with Unity's "a destroyed object equals null" comparison, Destroy, Instantiate and the object searches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds only the name, the instance ID and the destroyed flag that the null comparisons read.
    /// Destruction, cloning and searches are handed to PlayerLoop, Lifecycle, ObjectCloner and the
    /// live-object lists of GameObject and ScriptableObject.
    /// </summary>
    public class Object
    {
        static int s_NextInstanceId;

        readonly int m_InstanceId;
        string m_Name = "";
        internal bool m_Destroyed;

        public Object()
        {
            // IDs count up from 1 in creation order here, whereas Unity gives objects created at
            // run time negative IDs, so the sign carries no meaning in this stub.
            m_InstanceId = ++s_NextInstanceId;
        }

        public string name
        {
            get { return GetNameInternal(); }
            set { SetNameInternal(value); }
        }

        internal virtual string GetNameInternal()
        {
            return m_Name;
        }

        internal virtual void SetNameInternal(string value)
        {
            m_Name = value ?? "";
        }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        /// <summary>True when the reference is null or the object has been destroyed.</summary>
        internal static bool IsNull(Object o)
        {
            return (object)o == null || o.m_Destroyed;
        }

        static bool CompareBaseObjects(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
                return false;
            return CompareBaseObjects(this, o);
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // ---- destruction ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys the object at the end of the frame (or once t seconds of game time have passed).</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored and any object is destroyed, whereas Unity refuses to
        /// destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj))
                return;
            Lifecycle.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
                go = ((Component)target).gameObject;
            if (IsNull(go))
                return;
            go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyOnLoadScene);
        }

        // ---- instantiation ----

        public static Object Instantiate(Object original)
        {
            return ObjectCloner.Clone(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return ObjectCloner.Clone(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return ObjectCloner.Clone(original, parent, instantiateInWorldSpace);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, position, rotation, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            Object clone = ObjectCloner.Clone(original, parent, false);
            Transform t = TransformOf(clone);
            if ((object)t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        static Transform TransformOf(Object o)
        {
            if (o is GameObject)
                return ((GameObject)o).transform;
            if (o is Component)
                return ((Component)o).transform;
            return null;
        }

        // ---- searches (live objects of active GameObjects, like Unity) ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in FindAll(type))
                return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in FindAll(typeof(T)))
                list.Add((T)o);
            return list.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(FindAll(type)).ToArray();
        }

        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in GameObject.AllLive())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.ComponentsSnapshot())
                {
                    if (!IsNull(c) && type.IsInstanceOfType(c))
                        yield return c;
                }
            }
            foreach (ScriptableObject so in ScriptableObject.AllLive())
            {
                if (type.IsInstanceOfType(so))
                    yield return so;
            }
        }
    }
}
