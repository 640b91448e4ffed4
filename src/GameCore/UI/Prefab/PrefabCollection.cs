/*
 * Keeps prefab GameObjects by string id so they can be looked up by id or by component type.
 * Entries come from AddPrefab, which PrefabObject calls for each template it registers, and from
 * Init, which scans this object's own hierarchy for PrefabObject components. In both paths, the
 * first object stored under an id wins.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.UI.Prefab
{
    public class PrefabCollection : MonoBehaviour
    {
        private static PrefabCollection instance;
        private Dictionary<string, GameObject> collection = new Dictionary<string, GameObject>();
        private Dictionary<string, GameObject> collection_types = new Dictionary<string, GameObject>();

        public static PrefabCollection Inst
        {
            get
            {
                // The static GetPrefab methods read instance directly, so they find nothing until
                // Awake or this getter has set it.
                return instance ?? (instance = FindObjectOfType<PrefabCollection>());
            }
        }

        public void AddPrefab(string id, GameObject prefab)
        {
            if (collection.ContainsKey(id))
                return;
            collection.Add(id, prefab);
        }

        private static bool _inited;

        public void Init()
        {
            if(_inited)
                return;
            
            _inited = false;


            // FindAll returns only objects that carry PrefabObject, so po is never null here;
            // empty ids are skipped.
            List<GameObject> prefabs = FindAll(gameObject);
            foreach (GameObject pref in prefabs)
            {
                var po = pref.GetComponent<PrefabObject>();
                if (!string.IsNullOrEmpty(po.id) && !collection.ContainsKey(po.id))
                    collection.Add(po.id, pref);
            }
        }

        // Use this for initialization
        void Awake()
        {
            instance = this;
        }

        public static GameObject GetPrefab(string id)
        {
            if (instance != null && instance.collection.ContainsKey(id))
                return instance.collection[id];
            
            Debug.LogErrorFormat("Prefab collection can't find element {0}", id);
            return null;
        }

        /// <summary>
        /// The first prefab in the dictionary's enumeration that has a T component is cached under
        /// the type's full name, so later additions never change the answer for that type.
        /// </summary>
        public static GameObject GetPrefab<T>()
        {
            string type = typeof(T).FullName;
            if (instance != null)
            {
                if (instance.collection_types.ContainsKey(type))
                    return instance.collection_types[type];
                foreach (GameObject prefab in instance.collection.Values)
                {
                    var component = prefab.GetComponent<T>();
                    if (component != null)
                    {
                        instance.collection_types.Add(type, prefab);
                        return prefab;
                    }
                }
            }

            Debug.LogErrorFormat("PrefabCollection can't find element type {0}", type);
            return null;
        }

        /// <summary>
        /// Depth-first and includes root itself. It keeps descending below marked objects, so
        /// nested templates are collected too.
        /// </summary>
        private List<GameObject> FindAll(GameObject root)
        {
            var prefabs = new List<GameObject>();
            var po = root.GetComponent<PrefabObject>();
            if (po != null)
                prefabs.Add(po.gameObject);
            for (var i = 0; i < root.transform.childCount; i++)
                prefabs.AddRange(FindAll(root.transform.GetChild(i).gameObject));
            return prefabs;
        }
    }
}
