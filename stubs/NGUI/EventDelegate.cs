// Stand-in for NGUI: EventDelegate, a callback kept in the lists that buttons, tweens and inputs run: a closure
// added at run time, or one set in a prefab by its target and method's name, which a copy of the prefab points at
// the copy's own component (Instantiate maps the target as every reference inside the copied hierarchy).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;

    private readonly Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName))
            return false;
        MethodInfo method = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        if (method == null)
            return false;
        method.Invoke(mTarget, null);
        return true;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return mCallback == null;
        if (obj is Callback)
            return mCallback != null && mCallback.Equals(obj);
        EventDelegate other = obj as EventDelegate;
        if (other != null)
            return ReferenceEquals(this, other) || (mCallback != null && mCallback.Equals(other.mCallback));
        return false;
    }

    public override int GetHashCode()
    {
        return mCallback != null ? mCallback.GetHashCode() : 0;
    }

    /// <summary>
    /// Runs every delegate of the list once. A callback may change the list (clear it, add or remove
    /// entries): each entry is run at most once and the walk goes on from where it stood.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null || list.Count == 0)
            return;
        EventDelegate[] snapshot = list.ToArray();
        for (int i = 0; i < snapshot.Length; i++)
        {
            EventDelegate del = snapshot[i];
            if (del == null || !list.Contains(del))
                continue;
            del.Execute();
        }
    }

    /// <summary>
    /// Adds the callback unless the list already holds it; returns the list's entry.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
            return null;
        foreach (EventDelegate del in list)
        {
            if (del != null && del.Equals(callback))
                return del;
        }
        EventDelegate added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
            return false;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].Equals(callback))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}
