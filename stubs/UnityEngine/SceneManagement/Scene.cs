// Stand-in for the Unity engine (scenes): a handle to a loaded scene, as GameObject.scene and the
// SceneManager stand-in give it.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public int handle
        {
            get { return m_Handle; }
        }

        public string name
        {
            get { return SceneManager.NameOf(m_Handle); }
        }

        /// <summary>The path a scene of that name would have in the project's Assets folder.</summary>
        public string path
        {
            get { return IsValid() ? "Assets/Scenes/" + name + ".unity" : ""; }
        }

        public int buildIndex
        {
            get { return SceneManager.BuildIndexOf(m_Handle); }
        }

        public bool isLoaded
        {
            get { return SceneManager.IsLoaded(m_Handle); }
        }

        public int rootCount
        {
            get { return GetRootGameObjects().Length; }
        }

        public bool IsValid()
        {
            return SceneManager.IsLoaded(m_Handle);
        }

        /// <summary>
        /// A scene that is not loaded gives an empty array here, where Unity throws an
        /// ArgumentException.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in GameObject.AllLive())
            {
                if (go.m_SceneHandle == m_Handle && (object)go.transform.parent == null)
                    roots.Add(go);
            }
            return roots.ToArray();
        }

        public static bool operator ==(Scene lhs, Scene rhs)
        {
            return lhs.m_Handle == rhs.m_Handle;
        }

        public static bool operator !=(Scene lhs, Scene rhs)
        {
            return lhs.m_Handle != rhs.m_Handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).m_Handle == m_Handle;
        }

        public override int GetHashCode()
        {
            return m_Handle;
        }
    }
}
