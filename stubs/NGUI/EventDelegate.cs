// Stand-in for the NGUI toolkit: EventDelegate, the callback lists its components execute.
using System.Collections.Generic;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public bool oneShot;

    Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    internal void Execute()
    {
        if (mCallback != null)
        {
            mCallback();
        }
    }

    public override bool Equals(object obj)
    {
        EventDelegate other = obj as EventDelegate;
        if (other != null)
        {
            return other == this || Equals(other.mCallback);
        }
        Callback callback = obj as Callback;
        return callback != null && callback.Equals(mCallback);
    }

    public override int GetHashCode()
    {
        return mCallback != null ? mCallback.GetHashCode() : 0;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; )
        {
            // A null entry throws here, whereas NGUI's Execute skips null entries.
            EventDelegate del = list[i];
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

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate del = Find(list, callback);
        if (del == null)
        {
            del = new EventDelegate(callback);
            list.Add(del);
        }
        return del;
    }

    internal static void Add(List<EventDelegate> list, EventDelegate del)
    {
        if (Find(list, del.mCallback) == null)
        {
            list.Add(del);
        }
    }

    public static void Set(List<EventDelegate> list, Callback callback)
    {
        list.Clear();
        list.Add(new EventDelegate(callback));
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        EventDelegate del = Find(list, callback);
        return del != null && list.Remove(del);
    }

    static EventDelegate Find(List<EventDelegate> list, Callback callback)
    {
        foreach (EventDelegate del in list)
        {
            if (del.Equals(callback))
            {
                return del;
            }
        }
        return null;
    }
}
