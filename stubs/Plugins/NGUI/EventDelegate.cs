// Stand-in for NGUI's EventDelegate: keeps the callbacks added to a list and calls them on Execute.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Keeps callbacks in a list and runs them in order, dropping one-shot entries once they have run.
/// Each entry wraps either a delegate or a target and method name, and the method is looked up by
/// reflection each time it runs. NGUI's delegates can also pass stored parameters to the method.
/// This stub only finds parameterless instance methods, and a name that matches none makes Execute
/// return false without calling anything.
/// </summary>
public class EventDelegate
{
    public delegate void Callback();

    MonoBehaviour mTarget;
    string mMethodName;
    Callback mCachedCallback;

    /// <summary>
    /// A one-shot delegate is removed from its list after it ran once.
    /// </summary>
    public bool oneShot;

    public EventDelegate(Callback call)
    {
        mCachedCallback = call;
    }

    /// <summary>
    /// Calls the target's parameterless method of that name, found by reflection as NGUI does.
    /// </summary>
    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public bool Execute()
    {
        if (mCachedCallback != null)
        {
            mCachedCallback();
            return true;
        }
        if (mTarget != null && !string.IsNullOrEmpty(mMethodName))
        {
            MethodInfo mi = mTarget.GetType().GetMethod(mMethodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            if (mi != null)
            {
                mi.Invoke(mTarget, null);
                return true;
            }
        }
        return false;
    }

    bool Same(Callback callback)
    {
        return mCachedCallback != null && mCachedCallback.Equals(callback);
    }

    bool Same(EventDelegate other)
    {
        if (other == null)
        {
            return false;
        }
        if (mCachedCallback != null)
        {
            return other.Same(mCachedCallback);
        }
        return other.mCachedCallback == null && ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
    }

    /// <summary>
    /// Runs every delegate of the list in order; a delegate may remove itself or others while it runs.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del == null)
            {
                ++i;
                continue;
            }
            del.Execute();
            if (i >= list.Count)
            {
                break;
            }
            if (list[i] != del)
            {
                continue;
            }
            if (del.oneShot)
            {
                list.RemoveAt(i);
                continue;
            }
            ++i;
        }
    }

    /// <summary>
    /// Adds the callback unless it is already in the list; returns the list's entry for it.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null)
        {
            return null;
        }
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Same(callback))
            {
                return list[i];
            }
        }
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        Add(list, ev, ev.oneShot);
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Same(ev))
            {
                return;
            }
        }
        EventDelegate copy = ev.mCachedCallback != null ? new EventDelegate(ev.mCachedCallback) : new EventDelegate(ev.mTarget, ev.mMethodName);
        copy.oneShot = oneShot;
        list.Add(copy);
    }

    /// <summary>
    /// Replaces whatever the list held with the one callback.
    /// </summary>
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        list.Clear();
        EventDelegate del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return false;
        }
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Same(callback))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null)
        {
            return false;
        }
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Same(ev))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}
