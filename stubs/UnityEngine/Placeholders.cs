// Stand-in for the Unity engine (missing art): blank placeholders for the references that the missing scenes
// and prefabs would have set. Placeholders.Fill is a stand-in-only call the start makes on the components it
// creates: each null serialized field (public or [SerializeField]) gets what Unity's loading would give it:
// a blank object of a UnityEngine.Object type (a placeholder GameObject, with the component added for a
// component type), an empty array or list, "" for a string, a new instance of a [Serializable] class.
// A placeholder GameObject answers GetComponent<T>/GetComponentInChildren<T> by adding a T (whose blank parts
// become its children) and Transform.Find by making the child, so screens built from missing prefabs open and
// run their code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Placeholders
    {
        const int MaxDepth = 5;
        const int MaxLevel = 1;

        /// <summary>Fills the null serialized fields of every component of the GameObject and its children.</summary>
        public static void Fill(GameObject go)
        {
            Lifecycle.BeginDeferred();
            try
            {
                foreach (Component c in go.GetComponentsInChildren<Component>(true))
                {
                    if (!(c is Transform))
                        FillFields(c, 0, 0);
                }
            }
            finally
            {
                Lifecycle.EndDeferred();
            }
        }

        /// <summary>Fills the null serialized fields of a component or a ScriptableObject. A component made
        /// for a field gets its own fields filled too (one level down), before its Awake runs.</summary>
        public static void Fill(Object target)
        {
            if (Object.IsNull(target) || target is Transform)
                return;
            Lifecycle.BeginDeferred();
            try
            {
                FillFields(target, 0, 0);
            }
            finally
            {
                Lifecycle.EndDeferred();
            }
        }

        /// <summary>True for a blank placeholder GameObject (or a copy of one).</summary>
        public static bool IsPlaceholder(GameObject go)
        {
            return !Object.IsNull(go) && go.m_IsPlaceholder;
        }

        /// <summary>Adds a component to a placeholder GameObject with its fields filled, as GetComponent does there;
        /// the blank objects made for it become children of the placeholder, as a prefab's parts are.</summary>
        internal static Component AddFilled(GameObject go, Type t)
        {
            Lifecycle.BeginDeferred();
            try
            {
                Component c = null;
                MakeChildrenOf(go.transform, SceneManagement.SceneManager.SceneOfHandle(SceneManagement.SceneManager.HandleForNewObjects()), () =>
                {
                    c = go.AddComponent(t);
                    if (!Object.IsNull(c))
                        FillFields(c, 0, 1);
                });
                return c;
            }
            finally
            {
                Lifecycle.EndDeferred();
            }
        }

        static void FillFields(object target, int depth, int level)
        {
            foreach (FieldInfo f in SerializedFields.Of(target.GetType()))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    continue;
                object value = f.GetValue(target);
                if (value is Object ? !Object.IsNull((Object)value) : value != null)
                    continue;
                object blank = Blank(f.FieldType, f.Name, depth, level);
                if (blank != null)
                    f.SetValue(target, blank);
            }
        }

        static object Blank(Type t, string name, int depth, int level)
        {
            if (t == typeof(string))
                return "";
            if (typeof(Object).IsAssignableFrom(t))
                return BlankObject(t, name, level + 1);
            if (t.IsArray)
                return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(t);
            if (t.IsValueType || depth >= MaxDepth)
                return null;
            object o = RuntimeHelpers.GetUninitializedObject(t);
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
                ctor.Invoke(o, null);
            FillFields(o, depth + 1, level);
            return o;
        }

        /// <summary>A blank object of a UnityEngine.Object type, or null for a type that cannot be made.</summary>
        static Object BlankObject(Type t, string name, int level)
        {
            if (t == typeof(GameObject) || t == typeof(Object))
                return MakeGameObject(name);
            if (t == typeof(Transform) || t == typeof(Component))
                return MakeGameObject(name).transform;
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (t.IsAbstract || t.ContainsGenericParameters)
                    return null;
                Component c = MakeGameObject(name).AddComponent(t);
                if (level <= MaxLevel && !Object.IsNull(c))
                    FillFields(c, 0, level);
                return c;
            }
            return BlankAsset(t, name, level);
        }

        /// <summary>A blank asset (Sprite, Texture2D, Material, AudioClip, a ScriptableObject, ...).</summary>
        internal static Object BlankAsset(Type t, string name)
        {
            Lifecycle.BeginDeferred();
            try
            {
                return BlankAsset(t, name, 0);
            }
            finally
            {
                Lifecycle.EndDeferred();
            }
        }

        static Object BlankAsset(Type t, string name, int level)
        {
            if (t.IsAbstract || t.ContainsGenericParameters)
            {
                if (t == typeof(Texture))
                    t = typeof(Texture2D);
                else
                    return null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(t);
                so.name = name;
                if (level <= MaxLevel)
                    FillFields(so, 0, level);
                return so;
            }
            Object asset = (Object)Activator.CreateInstance(t, true);
            asset.name = name;
            return asset;
        }

        /// <summary>A placeholder GameObject in the scene: a root, active.</summary>
        internal static GameObject MakeGameObject(string name)
        {
            GameObject go = new GameObject(name);
            go.m_IsPlaceholder = true;
            return go;
        }

        /// <summary>A placeholder prefab: outside every scene, so it never wakes; its copies are live placeholders.</summary>
        internal static GameObject MakePrefab(string name)
        {
            GameObject go = MakeGameObject(name);
            go.MakeAsset();
            return go;
        }

        /// <summary>A placeholder prefab that carries the given components (filled) and answers GetComponent with
        /// those alone; its copies are live placeholders.</summary>
        internal static GameObject MakePrefab(string name, Type[] components)
        {
            GameObject go = MakePrefab(name);
            foreach (Type t in components)
                AddFilled(go, t);
            go.m_OwnComponentsOnly = true;
            return go;
        }

        /// <summary>Fills the component's null serialized fields, as Fill does, and makes the blank objects made
        /// in the scene (the scene being built, for a part of a prefab, which is in no scene) children of its
        /// object, as a prefab's widgets are.</summary>
        public static void Fill(Component component, SceneManagement.Scene scene)
        {
            MakeChildrenOf(component.transform, scene, () => Fill(component));
        }

        /// <summary>Runs make, then makes the root objects it made in the scene children of the parent.</summary>
        static void MakeChildrenOf(Transform parent, SceneManagement.Scene scene, Action make)
        {
            HashSet<GameObject> before = new HashSet<GameObject>(scene.GetRootGameObjects());
            make();
            foreach (GameObject made in scene.GetRootGameObjects())
            {
                if (!before.Contains(made))
                    made.transform.SetParent(parent, false);
            }
        }
    }
}
