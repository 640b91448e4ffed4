/*
 * Caches sprites loaded from Resources under "Auto/" so serialized PrefabMeta records can assign
 * them to UI2DSprite components inside a cloned object. The cache lives on a ScriptableObject
 * singleton that the _inst getter loads on first access. A sprite is cached either on its own by
 * name or as a whole sheet by sheet name. GetSprite only reads the cache and never loads, so
 * LoadSprite must run first with the same name and sheet. Each ChildObj follows a path of sibling
 * indices from the clone root to the object it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameCore.UI;
using UnityEngine;

namespace GameCore.Common
{
    public class SpriteLoader : ScriptableObject
    {
        private const string _label = "Spriteless";
        private const string             _resAutoDir       = "Auto/";
        private const string             _autoDiskPath     = "Assets/Resources/" + _resAutoDir;
        /// <summary>
        /// Backing field for _inst. It stays null until the asset has loaded successfully.
        /// </summary>
        private static SpriteLoader __inst;

        /// <summary>
        /// Serialized list that GetMeta searches by exact ResourcesPath.
        /// </summary>
        [SerializeField]     private List<PrefabMeta>         _meta;
        /// <summary>
        /// Single sprites loaded with no sheet name, keyed by sprite name.
        /// </summary>
        private Dictionary<string, Sprite> _loadedSprites = new Dictionary<string, Sprite>();
        /// <summary>
        /// Every sprite of a sheet, keyed by sheet name.
        /// </summary>
        private Dictionary<string, Sprite[]> _loadedSpritesheets = new Dictionary<string, Sprite[]>();

        private static SpriteLoader _inst
        {
            get
            {
                if (__inst != null) return __inst;

                // Both caches are cleared when the asset is first loaded, so nothing left in its
                // dictionaries from earlier carries over. If the asset is absent, the getter
                // returns null and tries the load again on every later access.
                __inst = Resources.Load<SpriteLoader>(_resAutoDir + typeof(SpriteLoader).Name);
                if (__inst != null)
                {
                    __inst._loadedSprites.Clear();
                    __inst._loadedSpritesheets.Clear();
                }

                return __inst;
            }
        }

        public static void LoadSprite(string name, string sheetName)
        {
            // An empty sheetName means a loose sprite at Auto/<name>. Otherwise the whole sheet is
            // loaded and name is not used here. A second request for a key that is already cached
            // returns early.
            if (string.IsNullOrEmpty(sheetName))
            {
                if (_inst._loadedSprites.ContainsKey(name)) return;

                Sprite sprite = Resources.Load<Sprite>(_resAutoDir + name);
                // A failed single load logs an error and adds no entry, so a later call tries
                // again.
                if (sprite == null)
                {
                    Debug.LogError("Can not load sprite from resources: \"" + name + "\"");
                    return;
                }

                _inst._loadedSprites.Add(name, sprite);
            }
            else
            {
                if (_inst._loadedSpritesheets.ContainsKey(sheetName)) return;

                // The LoadAll result is stored even when it is empty, so a missing sheet is cached
                // as an empty array and is not retried.
                var sh = Resources.LoadAll<Sprite>(_resAutoDir + sheetName);
                _inst._loadedSpritesheets.Add(sheetName, sh);
            }
        }

        /// <summary>
        /// Only the single-sprite cache is cleared. Loaded sheets stay cached.
        /// </summary>
        public static void ResetLoadedSprites()
        {
            if (__inst == null) return;
            __inst._loadedSprites.Clear();
        }

        /// <summary>
        /// With a sheet name this is a linear search for the first sprite whose name matches
        /// exactly. For example, if sheet "icons" holds "a" then "b", GetSprite("b", "icons")
        /// returns the second sprite. An unloaded sheet gives null.
        /// </summary>
        private static Sprite GetSprite(string name, string sheetName)
        {
            if (string.IsNullOrEmpty(sheetName))
            {
                Sprite sprite = null;
                _inst._loadedSprites.TryGetValue(name, out sprite);
                return sprite;
            }
            else
            {
                Sprite[] sprites = null;
                _inst._loadedSpritesheets.TryGetValue(sheetName, out sprites);
                if (sprites == null) return null;

                for (int i = 0; i < sprites.Length; i++)
                {
                    var sprite = sprites[i];
                    if (sprite == null) continue;
                    if (sprite.name != name) continue;

                    return sprite;

                }
                
                return null;
            }
        }


        public static void LoadSpritesForGameObject(string resourcesPath, GameObject cloneRoot)
        {
            
        }

        public static IEnumerator LoadAllSprites(Action<float> progressCallback)
        {
            yield break;
        }

        private static PrefabMeta GetMeta(string resPath)
        {
            var meta = _inst._meta;
            if (meta == null) return null;
            for (int i = 0; i < meta.Count; i++)
            {
                PrefabMeta prefabMeta = meta[i];
                // string.Compare with no options is case-sensitive. The first entry with an equal
                // path is returned, and null is returned when there is none.
                if (string.Compare(prefabMeta.ResourcesPath, resPath) != 0) continue;
                return prefabMeta;
            }

            return null;
        }

        [Serializable]
        public class PrefabMeta
        {
            public string ResourcesPath;
            public List<ChildObj> Children;

            public void Load(GameObject cloneRoot)
            {
                if (Children == null || Children.Count == 0) return;
                for (int i = 0; i < Children.Count; i++)
                {
                    Children[i].Load(cloneRoot);
                }
            }

            [Serializable]
            public class ChildObj
            {
                /// <summary>
                /// Each index picks a child of the transform reached so far. For example, [2, 0]
                /// means the root's third child, then that child's first child. A null or empty
                /// list targets the clone root itself.
                /// </summary>
                public List<int> SiblingIndecies;
                public string SheetName;
                public string SpriteName;

                public void Load(GameObject cloneRoot)
                {
                    if (string.IsNullOrEmpty(SpriteName)) return;

                    var tr = cloneRoot.transform;

                    if (SiblingIndecies != null && SiblingIndecies.Count > 0)
                    {
                        for (int i = 0; i < SiblingIndecies.Count; i++)
                        {
                            int idx = SiblingIndecies[i];
                            // A bad index logs an error and abandons only this child.
                            // PrefabMeta.Load still goes on with the remaining children.
                            if (idx < 0 || idx >= tr.childCount)
                            {
                                Debug.LogError("Sibling index out of range in some obj of object with name \"" +
                                               cloneRoot.name + "\"");
                                return;
                            }

                            tr = tr.GetChild(idx);
                        }
                    }

                    var go = tr.gameObject;
                    UI2DSprite sprite = go.GetComponent<UI2DSprite>();
                    if (sprite == null)
                    {
                        Debug.LogError("No UI2DSprite on \"" + go.name + "\" while placing sprite \"" + SpriteName +
                                       "\"");
                        return;
                    }

                    // The sprite must already be cached by LoadSprite with the same SheetName. If
                    // it is not, the current sprite2D is left unchanged and an error is logged.
                    var loadedSprite = SpriteLoader.GetSprite(SpriteName, SheetName);
                    if (loadedSprite == null)
                    {
                        Debug.LogError("No loaded sprite with name \"" + SpriteName + "\"");
                    }
                    else
                    {
                        sprite.sprite2D = loadedSprite;
                    }
                }
            }
        }
    }
}
