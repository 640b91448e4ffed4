// Stand-in for the Unity engine (object model): UnityEngine.MonoBehaviour, the base of scripts. Its message
// methods (Awake, Start, Update, ...) are found by reflection and called by the PlayerLoop stand-in;
// coroutines and Invoke timers run on the loop's clock.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return CoroutineRunner.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            CoroutineRunner.Stop(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            CoroutineRunner.Stop(this, routine);
        }

        public void StopAllCoroutines()
        {
            CoroutineRunner.StopAll(this);
        }

        public void Invoke(string methodName, float time)
        {
            InvokeScheduler.Add(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            InvokeScheduler.Add(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            InvokeScheduler.Cancel(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            InvokeScheduler.Cancel(this, methodName);
        }

        public bool IsInvoking()
        {
            return InvokeScheduler.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return InvokeScheduler.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
