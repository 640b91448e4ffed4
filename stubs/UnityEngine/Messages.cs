// Stand-in for the Unity engine (player loop): finds a MonoBehaviour's message methods by name through
// reflection (private or public, declared on the script or a base class) and calls them, logging an
// exception the way Unity does instead of stopping the loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        /// <summary>
        /// This holds only these ten messages. Unity also sends others, such as OnGUI, OnValidate
        /// and the physics callbacks, and nothing here looks those up.
        /// </summary>
        internal sealed class Table
        {
            public MethodInfo Awake;
            public MethodInfo OnEnable;
            public MethodInfo Start;
            public MethodInfo FixedUpdate;
            public MethodInfo Update;
            public MethodInfo LateUpdate;
            public MethodInfo OnDisable;
            public MethodInfo OnDestroy;
            public MethodInfo OnApplicationPause;
            public MethodInfo OnApplicationQuit;
        }

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, Table> s_Tables = new Dictionary<Type, Table>();
        static readonly Dictionary<string, List<MethodInfo>> s_Named = new Dictionary<string, List<MethodInfo>>();

        internal static Table For(Type type)
        {
            Table table;
            if (s_Tables.TryGetValue(type, out table))
                return table;
            Type[] none = Type.EmptyTypes;
            Type[] oneBool = { typeof(bool) };
            table = new Table
            {
                Awake = Find(type, "Awake", none),
                OnEnable = Find(type, "OnEnable", none),
                Start = Find(type, "Start", none),
                FixedUpdate = Find(type, "FixedUpdate", none),
                Update = Find(type, "Update", none),
                LateUpdate = Find(type, "LateUpdate", none),
                OnDisable = Find(type, "OnDisable", none),
                OnDestroy = Find(type, "OnDestroy", none),
                OnApplicationPause = Find(type, "OnApplicationPause", oneBool),
                OnApplicationQuit = Find(type, "OnApplicationQuit", none),
            };
            s_Tables[type] = table;
            return table;
        }

        static MethodInfo Find(Type type, string name, Type[] parameters)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Flags, null, parameters, null);
                if (m != null)
                    return m;
            }
            return null;
        }

        /// <summary>The methods of that name with no parameter or one, most derived first.</summary>
        static List<MethodInfo> Named(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + "|" + name;
            List<MethodInfo> list;
            if (s_Named.TryGetValue(key, out list))
                return list;
            list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
                        list.Add(m);
                }
            }
            s_Named[key] = list;
            return list;
        }

        /// <summary>Calls a Unity message; a message returning IEnumerator runs as a coroutine.</summary>
        internal static void Call(Object target, MethodInfo method, params object[] args)
        {
            if (method == null)
                return;
            object result = Invoke(target, method, args);
            IEnumerator routine = result as IEnumerator;
            // Any message that returns an IEnumerator is started as a coroutine here, Update
            // included. Unity lets Start be a coroutine but reports an error for Update,
            // FixedUpdate and LateUpdate.
            if (routine != null && target is MonoBehaviour)
                ((MonoBehaviour)target).StartCoroutine(routine);
        }

        static object Invoke(Object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
            }
            return null;
        }

        /// <summary>Calls the method of that name taking no parameter (Invoke/InvokeRepeating).</summary>
        internal static bool CallByName(MonoBehaviour target, string methodName)
        {
            foreach (MethodInfo m in Named(target.GetType(), methodName))
            {
                if (m.GetParameters().Length == 0)
                {
                    Call(target, m);
                    return true;
                }
            }
            return false;
        }

        /// <summary>Calls the method of that name on every script of an active GameObject (SendMessage).</summary>
        internal static bool SendToObject(GameObject go, string methodName, object value)
        {
            if (!go.activeInHierarchy)
                return false;
            bool received = false;
            foreach (Component c in go.ComponentsSnapshot())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (Object.IsNull(b))
                    continue;
                MethodInfo best = null;
                foreach (MethodInfo m in Named(b.GetType(), methodName))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    bool fits = ps.Length == 0
                        || (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value));
                    if (!fits)
                        continue;
                    if (best == null || (ps.Length == 1 && value != null))
                        best = m;
                    if (ps.Length == 1 && value != null)
                        break;
                }
                if (best == null)
                    continue;
                received = true;
                Call(b, best, best.GetParameters().Length == 0 ? new object[0] : new[] { value });
            }
            return received;
        }

        internal static void CheckReceiver(bool received, GameObject go, string methodName, SendMessageOptions options)
        {
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + go.name + "!");
        }
    }
}
