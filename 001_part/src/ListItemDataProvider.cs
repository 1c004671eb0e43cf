/*
 * Exposes a List<T> as an item provider with change notification; a null list counts as empty, and
 * an index past the end returns default.
 */
using System;
using System.Collections.Generic;

public interface IItemDataProvider
{
    int Count { get; }
    event Action OnChange;
}

public interface IItemDataProvider<T> : IItemDataProvider
{
    T this[int index] { get; }
}

public class ListItemDataProvider<T> : IItemDataProvider<T>
{
    protected List<T> list;

    public event Action OnChange;

    public int Count
    {
        get { return list != null ? list.Count : 0; }
    }

    public T this[int index]
    {
        get { return list == null || index >= this.list.Count ? default(T) : list[index]; }
    }

    public void Setup(List<T> list, bool triggerChange = true)
    {
        this.list = list;
        // Pass false to swap the list without telling subscribers.
        if (triggerChange)
        {
            this.TriggerOnChange();
        }
    }

    public void TriggerOnChange()
    {
        if (OnChange != null)
        {
            OnChange();
        }
    }

    public static ListItemDataProvider<T> Create(List<T> list)
    {
        // Create notifies during Setup before anyone can subscribe, so ItemListBase.Setup calls
        // its handler itself.
        var result = new ListItemDataProvider<T>();
        result.Setup(list);
        return result;
    }
}
