// Stand-in for the Unity engine (player loop): the timers of MonoBehaviour.Invoke/InvokeRepeating, which
// call a method by name once its time (scaled game time) has come.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class InvokeScheduler
    {
        sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            if (Object.IsNull(owner))
                return;
            s_Entries.Add(new Entry { Owner = owner, Method = methodName, Due = Time.time + time, Repeat = repeatRate });
        }

        internal static void Cancel(MonoBehaviour owner, string methodName)
        {
            s_Entries.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (methodName == null || e.Method == methodName));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string methodName)
        {
            return s_Entries.Exists(e => ReferenceEquals(e.Owner, owner) && (methodName == null || e.Method == methodName));
        }

        internal static void Run()
        {
            foreach (Entry e in new List<Entry>(s_Entries))
            {
                if (!s_Entries.Contains(e) || Time.time < e.Due)
                    continue;
                if (e.Repeat > 0f)
                    e.Due += e.Repeat;
                else
                    s_Entries.Remove(e);
                if (Object.IsNull(e.Owner))
                {
                    s_Entries.Remove(e);
                    continue;
                }
                if (!Messages.CallByName(e.Owner, e.Method))
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
            }
        }

        internal static void Clear()
        {
            s_Entries.Clear();
        }
    }
}
