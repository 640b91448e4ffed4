/*
 * Marks a GameObject as a template under an id and keeps a static map from id to template. Each
 * marked object registers itself in Awake, also adding itself to PrefabCollection. The first
 * instantiate call also scans the Prefabs object beside the main menu's parent. InstantiatePrefab
 * clones a template and removes the clone's PrefabObject.
 */
using System.Collections.Generic;
using GameCore.UI.MainMenu;
using UnityEngine;

namespace GameCore.UI.Prefab
{
    public class PrefabObject : MonoBehaviour
    {
        private static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static bool isInited = false;

        public string id;

        private static void Init()
        {
            if (isInited)
                return;

            isInited = true;
            InitRecursively(UIMainMenu.instance.transform.parent.Find("Prefabs"));
        }

        /// <summary>
        /// Stops at the first marked object on each branch, so templates nested inside a template
        /// are not registered by this scan.
        /// </summary>
        private static void InitRecursively(Transform container)
        {
            foreach (Transform child in container)
            {
                PrefabObject po = child.GetComponent<PrefabObject>();
                if (po != null)
                    po.InitInstance();
                else
                    InitRecursively(child);
            }
        }

        public static GameObject InstantiatePrefab(string id, Transform parent = null)
        {
            Init();
            if (!prefabs.ContainsKey(id))
                return null;
            // If the clone's Awake runs, it finds the template already stored under this id and
            // leaves the map unchanged. Removing the clone's PrefabObject then keeps it from being
            // taken for a template.
            var go = Instantiate(prefabs[id], parent);
            Destroy(go.GetComponent<PrefabObject>());
            return go;
        }

        /// <summary>
        /// Makes the same clone, then places it at the parent's origin with no rotation and unit
        /// scale, and activates it.
        /// </summary>
        public static GameObject InstantiatePrefabTransfromPrepare(string id, Transform parent = null)
        {
            Init();
            if (!prefabs.ContainsKey(id))
                return null;

            var go = InstantiatePrefab(id, parent);

            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.localEulerAngles = Vector3.zero;
            global::ReactiveUI.SetActiveSafe(go, true);

            return go;
        }

        public void InitInstance()
        {
            // A template destroyed with its scene gives way to the new one.
            if (prefabs.ContainsKey(id) && prefabs[id] != null)
                return;
            prefabs[id] = gameObject;
            PrefabCollection.Inst.AddPrefab(id, gameObject);
        }

        // Use this for initialization
        void Awake()
        {
            InitInstance();
        }
    }
}
