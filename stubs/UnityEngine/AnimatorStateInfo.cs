// Stand-in for the Unity engine (animation): AnimatorStateInfo, the state an Animator was last told to play.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly int m_Hash;

        internal AnimatorStateInfo(int hash)
        {
            m_Hash = hash;
        }

        public int fullPathHash { get { return m_Hash; } }
        public int shortNameHash { get { return m_Hash; } }
        public float normalizedTime { get { return 0f; } }
        public float length { get { return 0f; } }
        public float speed { get { return 1f; } }
        public bool loop { get { return false; } }

        public bool IsName(string name)
        {
            return Animator.StringToHash(name) == m_Hash;
        }

        public bool IsTag(string tag)
        {
            return false;
        }
    }
}
