// Stand-in for the Unity engine (assets): the operation Resources.LoadAsync returns.
namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset
        {
            get { return m_Asset; }
        }
    }
}
