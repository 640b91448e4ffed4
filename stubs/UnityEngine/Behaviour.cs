// Stand-in for the Unity engine (object model): UnityEngine.Behaviour, a component that can be enabled
// and disabled; a MonoBehaviour gets OnEnable/OnDisable when that changes while its GameObject is active.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (!IsNull(this))
                    Lifecycle.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && !IsNull(this) && gameObject.activeInHierarchy; }
        }
    }
}
