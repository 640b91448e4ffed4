// Stand-in for the Unity engine (object model): UnityEngine.GameObject, a named, tagged, activatable holder
// of components in the Transform hierarchy. AddComponent runs Awake then OnEnable at once when active;
// a blank placeholder GameObject (see Placeholders) answers GetComponent<T> by adding a T.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> s_All = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        readonly Transform m_Transform;
        bool m_ActiveSelf = true;
        string m_Tag = "Untagged";
        internal int m_SceneHandle;
        internal bool m_IsPlaceholder;
        internal bool m_IsAsset;
        internal bool m_OwnComponentsOnly;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_SceneHandle = SceneManagement.SceneManager.HandleForNewObjects();
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            s_All.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for any other
        /// value.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any string is taken here, with null or empty turned into "Untagged"; Unity logs an
            // error for a tag that is not defined in the Tag Manager.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public SceneManagement.Scene scene
        {
            get { return SceneManagement.SceneManager.SceneOfHandle(m_SceneHandle); }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed)
                    return false;
                for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_IsAsset)
                        return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
                return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Lifecycle.HierarchyActivationChanged(this, was);
        }

        /// <summary>Makes this a prefab-like asset: in no scene and never active in the hierarchy.</summary>
        internal void MakeAsset()
        {
            m_IsAsset = true;
            m_SceneHandle = 0;
        }

        internal void SetActiveSelfSilently(bool value)
        {
            m_ActiveSelf = value;
        }

        public bool CompareTag(string tag)
        {
            // A plain string comparison, so a tag that is not defined just gives false here, while
            // Unity reports that the tag is not defined.
            return m_Tag == tag;
        }

        internal static List<GameObject> AllLive()
        {
            return new List<GameObject>(s_All);
        }

        internal static void Unregister(GameObject go)
        {
            s_All.Remove(go);
        }

        internal List<Component> ComponentsSnapshot()
        {
            return new List<Component>(m_Components);
        }

        internal void MoveToScene(int sceneHandle)
        {
            m_SceneHandle = sceneHandle;
            foreach (Transform child in m_Transform.m_Children)
                child.m_GameObject.MoveToScene(sceneHandle);
        }

        // ---- adding components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed || componentType == null)
                return null;
            if (typeof(Transform).IsAssignableFrom(componentType))
                return m_Transform;
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.IsInterface
                || componentType.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && !needed.IsAbstract && GetComponent(needed) == null)
                        AddComponent(needed);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Lifecycle.ComponentAdded(c);
            return c;
        }

        // ---- component searches ----

        static bool IsConcreteComponent(Type t)
        {
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters;
        }

        Component FindOwn(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!IsNull(c) && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component found = FindOwn(type);
            if ((object)found == null && m_IsPlaceholder && !m_OwnComponentsOnly && IsConcreteComponent(type))
                found = Placeholders.AddFilled(this, type);
            return found;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                if (!IsNull(c) && (c.GetType().Name == type || c.GetType().FullName == type))
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
            {
                if (!IsNull(c) && c is T)
                    results.Add((T)(object)c);
            }
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in m_Components)
            {
                if (!IsNull(c) && type.IsInstanceOfType(c))
                    list.Add(c);
            }
            return list.ToArray();
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> results, bool firstOnly)
        {
            // GetComponentInChildren looks on active objects only; GetComponentsInChildren skips the inactive
            // objects below the one it is called on, whose own state it does not look at (a pop-up finds the
            // buttons of its hidden copy).
            if (!includeInactive && firstOnly && !activeInHierarchy)
                return;
            foreach (Component c in m_Components)
            {
                if (!IsNull(c) && type.IsInstanceOfType(c))
                {
                    results.Add(c);
                    if (firstOnly)
                        return;
                }
            }
            foreach (Transform child in new List<Transform>(m_Transform.m_Children))
            {
                if (!includeInactive && !child.m_GameObject.m_ActiveSelf)
                    continue;
                child.m_GameObject.CollectInChildren(type, includeInactive, results, firstOnly);
                if (firstOnly && results.Count > 0)
                    return;
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> results = new List<Component>();
            CollectInChildren(type, includeInactive, results, true);
            if (results.Count > 0)
                return results[0];
            if (m_IsPlaceholder && IsConcreteComponent(type))
                return Placeholders.AddFilled(this, type);
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, found, false);
            results.Clear();
            foreach (Component c in found)
                results.Add((T)(object)c);
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(type, includeInactive, found, false);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy)
                    continue;
                Component c = t.m_GameObject.FindOwn(type);
                if ((object)c != null)
                    return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy)
                    continue;
                foreach (Component c in t.m_GameObject.m_Components)
                {
                    if (!IsNull(c) && c is T)
                        list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.SendToObject(this, methodName, value);
            Messages.CheckReceiver(received, this, methodName, options);
        }

        public void SendMessageUpwards(string methodName)
        {
            SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, object value)
        {
            SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                received |= Messages.SendToObject(t.m_GameObject, methodName, value);
            Messages.CheckReceiver(received, this, methodName, options);
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = Broadcast(methodName, parameter);
            Messages.CheckReceiver(received, this, methodName, options);
        }

        bool Broadcast(string methodName, object parameter)
        {
            if (!activeInHierarchy)
                return false;
            bool received = Messages.SendToObject(this, methodName, parameter);
            foreach (Transform child in new List<Transform>(m_Transform.m_Children))
                received |= child.m_GameObject.Broadcast(methodName, parameter);
            return received;
        }

        // ---- static searches (active objects only, like Unity) ----

        public static GameObject Find(string name)
        {
            if (name == null)
                return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in s_All)
                {
                    if (go.name == name && go.activeInHierarchy)
                        return go;
                }
                return null;
            }
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in s_All)
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
                    continue;
                Transform t = go.m_Transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.m_Parent;
                    if ((object)t == null || t.name != parts[i])
                        break;
                }
                if (i < 0 && (!fromRoot || (object)t.m_Parent == null))
                    return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            // Tags are compared as plain strings, so a tag that is not defined gives null here
            // (and an empty array from FindGameObjectsWithTag), unlike Unity, which throws a
            // UnityException for an undefined tag.
            foreach (GameObject go in s_All)
            {
                if (go.m_Tag == tag && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in s_All)
            {
                if (go.m_Tag == tag && go.activeInHierarchy)
                    list.Add(go);
            }
            return list.ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Only an empty object named after the primitive type is made here, whereas Unity also
            // gives it a MeshFilter with the primitive's mesh, a MeshRenderer and a collider.
            return new GameObject(type.ToString());
        }
    }
}
