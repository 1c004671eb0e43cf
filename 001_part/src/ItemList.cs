/*
 * Shows a long list with a small pool of renderers: the container lays out one placeholder widget
 * per data entry, and at most viewCount renderers move between placeholders as the view scrolls.
 * OnChange rebuilds placeholders first, then renderers, then places them with ApplyOffset. Scroll
 * bar changes reach OnScroll, which only records newOffset; LateUpdate applies it once per frame,
 * and setting each renderer's Index makes it load its entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemList : ItemListBase
{
    public UIScrollView scrollView;
    public bool autoScrollToEnd;

    /// <summary>
    /// Number of lines beyond the visible window; the scroll value 0..1 maps onto 0..lineCount.
    /// </summary>
    private int lineCount;

    private List<PlaceHolder> placeholders;
    private List<ListItem> items;
    /// <summary>
    /// offset is the entry index shown first; newOffset is the one asked for by the last scroll
    /// event and is applied in LateUpdate.
    /// </summary>
    private int offset;
    private int newOffset;

    private int pendingCount;

    public override int RendererCount { get { return items.Count; } }
    public override ItemRenderer this[int index] { get { return items[index].Renderer; } }

    public override void OnItemRendererStart(ItemRenderer renderer)
    {
        base.OnItemRendererStart(renderer);

        if (scrollView == null)
        {
            return;
        }

        // Every BoxCollider under the renderer gets a UIDragScrollView tied to scrollView, so a
        // drag that starts on an item moves the list.
        var colliders = renderer.GetComponentsInChildren<BoxCollider>();
        foreach (var boxCollider in colliders)
        {
            var dsv = NGUITools.AddMissingComponent<UIDragScrollView>(boxCollider.gameObject);
            dsv.scrollView = this.scrollView;
        }
    }

    public void ResetPosition()
    {
        if (this.scrollView.verticalScrollBar)
        {
            this.scrollView.verticalScrollBar.value = 0f;
        }
        if (this.scrollView.horizontalScrollBar)
        {
            this.scrollView.horizontalScrollBar.value = 0f;
        }
    }

    protected override void OnStart()
    {
        if (scrollView == null)
        {
            return;
        }

        if (scrollView.verticalScrollBar)
        {
            this.scrollView.verticalScrollBar.value = 0f;
            // OnScroll is registered here and removed again in OnDestroy.
            EventDelegate.Add(scrollView.verticalScrollBar.onChange, this.OnScroll);
        }
        if (scrollView.horizontalScrollBar)
        {
            this.scrollView.horizontalScrollBar.value = 0f;
            EventDelegate.Add(scrollView.horizontalScrollBar.onChange, this.OnScroll);
        }
    }

    protected override void OnDestroy()
    {
        if (this.scrollView != null)
        {
            if (scrollView.verticalScrollBar)
            {
                EventDelegate.Remove(scrollView.verticalScrollBar.onChange, this.OnScroll);
            }
            if (scrollView.horizontalScrollBar)
            {
                EventDelegate.Remove(scrollView.horizontalScrollBar.onChange, this.OnScroll);
            }
        }
        base.OnDestroy();
    }

    protected override void OnDataProviderChange()
    {
        // Example: 25 entries, viewCount 10 and 4 per line give ceil(15 / 4) = 4 lines; maxPerLine
        // 0 counts one entry per line. With fewer entries than viewCount the value is zero or
        // negative, and the clamp in ApplyOffset keeps the offset at 0.
        lineCount = (int)Math.Ceiling((DataProvider.Count - this.viewCount) /
             (float)(container.maxPerLine > 0 ? container.maxPerLine : 1));
        base.OnDataProviderChange();
    }

    protected override void OnChange()
    {
        if (DataProvider == null)
        {
            return;
        }

        base.OnChange();

        // Placeholders must exist before renderers, since each new renderer is attached to the
        // placeholder of its own index.
        this.RebuildPlaceHolder();
        this.RebuildListItem();
        if (scrollView != null)
        {
            scrollView.UpdateScrollbars(true);
        }

        this.ApplyOffset();

        if (autoScrollToEnd && scrollView != null)
        {
            if (scrollView.verticalScrollBar)
            {
                this.scrollView.verticalScrollBar.value = 1f;
            }
            if (scrollView.horizontalScrollBar)
            {
                this.scrollView.horizontalScrollBar.value = 1f;
            }
        }
        if (scrollView != null)
        {
            SafeStartCoroutine(this.AdjusctPanelRoutine());
        }
    }

    /// <summary>
    /// Keeps the panel's widgets marked static while the list is changing, checking at each end of
    /// frame, then clears the flag and marks the panel dirty so it redraws with the final
    /// positions.
    /// </summary>
    private IEnumerator AdjusctPanelRoutine()
    {
        scrollView.panel.widgetsAreStatic = true;

        while (IsChanging)
        {
            yield return new WaitForEndOfFrame();
        }

        scrollView.panel.widgetsAreStatic = false;
        scrollView.panel.SetDirty();
        yield break;
    }

    private void OnScroll()
    {
        // UIProgressBar.current is the bar whose onChange is running, so one handler serves both
        // bars.
        if (UIProgressBar.current != null)
        {
            this.OnScroll(UIProgressBar.current.value);
        }
    }

    private void OnScroll(float val)
    {
        val = float.IsNaN(val) ? 0 : Math.Max(0, Math.Min(val, 1));
        // NaN becomes 0; values below half round down and the rest round up, so 0 and 1 reach the
        // first and last line. With lineCount 4 and 4 per line, 0.3 gives floor(1.2) = 1 and
        // offset 4, 0.6 gives ceil(2.4) = 3 and offset 12, 1 gives offset 16.
        var line = val < 0.5f ? (int)Math.Floor(lineCount * val) : (int)Math.Ceiling(lineCount * val);
        var offset = 0;
        if (container.maxPerLine > 0)
        {
            offset = line * container.maxPerLine;
        }
        else
        {
            offset = line;
        }
        newOffset = offset;
    }

    void LateUpdate()
    {
        // Only the last scroll value of a frame is applied, and nothing moves while the offset is
        // unchanged.
        if (offset != newOffset)
        {
            offset = newOffset;
            this.ApplyOffset();
        }
    }

    private void ApplyOffset()
    {
        // The offset is clamped to 0..Count - viewCount; in the example above, 16 with 25 entries
        // becomes 15, showing entries 15 to 24.
        var offset = Math.Max(0, Math.Min(this.offset, DataProvider.Count - viewCount));
        for (int index = 0, max = Math.Min(DataProvider.Count, viewCount); index < max; index++)
        {
            var holderIndex = index + offset;
            if (holderIndex >= placeholders.Count)
            {
                break;
            }
            var holder = placeholders[holderIndex];
            // The renderer is chosen by holderIndex % viewCount, so an entry keeps the same pool
            // slot: at offset 15, entry 15 uses renderer 5 and entry 24 uses renderer 4.
            var item = items[holderIndex % viewCount];

            if (item.Parent != null)
            {
                // The renderer leaves its old placeholder first, so that placeholder no longer
                // claims it.
                item.Parent.ListItem = null;
            }
            item.Parent = holder;
            holder.ListItem = item;
            // Setting Index reads the entry again through OnIndexChange and redraws only when the
            // data object differs.
            item.Renderer.Index = holderIndex;
        }
    }

    private void RebuildPlaceHolder()
    {
        bool dirty = false;
        if (placeholders == null)
        {
            placeholders = new List<PlaceHolder>(DataProvider.Count);
        }

        while (placeholders.Count < DataProvider.Count)
        {
            var placeholder = CreatePlaceHolder(placeholders.Count);
            placeholders.Add(placeholder.gameObject.AddComponent<PlaceHolder>());
            dirty = true;
        }

        while (placeholders.Count > DataProvider.Count)
        {
            var index = placeholders.Count - 1;
            var placeholder = placeholders[index];

            // A renderer on a placeholder being removed is handed to the placeholder at index %
            // items.Count first.
            if (placeholder.ListItem != null)
            {
                placeholders[index % items.Count].ListItem = placeholder.ListItem;
                placeholder.ListItem = null;
            }
            placeholders.Remove(placeholder);

            container.RemoveChild(placeholder.gameObject);
            dirty = true;
        }

        if (dirty)
        {
            // The container lays out its children again only when placeholders were added or
            // removed.
            container.ApplyChange(true);
        }
    }

    private void RebuildListItem()
    {
        // The pool never exceeds the entry count, e.g. viewCount 10 with 3 entries gives 3
        // renderers.
        var viewCount = Math.Min(this.viewCount, DataProvider.Count);
        if (items == null)
        {
            items = new List<ListItem>(viewCount);
        }

        while (items.Count < viewCount)
        {
            var item = new ListItem
            {
                Renderer = CreateItemRenderer(items.Count),
            };
            // Only a BoxCollider on the renderer's root is handled here; colliders on its children
            // get UIDragScrollView in OnItemRendererStart.
            if (scrollView != null)
            {
                var boxCollider = item.Renderer.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    var dsv = NGUITools.AddMissingComponent<UIDragScrollView>(item.Renderer.gameObject);
                    dsv.scrollView = this.scrollView;
                }
            }
            item.Parent = placeholders[items.Count];
            item.Parent.ListItem = item;
            items.Add(item);
        }

        while (items.Count > viewCount)
        {
            var index = items.Count - 1;
            var item = items[index];
            items.Remove(item);

            if (item.Parent != null)
            {
                item.Parent.ListItem = null;
            }
            NGUITools.Destroy(item.Renderer);
        }
    }

    /// <summary>
    /// Removes every placeholder and then every renderer, leaving empty lists that OnChange can
    /// fill again.
    /// </summary>
    public void ClearAll()
    {
        if (placeholders == null)
        {
            return;
        }

        while (placeholders.Count > 0)
        {
            var index = placeholders.Count - 1;
            var placeholder = placeholders[index];

            if (placeholder.ListItem != null)
            {
                placeholders[index % items.Count].ListItem = placeholder.ListItem;
                placeholder.ListItem = null;
            }
            placeholders.Remove(placeholder);

            container.RemoveChild(placeholder.gameObject);
        }

        while (items.Count > 0)
        {
            var index = items.Count - 1;
            var item = items[index];
            items.Remove(item);

            if (item.Parent != null)
            {
                item.Parent.ListItem = null;
            }
            NGUITools.Destroy(item.Renderer);
        }
    }
    private UIWidget CreatePlaceHolder(int index)
    {
        var result = container.AddChild<UIWidget>();
        // Names use the current placeholder count padded to three digits, e.g. placeholder_007.
        result.name = "placeholder_" + placeholders.Count.ToString("000");
        // Top-left pivot and cell size make a renderer placed at local zero start at the cell's
        // corner.
        result.pivot = UIWidget.Pivot.TopLeft;
        result.width = (int)container.cellWidth;
        result.height = (int)container.cellHeight;

        return result;
    }
}

public class ListItem
{
    public PlaceHolder Parent;
    public ItemRenderer Renderer;
}

public class PlaceHolder : UIBase
{
    ListItem item;

    public ListItem ListItem
    {
        get { return item; }
        // Assigning a ListItem reparents its renderer under this placeholder, resets its local
        // position, rotation and scale, and copies the layer; assigning null only clears the
        // reference and leaves the renderer where it is.
        set
        {
            if (item == value)
            {
                return;
            }

            item = value;

            if (item == null || item.Renderer == null)
            {
                return;
            }

            var trans = item.Renderer.gameObject.transform;
            trans.parent = gameObject.transform;
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;
            item.Renderer.gameObject.layer = gameObject.layer;
        }
    }
}
