/*
 * Carousel that shows one DataProvider entry at a time and moves between entries through buttons,
 * swipes, an indicator or a timer. Prev, Next and GoTo forward to an INaviAnimation chosen in
 * OnAwake by behavior. DefaultAnimation recycles three renderers, slides the container one cell
 * and then reorders them; SpringPanelAnimation builds one renderer per entry and centres the
 * current one. Both change the shared current field and report arrival through OnForwardEnd, which
 * raises OnCurrentChange and moves the indicator. OnChange clamps current and rebuilds renderers,
 * which resets the animation, so OnAwake must have run first to create naviAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Veltetor;
using UnityEngine;
using Object = UnityEngine.Object;

public class Navigator : ItemListBase
{
    #region Inner Class
    /// <summary>
    /// Pairs a pooled renderer with its slot. In default mode Position is 1, 2 or 3 for the
    /// previous, current and next entries, and -1 only while Reposition reassigns slots. IsFocused
    /// marks the renderer that last arrived at the current slot.
    /// </summary>
    class NavigatorItem
    {
        public int Position;
        public UIWidget Widget;
        public ItemRenderer Renderer;
        public bool IsFocused;
    }

    /// <summary>
    /// Runs each move as a chain of steps in opQueue, so a slide finishes before Prev or Next
    /// accept another.
    /// </summary>
    class DefaultAnimation : IDisposable, INaviAnimation
    {
        class ItemCache
        {
            public int Index;
            public int Position;
            public NavigatorItem Item;
        }

        /// <summary>
        /// Generation counter. Each AutoPlay call increments it, and only the routine started by
        /// the latest call advances.
        /// </summary>
        private int autoPlayNum;
        /// <summary>
        /// True only while an auto-advance calls Next, so PlaySwipEffect skips the switch sound for
        /// timed moves.
        /// </summary>
        private bool isTriggerAutoPlay;
        private LiveOperationQueue opQueue = new LiveOperationQueue();
        /// <summary>
        /// Rest position of the container, captured at construction. Reposition snaps back to it
        /// after each slide.
        /// </summary>
        private Vector3 zeroPos;
        /// <summary>
        /// Maps each renderer's GameObject to its item so that Compare can sort the container's
        /// children by slot.
        /// </summary>
        private Dictionary<GameObject, NavigatorItem> map;

        private Navigator navigator;

        public DefaultAnimation(Navigator navigator)
        {
            this.navigator = navigator;
            zeroPos = navigator.container.transform.localPosition;
        }

        /// <summary>
        /// The queue does not gate this method. Direction follows numeric order, so a jump from 4
        /// to 1 slides backward.
        /// </summary>
        public void GoTo(int index)
        {
            if (navigator.current == index)
            {
                return;
            }

            int oldValue = navigator.current;
            navigator.current = index;
            PlaySwipEffect(oldValue, navigator.current, oldValue < index);
        }

        public void Prev()
        {
            if (!opQueue.IsEmpty)
            {
                return;
            }

            if (!navigator.repeat && (navigator.current <= 0))
            {
                return;
            }

            // With repeat on, stepping back from 0 wraps: with 5 entries, current 0 becomes 4 and
            // the slide still runs backward.
            int oldValue = navigator.current--;

            if (navigator.current < 0)
            {
                navigator.current = navigator.DataProvider.Count - 1;
            }

            this.PlaySwipEffect(oldValue, navigator.current, false);
        }

        public void Next()
        {
            if (!opQueue.IsEmpty)
            {
                return;
            }

            if (!navigator.repeat && (navigator.current + 1 >= navigator.DataProvider.Count))
            {
                return;
            }

            // Wraps past the end: with 5 entries, current 4 becomes 0, and forward is passed
            // explicitly so the slide keeps its direction.
            int oldValue = navigator.current++;

            if (navigator.current >= navigator.DataProvider.Count)
            {
                navigator.current = 0;
            }

            this.PlaySwipEffect(oldValue, navigator.current, true);
        }

        public void AutoPlay()
        {
            navigator.StartCoroutine(this.AutoPlayRoutine(++autoPlayNum));
        }

        public void Reset()
        {
            // Rebuilt from the current items so that Compare finds renderers added by
            // RebuildItemRenderer. The layout reset is queued so it runs after any slide in
            // progress, while the buttons update at once.
            map = new Dictionary<GameObject, NavigatorItem>(navigator.realViewCount);

            foreach (NavigatorItem item in navigator.items)
            {
                map.Add(item.Renderer.gameObject, item);
            }

            opQueue.Enqueue(new CallbackOperation<int>(Reset, navigator.current));
            navigator.UpdateButtons(navigator.current);
        }

        public void Dispose()
        {
            opQueue.Dispose();
        }

        private IEnumerator AutoPlayRoutine(int num)
        {
            yield return new WaitForSeconds(navigator.autoPlayInterval);

            if (num != autoPlayNum)
            {
                yield break;
            }

            isTriggerAutoPlay = true;

            if (navigator.autoPlay && opQueue.IsEmpty)
            {
                navigator.Next();
            }

            isTriggerAutoPlay = false;
        }

        private void PlaySwipEffect(int oldValue, int newValue, bool forward)
        {
            // Steps are queued in this order: buttons, optional sound, BeginSwip, one-cell tween,
            // EndSwip, then re-arming auto play. A forward move shifts the container by -cellWidth
            // horizontally or +cellHeight vertically.
            opQueue.Enqueue(new CallbackOperation<int>(navigator.UpdateButtons, newValue));

            if (!isTriggerAutoPlay)
            {
                opQueue.Enqueue(new CallbackOperation(this.PlaySwipSound));
            }

            opQueue.Enqueue(new CallbackOperation<int, int>(this.BeginSwip, oldValue, newValue));

            Vector2 offset;

            if (navigator.container.arrangement == ArrangedContainer.ARRANGEMENT.Horizontal)
            {
                offset = new Vector2(forward ? -navigator.container.cellWidth : navigator.container.cellWidth, 0);
            }
            else
            {
                offset = new Vector2(0, forward ? navigator.container.cellHeight : -navigator.container.cellHeight);
            }

            opQueue.Enqueue(
                new TweenPositionOperation(navigator.container.gameObject, navigator.translateDuration,
                                           new Vector3(zeroPos.x + offset.x, zeroPos.y + offset.y)));

            opQueue.Enqueue(new CallbackOperation<int, int>(EndSwip, oldValue, newValue));

            if (navigator.autoPlay)
            {
                opQueue.Enqueue(new CallbackOperation(this.AutoPlay));
            }
        }

        private void PlaySwipSound()
        {
            Message.Send(MessageID.PlaySound, SoundID.SWITCH);
        }

        private void BeginSwip(int oldValue, int newValue)
        {
            // A GoTo jump can target an index that no renderer shows. In that case the renderer in
            // slot 3 (moving up) or slot 1 (moving down) takes that index first.
            if (navigator.GetRelativeItemRenderer(newValue) == null)
            {
                foreach (NavigatorItem item in navigator.items)
                {
                    if (item.Position == (oldValue < newValue ? 3 : 1))
                    {
                        item.Renderer.Index = newValue;
                    }
                }
            }

            // The focused renderer is leaving and the one holding the new index is arriving.
            foreach (NavigatorItem item in navigator.items)
            {
                if (item.IsFocused)
                {
                    navigator.OnBackwardBegin(item.Renderer);
                }
                else if (item.Renderer.Index == newValue)
                {
                    navigator.OnForwardBegin(item.Renderer);
                }
            }
        }

        private void EndSwip(int oldValue, int newValue)
        {
            foreach (NavigatorItem item in navigator.items)
            {
                if (item.IsFocused)
                {
                    navigator.OnBackwardEnd(item.Renderer);
                    item.IsFocused = false;
                }
                else if (item.Renderer.Index == newValue)
                {
                    navigator.OnForwardEnd(item.Renderer);
                    item.IsFocused = true;
                }
            }

            // After the tween, Reposition reassigns slots around the new index and snaps the
            // container back, so the next slide starts from the rest layout.
            this.Reposition(newValue);
        }

        private void Reset(int current)
        {
            this.Reposition(current);

            foreach (NavigatorItem item in navigator.items)
            {
                // Assigning the same index runs the Index setter again for every renderer.
                item.Renderer.Index = item.Renderer.Index;

                if (item.Renderer.Index == current)
                {
                    navigator.OnForwardEnd(item.Renderer);
                    this.SetFocus(item, true);
                }
            }
        }

        private void Reposition(int current)
        {
            // With no entries, slots stay as they are and the container is not moved.
            if (navigator.DataProvider.Count == 0)
            {
                return;
            }

            // Slots hold the previous, current and next indices modulo Count. Count 5 with current
            // 0 gives 4, 0, 1; Count 2 with current 0 gives 1, 0, 1; Count 1 gives 0 for all
            // three.
            var slots = new List<ItemCache>();
            slots.Add(new ItemCache()
                      {
                          Position = 1,
                          Index= (navigator.DataProvider.Count + current - 1) % navigator.DataProvider.Count
                      });
            slots.Add(new ItemCache()
                      {
                          Position = 2,
                          Index = current
                      });
            slots.Add(new ItemCache()
                      {
                          Position = 3,
                          Index = (current + 1) % navigator.DataProvider.Count
                      });

            foreach (NavigatorItem item in navigator.items)
            {
                item.Position = -1;
            }

            // The first pass keeps renderers that already show a slot's index, so they are not
            // reassigned; each renderer takes at most one slot.
            foreach (ItemCache cache in slots)
            {
                foreach (NavigatorItem item in navigator.items)
                {
                    if (item.Position == -1 && item.Renderer.Index == cache.Index)
                    {
                        item.Position = cache.Position;
                        cache.Item = item;
                        break;
                    }
                }
            }

            // The second pass gives each unfilled slot an unused renderer and sets its index. With
            // Count 2, the second slot wanting index 1 takes a free renderer, so two renderers
            // show the same entry.
            foreach (ItemCache cache in slots)
            {
                if (cache.Item != null)
                {
                    continue;
                }

                foreach (NavigatorItem item in navigator.items)
                {
                    if (item.Position == -1)
                    {
                        item.Position = cache.Position;
                        item.Renderer.Index = cache.Index;
                        cache.Item = item;
                        break;
                    }
                }
            }

            // Snapping to the rest position cancels the tween offset, and sorting by Position
            // restores the previous, current, next order of children.
            navigator.container.transform.localPosition = zeroPos;
            navigator.container.Sort(this.Compare);
        }

        private void SetFocus(NavigatorItem item, bool focused)
        {
            item.IsFocused = focused;
        }

        private int Compare(GameObject lhs, GameObject rhs)
        {
            return map[lhs].Position.CompareTo(map[rhs].Position);
        }
    }

    /// <summary>
    /// Keeps one active renderer per entry, in index order, and lets UICenterOnChildLite scroll the
    /// current one to the centre. There is no queue, so Prev and Next act immediately.
    /// </summary>
    class SpringPanelAnimation : IDisposable, INaviAnimation
    {
        private UICenterOnChildLite centerChild;
        private Navigator navigator;

        public SpringPanelAnimation(Navigator navigator)
        {
            this.navigator = navigator;
        }

        public void Prev()
        {
            // Without repeat, Prev stops at the first entry; with repeat, 0 wraps to Count - 1.
            if (!navigator.repeat && navigator.current == 0)
            {
                return;
            }

            if (--navigator.current < 0)
            {
                navigator.current = navigator.DataProvider.Count - 1;
            }

            this.CenterCurrent();
        }

        public void Next()
        {
            if (!navigator.repeat && navigator.current == navigator.DataProvider.Count - 1)
            {
                return;
            }

            if (++navigator.current >= navigator.DataProvider.Count)
            {
                navigator.current = 0;
            }

            this.CenterCurrent();
        }

        public void GoTo(int index)
        {
            navigator.current = index;
            this.CenterCurrent();
        }

        public void AutoPlay()
        {
            // Not Implemented
        }

        public void Reset()
        {
            // Here realViewCount equals the entry count, so renderers beyond it, left over from a
            // longer list, are hidden rather than destroyed.
            for (int i = 0; i < navigator.realViewCount; ++i)
            {
                NavigatorItem item = navigator.items[i];
                item.Renderer.gameObject.SetActive(true);
                item.Renderer.Index = i;
            }

            for (int i = navigator.realViewCount; i < navigator.items.Count; ++i)
            {
                navigator.items[i].Renderer.gameObject.SetActive(false);
            }

            navigator.container.Sort(this.Compare);

            this.CenterCurrent();
        }

        public void Dispose()
        {
            // Nothing
        }

        private void CenterCurrent()
        {
            var renderer = navigator[navigator.current];
            // The centring component is added to the current renderer on demand, and its onCenter
            // callback reports arrival through OnForwardEnd.
            var centerChild = NGUITools.AddMissingComponent<UICenterOnChildLite>(renderer.gameObject);
            centerChild.onCenter = this.OnCenter;
            centerChild.Recenter();
        }

        private int Compare(GameObject lhs, GameObject rhs)
        {
            return lhs.GetComponent<ItemRenderer>().Index.CompareTo(rhs.GetComponent<ItemRenderer>().Index);
        }

        private void OnCenter(GameObject obj)
        {
            navigator.OnForwardEnd(obj.GetComponent<ItemRenderer>());
        }
    }

    private interface INaviAnimation : IDisposable
    {
        void Prev();
        void Next();
        void GoTo(int index);
        void AutoPlay();
        void Reset();
    }
    #endregion

    #region Fields
    public GameObject prevBtn;
    public GameObject nextBtn;

    /// <summary>
    /// 表示切り替えの挙動
    /// </summary>
    public BEHAVIOR behavior;

    /// <summary>
    /// 現在位置を表示するインジケータ
    /// </summary>
    public Indicator indicator;

    public float translateDuration = 0.2f;
    public bool repeat;
    public bool autoPlay;
    public float autoPlayInterval = 10.0f;

    /// <summary>
    /// （慣性含む）ドラッグ操作でナビゲータを動かすコンポーネント
    /// </summary>
    public FingerGesture fingerGesture;

    /// <summary>
    /// rendererのリスト
    /// </summary>
    private List<NavigatorItem> items;

    /// <summary>
    /// SpringPanel動作等で必要になるrendererの数
    /// </summary>
    private int realViewCount;

    /// <summary>
    /// 現在位置
    /// </summary>
    public int current;

    /// <summary>
    /// Chosen once in OnAwake from behavior; changing behavior later does not switch it.
    /// </summary>
    private INaviAnimation naviAnimation;
    /// <summary>
    /// Cleared by the first OnChange that has a provider. OnEnable restarts auto play only after
    /// that.
    /// </summary>
    private bool isEmpty = true;

    #endregion

    #region Properties
    public event Action<Navigator> OnCurrentChange;

    public int Current
    {
        get
        {
            return current;
        }
    }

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
            return items[index].Renderer;
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// DataProvider must implement IItemDataProvider&lt;T&gt;; otherwise the as-cast yields null
    /// and the indexer call throws.
    /// </summary>
    public T GetData<T>(int index)
    {
        return (this.DataProvider as IItemDataProvider<T>)[index];
    }

    private void OnEnable()
    {
        if (!isEmpty && autoPlay)
        {
            this.AutoPlay();
        }
    }

    protected override void OnAwake()
    {
        if (behavior == BEHAVIOR.SpringPanel)
        {
            naviAnimation = new SpringPanelAnimation(this);
        }
        else
        {
            naviAnimation = new DefaultAnimation(this);
        }
    }

    protected override void OnDataProviderChange()
    {
        base.OnDataProviderChange();

        if (autoPlay)
        {
            this.AutoPlay();
        }
    }

    /// <summary>
    /// Returns the first pooled renderer whose Index equals dataIndex, or null if renderers do not
    /// exist yet or none shows that index.
    /// </summary>
    public ItemRenderer GetRelativeItemRenderer(int dataIndex)
    {
        if (items == null)
        {
            return null;
        }

        foreach (NavigatorItem item in items)
        {
            if (item != null && item.Renderer != null && item.Renderer.Index == dataIndex)
            {
                return item.Renderer;
            }
        }

        return null;
    }

    public void GoTo(int index)
    {
        naviAnimation.GoTo(index);
    }

    #region Operations
    public void Prev()
    {
        // With fewer than two entries there is nothing to move to.
        if (DataProvider == null || DataProvider.Count <= 1)
        {
            return;
        }

        naviAnimation.Prev();
    }

    public void Next()
    {
        if (DataProvider == null || DataProvider.Count <= 1)
        {
            return;
        }

        naviAnimation.Next();
    }
    #endregion

    /// <summary>
    /// Both buttons hide when there are fewer than two entries. Otherwise, without repeat, they
    /// hide at the ends: with 5 entries, current 0 shows only next and current 4 shows only prev.
    /// </summary>
    private void UpdateButtons(int current)
    {
        if (DataProvider == null || DataProvider.Count <= 1)
        {
            if (prevBtn != null)
            {
                prevBtn.SetActive(false);
            }

            if (nextBtn != null)
            {
                nextBtn.SetActive(false);
            }
        }
        else
        {
            if (prevBtn != null)
            {
                prevBtn.SetActive(repeat || current > 0);
            }

            if (nextBtn != null)
            {
                nextBtn.SetActive(repeat || current < DataProvider.Count - 1);
            }
        }
    }

    protected override void OnStart()
    {
        if (fingerGesture == null)
        {
            fingerGesture = GetComponent<FingerGesture>();
        }

        if (fingerGesture != null)
        {
            EventDelegate.Add(fingerGesture.onSwip, this.OnFingerGestureSwip);
        }

        if (this.indicator != null)
        {
            indicator.OnCurrentChange += this.OnIndicatorCurrentChange;
        }
    }

    private void OnIndicatorCurrentChange(Indicator sender)
    {
        this.GoTo(sender.current);
    }

    /// <summary>
    /// Horizontally, a swipe right (x &gt; 0) goes back and a swipe left goes forward. Vertically,
    /// y &lt; 0 goes back and y &gt; 0 goes forward. A zero component does nothing.
    /// </summary>
    private void OnFingerGestureSwip()
    {
        if (container.arrangement == ArrangedContainer.ARRANGEMENT.Horizontal)
        {
            if (fingerGesture.Data.SwipDirection.x > 0)
            {
                this.Prev();
            }
            else if (fingerGesture.Data.SwipDirection.x < 0)
            {
                this.Next();
            }
        }
        else
        {
            if (fingerGesture.Data.SwipDirection.y < 0)
            {
                this.Prev();
            }
            else if (fingerGesture.Data.SwipDirection.y > 0)
            {
                this.Next();
            }
        }
    }

    private void AutoPlay()
    {
        if (naviAnimation != null)
        {
            naviAnimation.AutoPlay();
        }
    }

    protected virtual void OnForwardBegin(ItemRenderer renderer)
    {
        // Nothing todo.
    }

    protected virtual void OnBackwardBegin(ItemRenderer renderer)
    {
        // Nothing todo.
    }

    /// <summary>
    /// Arrival hook that raises OnCurrentChange and keeps the indicator in step. Overrides must
    /// call base to keep that behaviour.
    /// </summary>
    protected virtual void OnForwardEnd(ItemRenderer renderer)
    {
        if (OnCurrentChange != null)
        {
            OnCurrentChange(this);
        }

        if (indicator != null)
        {
            indicator.GoTo(Current);
        }
    }

    protected virtual void OnBackwardEnd(ItemRenderer renderer)
    {
        // Nothing todo.
    }

    /// <summary>
    /// Clamps current into range: Count 3 with current 5 gives 2, and Count 0 gives 0. It then
    /// rebuilds the renderers and resizes the indicator.
    /// </summary>
    protected override void OnChange()
    {
        if (DataProvider == null)
        {
            return;
        }

        if (current >= DataProvider.Count)
        {
            current = Mathf.Max(0, DataProvider.Count - 1);
        }

        this.RebuildItemRenderer();
        isEmpty = false;

        if (indicator != null)
        {
            indicator.count = this.DataProvider.Count;
            indicator.ApplyChange();
        }
    }

    /// <summary>
    /// Unsubscribes from the indicator and gesture joined in OnStart, and disposes the animation
    /// and its queue.
    /// </summary>
    protected override void OnDestroy()
    {
        OnCurrentChange = null;

        if (naviAnimation != null)
        {
            naviAnimation.Dispose();
            naviAnimation = null;
        }

        if (indicator != null)
        {
            indicator.OnCurrentChange -= this.OnIndicatorCurrentChange;
        }

        if (fingerGesture != null)
        {
            EventDelegate.Remove(fingerGesture.onSwip, this.OnFingerGestureSwip);
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Default mode needs three renderers and spring mode one per entry. The pool only grows: each
    /// new renderer is created with the next index and added to the container, existing ones are
    /// kept, and Reset then lays them out.
    /// </summary>
    private void RebuildItemRenderer()
    {
        if (behavior == BEHAVIOR.SpringPanel)
        {
            viewCount = DataProvider.Count;
        }
        else
        {
            viewCount = 3;
        }

        realViewCount = viewCount;

        if (items == null)
        {
            items = new List<NavigatorItem>();
        }

        while (items.Count < realViewCount)
        {
            var item = CreateItemRenderer(items.Count);
            container.AddChild(item.gameObject);
            var navItem = new NavigatorItem()
            {
                Renderer = item
            };

            navItem.Widget = item.GetComponent<UIWidget>();
            items.Add(navItem);
        }

        naviAnimation.Reset();
    }
    #endregion

    #region Inner Types
    public enum BEHAVIOR
    {
        Default,
        SpringPanel,
    }
    #endregion
}
