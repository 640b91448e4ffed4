// Stand-in for the Unity engine (player loop): the life of a MonoBehaviour. Awake and OnEnable when its
// GameObject becomes active in the hierarchy (or it is added to an active one), Start once before its
// first Update, OnDisable when disabled or deactivated, OnDestroy when destroyed; the per-frame calls.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static List<MonoBehaviour> s_Deferred;
        static int s_DeferDepth;

        internal static List<MonoBehaviour> Awoken()
        {
            return new List<MonoBehaviour>(s_Behaviours);
        }

        // ---- scene building: Awake/OnEnable wait until the builder has set every object up ----

        internal static void BeginDeferred()
        {
            if (s_DeferDepth++ == 0)
                s_Deferred = new List<MonoBehaviour>();
        }

        internal static void EndDeferred()
        {
            if (--s_DeferDepth > 0)
                return;
            List<MonoBehaviour> list = s_Deferred;
            s_Deferred = null;
            foreach (MonoBehaviour b in list)
                Activate(b);
        }

        static bool Defer(MonoBehaviour b)
        {
            if (s_Deferred == null || b.m_Awoken)
                return false;
            if (!s_Deferred.Contains(b))
                s_Deferred.Add(b);
            return true;
        }

        // ---- activation ----

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if ((object)b == null || !c.gameObject.activeInHierarchy || Defer(b))
                return;
            Activate(b);
        }

        static void Activate(MonoBehaviour b)
        {
            if (Object.IsNull(b) || !b.gameObject.activeInHierarchy)
                return;
            Messages.Table table = Messages.For(b.GetType());
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                s_Behaviours.Add(b);
                Messages.Call(b, table.Awake);
                if (Object.IsNull(b) || !b.gameObject.activeInHierarchy)
                    return;
            }
            if (b.enabled && !b.m_EnableCalled)
            {
                b.m_EnableCalled = true;
                if (!b.m_Started)
                    s_PendingStart.Add(b);
                Messages.Call(b, table.OnEnable);
            }
        }

        static void Deactivate(MonoBehaviour b)
        {
            if (!b.m_EnableCalled)
                return;
            b.m_EnableCalled = false;
            Messages.Call(b, Messages.For(b.GetType()).OnDisable);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if ((object)b == null || !b.gameObject.activeInHierarchy)
                return;
            if (!b.enabled)
                Deactivate(b);
            else if (!Defer(b))
                Activate(b);
        }

        /// <summary>Called after a GameObject's activeSelf or parent changed; wasActive is its activeInHierarchy before.</summary>
        internal static void HierarchyActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive)
                return;
            if (now)
                ActivateTree(go);
            else
                DeactivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy)
                return;
            foreach (Component c in go.ComponentsSnapshot())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if ((object)b != null && !Defer(b))
                    Activate(b);
            }
            foreach (Transform child in new List<Transform>(go.transform.m_Children))
                ActivateTree(child.gameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.ComponentsSnapshot())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (Object.IsNull(b))
                    continue;
                CoroutineRunner.StopAll(b);
                Deactivate(b);
            }
            foreach (Transform child in new List<Transform>(go.transform.m_Children))
            {
                if (child.gameObject.activeSelf)
                    DeactivateTree(child.gameObject);
            }
        }

        // ---- destruction ----

        internal static void DestroyNow(Object o)
        {
            // All of the destruction happens inside this call, as with Unity's DestroyImmediate:
            // OnDisable and OnDestroy run at once, and a component leaves m_Components at once.
            // Unity's Destroy waits until after the current Update loop.
            if (Object.IsNull(o))
                return;
            if (o is GameObject)
            {
                DestroyGameObject((GameObject)o);
            }
            else if (o is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + o.name + "'. Destroy the GameObject instead.");
            }
            else if (o is Component)
            {
                Component c = (Component)o;
                DestroyComponent(c, true);
                c.gameObject.m_Components.Remove(c);
            }
            else
            {
                ScriptableObject so = o as ScriptableObject;
                if ((object)so != null)
                    so.DestroyAsset();
                o.m_Destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
                DeactivateTree(go);
            CallOnDestroy(go);
            Transform t = go.transform;
            if ((object)t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            MarkDestroyed(go);
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.ComponentsSnapshot())
                DestroyComponent(c, false);
            foreach (Transform child in new List<Transform>(go.transform.m_Children))
                CallOnDestroy(child.gameObject);
        }

        static void DestroyComponent(Component c, bool mark)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (!Object.IsNull(b))
            {
                Deactivate(b);
                if (b.m_Awoken)
                {
                    b.m_Awoken = false;
                    s_Behaviours.Remove(b);
                    Messages.Call(b, Messages.For(b.GetType()).OnDestroy);
                }
                s_PendingStart.Remove(b);
                CoroutineRunner.StopAll(b);
                InvokeScheduler.Cancel(b, null);
            }
            if (mark)
                c.m_Destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.m_Children)
                MarkDestroyed(child.gameObject);
            foreach (Component c in go.m_Components)
                c.m_Destroyed = true;
            go.m_Destroyed = true;
            GameObject.Unregister(go);
        }

        // ---- the per-frame calls ----

        internal static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                List<MonoBehaviour> batch = new List<MonoBehaviour>(s_PendingStart);
                s_PendingStart.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    if (Object.IsNull(b) || b.m_Started || !b.m_EnableCalled)
                        continue;
                    b.m_Started = true;
                    Messages.Call(b, Messages.For(b.GetType()).Start);
                }
            }
        }

        internal static void RunFixedUpdate()
        {
            foreach (MonoBehaviour b in Awoken())
            {
                if (Ready(b))
                    Messages.Call(b, Messages.For(b.GetType()).FixedUpdate);
            }
        }

        internal static void RunUpdate()
        {
            foreach (MonoBehaviour b in Awoken())
            {
                if (Ready(b))
                    Messages.Call(b, Messages.For(b.GetType()).Update);
            }
        }

        internal static void RunLateUpdate()
        {
            foreach (MonoBehaviour b in Awoken())
            {
                if (Ready(b))
                    Messages.Call(b, Messages.For(b.GetType()).LateUpdate);
            }
        }

        static bool Ready(MonoBehaviour b)
        {
            return !Object.IsNull(b) && b.m_Started && b.m_EnableCalled;
        }

        internal static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour b in Awoken())
            {
                if (!Object.IsNull(b) && b.gameObject.activeInHierarchy)
                    Messages.Call(b, Messages.For(b.GetType()).OnApplicationPause, paused);
            }
        }

        internal static void SendApplicationQuit()
        {
            foreach (MonoBehaviour b in Awoken())
            {
                if (!Object.IsNull(b) && b.gameObject.activeInHierarchy)
                    Messages.Call(b, Messages.For(b.GetType()).OnApplicationQuit);
            }
        }

        internal static void Clear()
        {
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_Deferred = null;
            s_DeferDepth = 0;
        }
    }
}
