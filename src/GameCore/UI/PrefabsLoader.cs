/*
 * Instantiates lists of prefabs from Resources under fixed children of the UIRoot camera,
 * spreading the work over frames and reporting progress. LoadMenuPrefabs loads the menu UI list,
 * and LoadGamePrefabs loads the game UI, effect, maniac and survivor lists in that order. Both set
 * the shared progress callback, counter, total and sync flag, run LoadPrefabs once per list, then
 * report 1 and reset the callback and sync flag, so only one load should run at a time.
 * LoadPrefabs yields a frame whenever the stopwatch passes _millisecondsForFrame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using GameCore.Common;


namespace GameCore.UI
{
    public class PrefabsLoader : MonoBehaviour
    {
        private static PrefabsLoader _inst;
        public static PrefabsLoader Inst
        {
            // Cached after the first scene lookup; if no instance exists (or the cached one was
            // destroyed with its scene) the lookup is repeated on every access.
            get { return _inst != null ? _inst : (_inst = FindObjectOfType<PrefabsLoader>()); }
        }

        /// <summary>
        /// Each directory is prefixed to a prefab name to form the Resources.Load path, e.g.
        /// "Prefabs/UI/" plus a name from _uiPrefabNames.
        /// </summary>
        [Header("UI")]
        [SerializeField]
        private string _uiResourcesDirectory = "Prefabs/UI/";
        [Header("Effects")]
        [SerializeField]
        private string _effectResourcesDirectory = "Prefabs/Effects/";
        [Header("Maniacs")]
        [SerializeField]
        private string _maniacResourcesDirectory = "Prefabs/Characters/Maniacs/";
        [Header("Survivors")]
        [SerializeField]
        private string _survivorResourcesDirectory = "Prefabs/Characters/Survivors/";

        private bool _inited;


        private GameObject __uiRoot;

        /// <summary>
        /// Found lazily under the UIRoot's Camera child and then cached; the effect, maniac and
        /// survivor roots below follow the same pattern with their own sub-paths.
        /// </summary>
        private GameObject _uiRoot
        {
            get { return __uiRoot ?? (__uiRoot = FindObjectOfType<UIRoot>().gameObject.transform.Find("Camera").gameObject); }
        }

        private GameObject __effectsRoot;

        private GameObject _effectsRoot
        {
            get { return __effectsRoot ?? (__effectsRoot = FindObjectOfType<UIRoot>().gameObject.transform.Find("Camera").transform.Find("Prefabs/Effects").gameObject); }
        }

        private GameObject __maniacsRoot;

        private GameObject _maniacsRoot
        {
            get { return __maniacsRoot ?? (__maniacsRoot = FindObjectOfType<UIRoot>().gameObject.transform.Find("Camera").transform.Find("Prefabs/Characters/Maniacs").gameObject); }
        }

        private GameObject __survivorsRoot;

        private GameObject _survivorsRoot
        {
            get { return __survivorsRoot ?? (__survivorsRoot = FindObjectOfType<UIRoot>().gameObject.transform.Find("Camera").transform.Find("Prefabs/Characters/Survivors").gameObject); }
        }

        [SerializeField]
        private List<string> _uiPrefabNames;
        [SerializeField]
        private List<string> _gameUIPrefabNames;
        [SerializeField]
        private List<string> _effectPrefabNames;
        [SerializeField]
        private List<string> _maniacPrefabNames;
        [SerializeField]
        private List<string> _survivorPrefabNames;

        /// <summary>
        /// Progress is _counter / _total, shared by every list of one load call; e.g. 5 of 20
        /// prefabs done reports 0.25.
        /// </summary>
        private float _total;
        private float _counter;
        private Action<float> _progressCallback;
        /// <summary>
        /// When true, the stopwatch is never started, so the frame budget is never hit and a whole
        /// load runs in one frame.
        /// </summary>
        private bool _synchronized;

        /// <summary>
        /// Frame budget: once this many milliseconds pass, LoadPrefabs reports progress and yields.
        /// </summary>
        private int _millisecondsForFrame = 250;


        public IEnumerator LoadMenuPrefabs(Action<float> progressCallback, bool sync = false)
        {
            var sw = new Stopwatch();
            _progressCallback = progressCallback;
            _counter = 0;
            // Only the UI list counts toward the total here, so the ratio reaches 1 when that list
            // finishes.
            _total = _uiPrefabNames.Count;
            _synchronized = sync;
            yield return StartCoroutine(LoadPrefabs(_uiRoot, _uiResourcesDirectory, _uiPrefabNames, sw, true));

            if (_progressCallback != null)
                _progressCallback(1);
            _progressCallback = null;
            sw.Stop();
            sw = null;

            _synchronized = false;
        }


        public IEnumerator LoadGamePrefabs(Action<float> progressCallback, bool sync = false, bool registerInPanelPool = false)
        {
            var sw = new Stopwatch();
            _progressCallback = progressCallback;
            _counter = 0;
            // The total spans all four lists, so progress keeps rising across the separate
            // LoadPrefabs calls instead of restarting for each one.
            _total = _effectPrefabNames.Count + _maniacPrefabNames.Count + _survivorPrefabNames.Count + _gameUIPrefabNames.Count;
            _synchronized = sync;
            // Game UI prefabs get their sprites placed and are registered in the panel pool; the
            // other three lists get neither.
            yield return StartCoroutine(LoadPrefabs(_uiRoot, _uiResourcesDirectory, _gameUIPrefabNames, sw, true, true));
            yield return StartCoroutine(LoadPrefabs(_effectsRoot, _effectResourcesDirectory, _effectPrefabNames, sw));
            yield return StartCoroutine(LoadPrefabs(_maniacsRoot, _maniacResourcesDirectory, _maniacPrefabNames, sw));
            yield return StartCoroutine(LoadPrefabs(_survivorsRoot, _survivorResourcesDirectory, _survivorPrefabNames, sw));

            if(_progressCallback != null)
            _progressCallback(1);
            _progressCallback = null;
            sw.Stop();
            sw = null;
            _synchronized = false;
        }

        private IEnumerator LoadPrefabs(GameObject rootGO, string resDir, List<string> prefabNames, Stopwatch sw, bool placeSprites = false, bool registerInPanelPool = false)
        {
            ResetStopwatch(sw);
            var root = rootGO.transform;
            foreach (var prefabName in prefabNames)
            {
                // Empty names still count as done, so progress can reach the full total.
                if (string.IsNullOrEmpty(prefabName))
                {
                    ++_counter;
                    continue;
                }
                // The budget is checked both before the load and before the instantiate, so a slow
                // Resources.Load is followed by a yield before the instance is made.
                if (sw.ElapsedMilliseconds >= _millisecondsForFrame)
                {
                    if (_progressCallback != null)
                        _progressCallback(_counter / _total);
                    yield return null;
                    ResetStopwatch(sw);
                }
                var prefab = Resources.Load<GameObject>(resDir + prefabName);
                if (sw.ElapsedMilliseconds >= _millisecondsForFrame)
                {
                    if (_progressCallback != null)
                        _progressCallback(_counter / _total);
                    yield return null;
                    ResetStopwatch(sw);
                }
                var go = Instantiate(prefab, root) as GameObject;

                var po = go.GetComponent<Prefab.PrefabObject>();
                if (po != null)
                {
                    po.InitInstance();
                }

                if (registerInPanelPool)
                {
                    var uiUIRootNode = go.GetComponent<Common.IUIRootNode>() as MonoBehaviour;
                    if (uiUIRootNode != null)
                    {
                        StateMachine.Instance.panel_pool.Register(uiUIRootNode);
                    }
                }

                if (placeSprites)
                {
                    // Sprites are looked up by the same path the prefab was loaded from.
                    SpriteLoader.LoadSpritesForGameObject(resDir + prefabName, go);
                }
                ++_counter;
            }
        }

        private void ResetStopwatch(Stopwatch sw)
        {
            // Stop and Reset zero the elapsed time; restarting only when not synchronized keeps it
            // at zero in sync mode.
            sw.Stop();
            sw.Reset();
            if (!_synchronized) sw.Start();
        }
    }
}
