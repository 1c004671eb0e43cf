/*
 * Shows a row of toggles, one per count, and tracks which one is current. CommitChange builds one
 * data entry per count, each pointing at the proxy when one exists, and fills itemList with them.
 * A click on a toggle goes back through OnItemClick to GoTo, which stores the index and makes
 * target's list redraw its toggles.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Indicator : ProxyObject<Indicator>
{
    public event Action<Indicator> OnCurrentChange;

    public ItemList itemList;

    public int count;
    public int current = -1;

    bool isInitialized;

    protected override void Inherite(Indicator proxy)
    {
    }

    protected override void InheriteChange(Indicator proxy)
    {
        this.count = proxy.count;
    }

    protected override void CommitChange()
    {
        var listItems = new List<IndicatorItemData>(count);
        for (var i = 0; i < count; i++)
        {
            // Entries point at the proxy when present, so clicks and the current check both use
            // that instance's current.
            listItems.Add(new IndicatorItemData { Owner = this.proxy != null ? this.proxy : this });
        }

        // viewCount equals count, so every entry gets its own renderer and none is recycled.
        itemList.viewCount = count;
        itemList.Setup(listItems);

        isInitialized = true;
    }

    /// <summary>
    /// 指定したインデックスの項目に移動
    /// </summary>
    public void GoTo(int index)
    {
        // 選択中のインデックスを更新
        if (index == current)
        {
            return;
        }

        current = index;

        if (target == null)
        {
            return;
        }

        if (target.isInitialized && target.itemList != null)
        {
            target.itemList.ForceRefresh();
        }
    }

    public void OnItemClick(int index)
    {
        // Returning early keeps OnCurrentChange from firing when the clicked toggle is already
        // current.
        if (index == current)
        {
            return;
        }

        this.GoTo(index);

        if (OnCurrentChange != null)
        {
            OnCurrentChange(this);
        }
    }
}

public class IndicatorItem : ItemRenderer<IndicatorItemData>
{
    public SimpleToggle toggle;

    protected override void ApplyChange(IndicatorItemData data)
    {
        toggle.value = this.Index == data.Owner.current;
    }

    void OnClick()
    {
        this.data.Owner.OnItemClick(this.Index);
    }
}

public class IndicatorItemData
{
    public Indicator Owner;
}
