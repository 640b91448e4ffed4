// Stand-in for the Unity engine (object model): what Object.Instantiate does. A GameObject is copied with its
// children and components; each component's serialized fields are copied, a reference to an object inside the
// copied hierarchy pointing at its copy; then the copies get Awake/OnEnable (if active), as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies the whole GameObject tree first, filling a map from each source object to its copy.
    /// Only then does it copy component fields, so a reference to anything inside the tree can
    /// point at its copy. Lifecycle callbacks are held until EndDeferred, so copies wake only once
    /// fully built.
    /// </summary>
    internal static class ObjectCloner
    {
        const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (Object.IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject)
                return CloneGameObject((GameObject)original, parent, worldPositionStays);
            if (original is Component)
            {
                Component c = (Component)original;
                Dictionary<object, object> map;
                CloneGameObject(c.gameObject, parent, worldPositionStays, out map);
                return (Object)map[c];
            }
            return CloneAsset(original);
        }

        static GameObject CloneGameObject(GameObject src, Transform parent, bool worldPositionStays)
        {
            Dictionary<object, object> map;
            return CloneGameObject(src, parent, worldPositionStays, out map);
        }

        static GameObject CloneGameObject(GameObject src, Transform parent, bool worldPositionStays, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Lifecycle.BeginDeferred();
            GameObject root;
            try
            {
                root = CopyTree(src, null, map);
                root.name = src.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                        CopyFields(pair.Key, pair.Value, map);
                }
                if (!Object.IsNull(parent))
                    root.transform.SetParent(parent, worldPositionStays);
            }
            finally
            {
                Lifecycle.EndDeferred();
            }
            return root;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.name);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.isStatic = src.isStatic;
            dst.m_IsPlaceholder = src.m_IsPlaceholder;
            dst.SetActiveSelfSilently(src.activeSelf);
            dst.transform.CopyLocalFrom(src.transform);
            if ((object)parent != null)
                dst.transform.SetParent(parent, false);
            foreach (Component c in src.ComponentsSnapshot())
            {
                if (Object.IsNull(c) || c is Transform)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = dst;
                if (c is Behaviour)
                    ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
                dst.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Component c in dst.ComponentsSnapshot())
            {
                if (!(c is Transform))
                    Lifecycle.ComponentAdded(c);
            }
            foreach (Transform child in new List<Transform>(src.transform.m_Children))
                CopyTree(child.gameObject, dst.transform, map);
            return dst;
        }

        static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            map[original] = copy;
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            ScriptableObject so = copy as ScriptableObject;
            if ((object)so != null)
                so.Wake();
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            CopyFields(src, dst, map, 0);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields.Of(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
        }

        static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
                return null;
            object mapped;
            if (value is Object)
                return map.TryGetValue(value, out mapped) ? mapped : value;
            Type t = value.GetType();
            if (t.IsValueType || t == typeof(string))
                return value;
            // Past ten nested levels a value becomes null, close to the depth limit of Unity's
            // serializer.
            if (depth >= MaxDepth)
                return null;
            // An ordinary serializable object reached twice maps to a single copy, so shared
            // references and cycles survive the clone. Unity's serializer, without
            // SerializeReference, makes a separate copy for each field instead.
            if (map.TryGetValue(value, out mapped))
                return mapped;
            if (t.IsArray)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                map[value] = dst;
                for (int i = 0; i < src.Length; i++)
                    dst.SetValue(CloneValue(src.GetValue(i), map, depth + 1), i);
                return dst;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList dst = (IList)Activator.CreateInstance(t);
                map[value] = dst;
                foreach (object item in (IList)value)
                    dst.Add(CloneValue(item, map, depth + 1));
                return dst;
            }
            if (SerializedFields.IsSerializable(t))
            {
                object dst = RuntimeHelpers.GetUninitializedObject(t);
                ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null)
                    ctor.Invoke(dst, null);
                map[value] = dst;
                CopyFields(value, dst, map, depth + 1);
                return dst;
            }
            return value;
        }
    }
}
