/*
 * Base for lists that draw the entries of a data provider through renderers built from a prefab.
 * Setup subscribes to the provider, so every provider change runs OnDataProviderChange and then
 * ApplyChange. Renderers read their entry through Owner.DataProvider when their Index is set.
 * After a commit, a coroutine resets child scroll views once changes have finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ItemListBase : UIBase
{
    public GameObject prefab;
    public int viewCount;
    public ArrangedContainer container;
    public Func<GameObject, ItemRenderer> GetItemRendererFunc;

    public bool autoReposition=true;

    public IItemDataProvider DataProvider { get; private set; }

    public abstract int RendererCount { get; }
    public abstract ItemRenderer this[int index] { get; }

    public void Setup<T>(List<T> dataProvider)
    {
        // Each call wraps the list in a new provider, so passing the same list again still counts
        // as a change and rebuilds the view.
        this.Setup(ListItemDataProvider<T>.Create(dataProvider));
    }

    public void Setup(IItemDataProvider dataProvider)
    {
        if (this.DataProvider == dataProvider)
        {
            return;
        }

        // The old provider is unsubscribed so it no longer triggers this list.
        if (this.DataProvider != null)
        {
            this.DataProvider.OnChange -= this.OnDataProviderChange;
        }

        this.DataProvider = dataProvider;

        this.DataProvider.OnChange += this.OnDataProviderChange;
        // Runs once right away, because the provider may already hold data before this list
        // subscribed.
        this.OnDataProviderChange();
    }

    /// <summary>
    /// ForceRefresh redraws every renderer; Refresh below only reassigns each Index, which redraws
    /// a renderer just when its entry object changed.
    /// </summary>
    public void ForceRefresh()
    {
        for (var i = 0; i < this.RendererCount; i++)
        {
            var item = this[i];
            item.ApplyChange();
        }
    }

    public void Refresh()
    {
        for (var i = 0; i < this.RendererCount; i++)
        {
            var item = this[i];
            item.Index = item.Index;
        }
    }

    public virtual void OnItemRendererStart(ItemRenderer renderer)
    {

    }

    protected virtual void OnDataProviderChange()
    {
        ApplyChange();
    }

    protected virtual ItemRenderer GetItemRenderer(GameObject item)
    {
        // GetItemRendererFunc lets the renderer be found somewhere other than on the prefab root.
        if (GetItemRendererFunc != null)
        {
            return GetItemRendererFunc(item);
        }

        return item.GetComponent<ItemRenderer>();
    }

    protected virtual ItemRenderer CreateItemRenderer(int index)
    {
        var item = this.GetItemRenderer((GameObject)GameObject.Instantiate(prefab));

        UIUtils.SetIdentity(this.gameObject, item.gameObject);

        // Owner must be set before the renderer is used, since its Index setter reads
        // Owner.DataProvider; names look like renderer_003.
        item.Owner = this;
        item.name = "renderer_" + index.ToString("000");

        return item;
    }

    protected override void OnCommitChange()
    {
        if (autoReposition)
        {
            SafeStartCoroutine(this.RepositionRoutine());
        }
    }

    /// <summary>
    /// Waits until IsChanging is false, then one more end of frame, before resetting every
    /// UIScrollView under this list to its start.
    /// </summary>
    private IEnumerator RepositionRoutine()
    {
        while (IsChanging)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();
        foreach (var scroll in GetComponentsInChildren<UIScrollView>())
        {
            scroll.ResetPosition();
        }
        yield break;
    }

    protected override void OnDestroy()
    {
        if (DataProvider != null)
        {
            DataProvider.OnChange -= this.OnDataProviderChange;
        }

        base.OnDestroy();
    }
}

public abstract class ItemRenderer : UIBase
{
    private int index;

    public ItemListBase Owner { get; set; }

    public int Index
    {
        get { return index; }
        set
        {
            index = value;
            // The new index is stored first, and ApplyChange runs only when OnIndexChange reports
            // new data.
            if (OnIndexChange(value))
            {
                ApplyChange();
            }
        }
    }

    protected abstract bool OnIndexChange(int newIndex);

    protected override void OnStart()
    {
        if (Owner != null)
        {
            Owner.OnItemRendererStart(this);
        }
    }

    protected override void OnChange()
    {
        ApplyChange();
    }
}

public abstract class ItemRenderer<T> : ItemRenderer where T : class
{
    protected T data;

    protected override bool OnIndexChange(int newIndex)
    {
        var provider = Owner.DataProvider as IItemDataProvider<T>;
        var newData = provider[newIndex];
        // Data is compared by reference; with ListItemDataProvider an index past the end yields
        // null here.
        if (data == newData)
        {
            return false;
        }
        data = newData;
        return true;
    }

    protected abstract void ApplyChange(T data);

    public sealed override void ApplyChange()
    {
        // Before start the typed ApplyChange is not called; base.TriggerOnChange runs instead.
        if (IsStarted)
        {
            ApplyChange(data);
        }
        else
        {
            base.TriggerOnChange();
        }
    }

    /// <summary>
    /// Sets data without touching Index or redrawing.
    /// </summary>
    public void SetData(T data)
    {
        this.data = data;
    }
}
