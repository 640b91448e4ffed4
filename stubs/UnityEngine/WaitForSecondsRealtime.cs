// Stand-in for the Unity engine (coroutines): waits the given seconds of unscaled time
// (Time.realtimeSinceStartup, which is the player loop's clock).
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f)
                    m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_WaitUntil)
                    return true;
                Reset();
                return false;
            }
        }

        public override void Reset()
        {
            m_WaitUntil = -1f;
        }
    }
}
