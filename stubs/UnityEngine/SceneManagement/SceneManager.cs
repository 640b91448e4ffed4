// Stand-in for the Unity engine (scenes): SceneManager. There are no scene files here: a scene is code that the
// start registers under the scene's name (RegisterScene, a stand-in-only call) and that creates the scene's
// objects. Loading a scene (Single) destroys the objects not kept by DontDestroyOnLoad, then runs the builder;
// the built objects get Awake/OnEnable once the builder has set them all up, as a loaded scene's objects do.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        sealed class Record
        {
            public int Handle;
            public string Name;
            public int BuildIndex;
        }

        sealed class PendingOp
        {
            public AsyncOperation Operation;
            public string LoadName;
            public LoadSceneMode Mode;
            public int UnloadHandle;
            public int Frames;
        }

        const int DontDestroyHandle = -1;

        static readonly List<string> s_BuildOrder = new List<string>();
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<Record> s_Loaded = new List<Record>();
        static readonly List<PendingOp> s_Pending = new List<PendingOp>();
        static Record s_Active;
        static Record s_Building;
        static int s_NextHandle;
        static bool s_FirstLoadDone;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Stand-in only: registers the code that builds the scene of that name; its build index is the
        /// order of registration.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!s_Builders.ContainsKey(name))
                s_BuildOrder.Add(name);
            s_Builders[name] = build;
        }

        public static int sceneCount
        {
            get { return s_Loaded.Count; }
        }

        public static int sceneCountInBuildSettings
        {
            get { return s_BuildOrder.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(ActiveRecord().Handle);
        }

        public static bool SetActiveScene(Scene scene)
        {
            Record r = s_Loaded.Find(x => x.Handle == scene.handle);
            if (r == null)
                return false;
            s_Active = r;
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(s_Loaded[index].Handle);
        }

        public static Scene GetSceneByName(string name)
        {
            // Only an exact match on the name counts here, while Unity also accepts the scene's
            // path as listed in the build settings, without the .unity extension.
            Record r = s_Loaded.Find(x => x.Name == name);
            return new Scene(r == null ? 0 : r.Handle);
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            Record r = s_Loaded.Find(x => x.BuildIndex == buildIndex);
            return new Scene(r == null ? 0 : r.Handle);
        }

        // ---- loading ----

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(NameOfBuildIndex(sceneBuildIndex), LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            LoadScene(NameOfBuildIndex(sceneBuildIndex), mode);
        }

        /// <summary>Loads at once when called from outside a frame (the start); from inside one, at the next frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!CheckKnown(sceneName))
                return;
            // Unity never builds the scene inside LoadScene and always finishes the load at the
            // next frame, whereas a call here from outside a frame builds the scene before
            // returning.
            if (PlayerLoop.InFrame)
                s_Pending.Add(new PendingOp { LoadName = sceneName, Mode = mode });
            else
                Load(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(NameOfBuildIndex(sceneBuildIndex), LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            return LoadSceneAsync(NameOfBuildIndex(sceneBuildIndex), mode);
        }

        /// <summary>The scene loads over the next frames: progress reaches 0.9 after one frame, and the scene is
        /// built on the next frame that finds allowSceneActivation true; then isDone.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!CheckKnown(sceneName))
                return null;
            AsyncOperation op = new AsyncOperation();
            s_Pending.Add(new PendingOp { Operation = op, LoadName = sceneName, Mode = mode });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            return Unload(scene.handle);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return Unload(GetSceneByName(sceneName).handle);
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            return Unload(GetSceneByBuildIndex(sceneBuildIndex).handle);
        }

        static AsyncOperation Unload(int handle)
        {
            if (s_Loaded.Find(x => x.Handle == handle) == null || s_Loaded.Count <= 1)
                return null;
            AsyncOperation op = new AsyncOperation();
            // The unload here finishes whole at the start of the next frame, with no progress
            // steps, while Unity's unload can span several frames.
            s_Pending.Add(new PendingOp { Operation = op, UnloadHandle = handle });
            return op;
        }

        /// <summary>Called by the player loop at the start of each frame.</summary>
        internal static void RunPendingLoads()
        {
            foreach (PendingOp p in new List<PendingOp>(s_Pending))
            {
                if (p.UnloadHandle != 0)
                {
                    s_Pending.Remove(p);
                    DestroyScene(p.UnloadHandle);
                    p.Operation.Complete();
                    continue;
                }
                if (p.Operation == null)
                {
                    s_Pending.Remove(p);
                    Load(p.LoadName, p.Mode);
                    continue;
                }
                if (++p.Frames == 1)
                {
                    p.Operation.SetProgress(0.9f);
                    continue;
                }
                if (!p.Operation.allowSceneActivation)
                    continue;
                s_Pending.Remove(p);
                Load(p.LoadName, p.Mode);
                p.Operation.Complete();
            }
        }

        static bool CheckKnown(string sceneName)
        {
            if (sceneName != null && s_Builders.ContainsKey(sceneName))
                return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"
                + " (no builder registered with SceneManager.RegisterScene).");
            return false;
        }

        static string NameOfBuildIndex(int index)
        {
            return index >= 0 && index < s_BuildOrder.Count ? s_BuildOrder[index] : "#" + index;
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            bool first = !s_FirstLoadDone;
            s_FirstLoadDone = true;
            if (first)
                RunInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
            if (mode == LoadSceneMode.Single)
            {
                foreach (Record r in new List<Record>(s_Loaded))
                    DestroyScene(r.Handle);
                Time.LevelLoaded();
            }
            Record record = new Record { Handle = ++s_NextHandle, Name = sceneName, BuildIndex = s_BuildOrder.IndexOf(sceneName) };
            s_Loaded.Add(record);
            if (mode == LoadSceneMode.Single || s_Active == null)
                s_Active = record;

            Record outer = s_Building;
            s_Building = record;
            Lifecycle.BeginDeferred();
            try
            {
                s_Builders[sceneName]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_Building = outer;
                Lifecycle.EndDeferred();
            }
            if (first)
                RunInitializeMethods(RuntimeInitializeLoadType.AfterSceneLoad);
            Action<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers == null)
                return;
            try
            {
                handlers(new Scene(record.Handle), mode);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static void DestroyScene(int handle)
        {
            foreach (GameObject go in GameObject.AllLive())
            {
                if (!go.m_Destroyed && go.m_SceneHandle == handle && (object)go.transform.parent == null)
                    Lifecycle.DestroyNow(go);
            }
            s_Loaded.RemoveAll(r => r.Handle == handle);
            if (s_Active != null && s_Active.Handle == handle)
                s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
        }

        /// <summary>
        /// Only BeforeSceneLoad and AfterSceneLoad methods ever run here, and only around the first
        /// load; Unity also runs methods marked SubsystemRegistration, AfterAssembliesLoaded and
        /// BeforeSplashScreen earlier at startup.
        /// </summary>
        static void RunInitializeMethods(RuntimeInitializeLoadType when)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                string an = assembly.GetName().Name;
                if (an.StartsWith("System") || an.StartsWith("Microsoft") || an == "mscorlib" || an == "netstandard")
                    continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type t in types)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        RuntimeInitializeOnLoadMethodAttribute a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (a == null || a.loadType != when || m.GetParameters().Length != 0 || m.ContainsGenericParameters)
                            continue;
                        try
                        {
                            m.Invoke(null, null);
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException ?? e);
                        }
                    }
                }
            }
        }

        // ---- what the object model asks ----

        internal static int DontDestroyOnLoadScene
        {
            get { return DontDestroyHandle; }
        }

        static Record ActiveRecord()
        {
            if (s_Active == null)
            {
                // Objects made before any scene is loaded go to an untitled first scene.
                s_Active = new Record { Handle = ++s_NextHandle, Name = "", BuildIndex = -1 };
                s_Loaded.Add(s_Active);
            }
            return s_Active;
        }

        internal static int HandleForNewObjects()
        {
            return s_Building != null ? s_Building.Handle : ActiveRecord().Handle;
        }

        internal static Scene SceneOfHandle(int handle)
        {
            return new Scene(handle);
        }

        internal static string NameOf(int handle)
        {
            if (handle == DontDestroyHandle)
                return "DontDestroyOnLoad";
            Record r = s_Loaded.Find(x => x.Handle == handle);
            return r == null ? null : r.Name;
        }

        internal static int BuildIndexOf(int handle)
        {
            Record r = s_Loaded.Find(x => x.Handle == handle);
            return r == null ? -1 : r.BuildIndex;
        }

        internal static bool IsLoaded(int handle)
        {
            return handle == DontDestroyHandle || s_Loaded.Exists(x => x.Handle == handle);
        }

        internal static void Clear()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = null;
            s_Building = null;
            s_FirstLoadDone = false;
            sceneLoaded = null;
        }
    }
}
