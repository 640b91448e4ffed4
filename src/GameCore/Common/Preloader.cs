/*
 * Drives startup from the preloader scene. It starts audio and the loader screen with rotating
 * hints, initialises comparers, loads the main scene additively, then unloads its own scene and
 * makes the main scene active. The loader stays up until FinishLoadingAnim has been called and
 * Profile.Inst holds a value. Then the startup objects are hidden and hint rotation stops.
 * _finished is static and is never reset here, so a single call to FinishLoadingAnim releases the
 * wait.
 */
using System.Collections;
using System.Diagnostics;
using GameCore.Common.AudioSystem;
using GameCore.Tools;
using GameCore.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Scene = UnityEngine.SceneManagement.Scene;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace GameCore.Common
{
    public class Preloader : MonoBehaviour
    {
        static bool _finished = false;

        [SerializeField]
        string _mainSceneName;
        [SerializeField]
        GameObject[] _hideOnStartup;

        public static void FinishLoadingAnim()
        {
            _finished = true;
        }

        Coroutine _changeHintsCoro = null;

        void Start()
        {
            gameObject.AddComponent<AdvertIdHelper>();
            StartCoroutine(Load());
        }

        private IEnumerator ChangeLoaderHints(float period)
        {
            UILoader.Inst.ChangeHint();

            var timer = period;

            // Shows a new hint immediately and then every period seconds of accumulated frame
            // time; with a period of 5, the hint changes once about 5 seconds of deltaTime have
            // been subtracted.
            while (true)
            {
                timer -= Time.deltaTime;
                if(timer <= 0)
                {
                    timer = period;
                    UILoader.Inst.ChangeHint();
                }

                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator WaitLoadProducts()
        {
            while (!PurchaseDataCollector.ProductsReceived)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        IEnumerator Load()
        {
            AudioManager.instance.Start();
            AudioManager.PlayBackground("menu_background_music");
            UILoader.Inst.gameObject.SetActive(true);
            UILoader.SetStage(UILoader.Stages.Begin);
            _changeHintsCoro = StartCoroutine(ChangeLoaderHints(5f));
            UILoader.SetStage(UILoader.Stages.Reflection);
            yield return StartCoroutine(Comparers.InitAsync());

            var sw = new Stopwatch();
            sw.Start();
            var scene = gameObject.scene;
            UILoader.SetStage(UILoader.Stages.MainSceneLoading);
            var op = SceneManager.LoadSceneAsync(_mainSceneName, LoadSceneMode.Additive);
            // While activation is held back, Unity stops reporting progress at 0.9 until
            // activation is allowed, so this loop waits for the load phase alone.
            op.allowSceneActivation = false;
            while (op.progress < 0.9f)
                yield return null;
            sw.Stop();
            UnityEngine.Debug.Log("Scene load time ms: " + sw.ElapsedMilliseconds);

            sw.Reset();
            sw.Start();
            UILoader.SetStage(UILoader.Stages.MainSceneAwaking);
            // Releasing activation runs the scene's awake step, which is timed separately.
            op.allowSceneActivation = true;
            while (!op.isDone)
                yield return null;
            sw.Stop();
            UnityEngine.Debug.Log("Scene awake time ms: " + sw.ElapsedMilliseconds);

            sw.Reset();
            sw.Start();
            StartCoroutine(WaitLoadProducts());
            sw.Stop();
            UnityEngine.Debug.Log("Wait product received: " + sw.ElapsedMilliseconds);

            sw.Reset();
            // Keeps this object and its coroutine alive when its own scene is unloaded on the next
            // line.
            DontDestroyOnLoad(gameObject);
            SceneManager.UnloadSceneAsync(scene);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(_mainSceneName));

            // Polled once per frame.
            while (!_finished || Profile.Inst.value == null)
                yield return null;

            foreach (var go in _hideOnStartup)
            {
                go.SetActive(false);
            }

            StopCoroutine(_changeHintsCoro);
            _changeHintsCoro = null;
            UILoader.SetStage(UILoader.Stages.End);
            UILoader.Inst.gameObject.SetActive(false);
        }
    }
}
