/*
 * Item list whose renderers are assigned in the inspector instead of being created. OnStart makes
 * this list their Owner, and OnChange binds them to data in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class PresetItemList : ItemListBase
{
    public List<ItemRenderer> items;

    public override int RendererCount
    {
        get
        {
            return items.Count;
        }
    }

    public override ItemRenderer this[int index]
    {
        get
        {
            return items[index];
        }
    }

    protected override void OnStart()
    {
        foreach (var item in items)
        {
            item.Owner = this;
        }
    }

    protected override ItemRenderer CreateItemRenderer(int index)
    {
        throw new System.NotSupportedException();
    }

    protected override void OnChange()
    {
        if (DataProvider == null)
        {
            return;
        }

        // Extra renderers or extra entries are ignored: 4 renderers and 2 entries set indices 0
        // and 1 and leave the other two untouched.
        int count = Mathf.Min(RendererCount, DataProvider.Count);

        for (int i = 0; i < count; ++i)
        {
            this[i].Index = i;
        }
    }
}
