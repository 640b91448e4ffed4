// Stand-in for the Unity engine (missing art): blank placeholders for the references that the missing scenes
// and prefabs would have set. Placeholders.Fill is a stand-in-only call the start makes on the components it
// creates: each null serialized field (public or [SerializeField]) gets what Unity's loading would give it:
// a blank object of a UnityEngine.Object type (a placeholder GameObject, with the component added for a
// component type), an empty array or list, "" for a string, a new instance of a [Serializable] class.
// A placeholder GameObject answers GetComponent<T>/GetComponentInChildren<T> by adding a T and
// Transform.Find by making the child, so screens built from missing prefabs open and run their code.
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

        /// <summary>Fills the null serialized fields of every component of the GameObject and its children.</summary>
        public static void Fill(GameObject go)
        {
            foreach (Component c in go.GetComponentsInChildren<Component>(true))
                Fill(c);
        }

        /// <summary>Fills the null serialized fields of a component or a ScriptableObject.</summary>
        public static void Fill(Object target)
        {
            if (Object.IsNull(target) || target is Transform)
                return;
            FillFields(target, 0);
        }

        /// <summary>True for a blank placeholder GameObject (or a copy of one).</summary>
        public static bool IsPlaceholder(GameObject go)
        {
            return !Object.IsNull(go) && go.m_IsPlaceholder;
        }

        static void FillFields(object target, int depth)
        {
            foreach (FieldInfo f in SerializedFields.Of(target.GetType()))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    continue;
                object value = f.GetValue(target);
                if (value is Object ? !Object.IsNull((Object)value) : value != null)
                    continue;
                object blank = Blank(f.FieldType, f.Name, depth);
                if (blank != null)
                    f.SetValue(target, blank);
            }
        }

        static object Blank(Type t, string name, int depth)
        {
            if (t == typeof(string))
                return "";
            if (typeof(Object).IsAssignableFrom(t))
                return BlankObject(t, name);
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
            FillFields(o, depth + 1);
            return o;
        }

        /// <summary>A blank object of a UnityEngine.Object type, or null for a type that cannot be made.</summary>
        internal static Object BlankObject(Type t, string name)
        {
            if (t == typeof(GameObject) || t == typeof(Object))
                return MakeGameObject(name);
            if (t == typeof(Transform) || t == typeof(Component))
                return MakeGameObject(name).transform;
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (t.IsAbstract || t.ContainsGenericParameters)
                    return null;
                return MakeGameObject(name).AddComponent(t);
            }
            return BlankAsset(t, name);
        }

        /// <summary>A blank asset (Sprite, Texture2D, Material, AudioClip, a ScriptableObject, ...).</summary>
        internal static Object BlankAsset(Type t, string name)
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
                Fill(so);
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
    }
}
