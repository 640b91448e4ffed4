// Stand-in for the Unity engine (assets): Resources reads the game's data from the "Resources" folder beside the
// running program (Path.Combine(AppContext.BaseDirectory, "Resources")). A TextAsset is the file at the path
// with the extension .txt, .json, .bytes or none, the path matched without regard to case as Unity does; an
// absent TextAsset is null. The art is not shipped: any other asset (GameObject prefab, Sprite, Texture2D,
// Material, AudioClip, a ScriptableObject, ...) is a blank placeholder, the same object for the same path.
// RegisterPrefab is a stand-in-only call the start makes in place of a prefab file: the prefab at that path
// carries the given components, and only those answer GetComponent on it (its copies are live placeholders).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", "" };
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type[]> s_Prefabs = new Dictionary<string, Type[]>();

        /// <summary>Stand-in only: the prefab at the path carries these components (the start's scene data).</summary>
        public static void RegisterPrefab(string path, params Type[] components)
        {
            s_Prefabs[path.ToLowerInvariant()] = components;
        }

        /// <summary>The folder the assets are read from.</summary>
        public static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path.ToLowerInvariant();
            Object cached;
            if (s_Loaded.TryGetValue(key, out cached) && !Object.IsNull(cached))
                return cached;
            Object asset = Find(path, systemTypeInstance);
            if ((object)asset != null)
                s_Loaded[key] = asset;
            return asset;
        }

        static Object Find(string path, Type type)
        {
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(path);
                if (file != null)
                {
                    TextAsset text = new TextAsset(File.ReadAllBytes(file));
                    text.name = Path.GetFileName(path);
                    return text;
                }
                return null;
            }
            string name = Path.GetFileName(path);
            Type[] components;
            if (type == typeof(GameObject) && s_Prefabs.TryGetValue(path.ToLowerInvariant(), out components))
                return Placeholders.MakePrefab(name, components);
            if (type == typeof(GameObject))
                return Placeholders.MakePrefab(name);
            return Placeholders.BlankAsset(type, name);
        }

        /// <summary>The file for a resource path, matching each part of the path without regard to case.</summary>
        static string FindFile(string path)
        {
            string dir = Folder;
            string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                dir = MatchEntry(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], parts[i]);
                if (dir == null)
                    return null;
            }
            if (!Directory.Exists(dir))
                return null;
            string[] files = Directory.GetFiles(dir);
            foreach (string ext in s_TextExtensions)
            {
                string file = MatchEntry(files, parts[parts.Length - 1] + ext);
                if (file != null)
                    return file;
            }
            return null;
        }

        static string MatchEntry(string[] entries, string name)
        {
            foreach (string e in entries)
            {
                if (Path.GetFileName(e) == name)
                    return e;
            }
            foreach (string e in entries)
            {
                if (string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase))
                    return e;
            }
            return null;
        }

        /// <summary>The TextAssets of a folder (the files in it); art is not shipped, so no other assets.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                string dir = Folder;
                foreach (string part in path.Replace('\\', '/').Trim('/').Split('/'))
                {
                    if (part.Length == 0)
                        continue;
                    dir = MatchEntry(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], part);
                    if (dir == null)
                        return list.ToArray();
                }
                if (Directory.Exists(dir))
                {
                    string[] files = Directory.GetFiles(dir);
                    Array.Sort(files, StringComparer.Ordinal);
                    foreach (string file in files)
                    {
                        string rel = path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(file);
                        T asset = Load(rel, typeof(TextAsset)) as T;
                        if ((object)asset != null)
                            list.Add(asset);
                    }
                }
            }
            return list.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request.m_Asset = Load(path, type);
            request.Complete();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
