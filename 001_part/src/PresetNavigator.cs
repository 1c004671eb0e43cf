/*
 * Switches between a fixed array of prefabs shown one at a time, sliding the outgoing page away
 * and the incoming one in with SlipEffect. Next, Prev and Next(int) set the target and call
 * ApplyChange; OnChange wraps the target, starts the slide-out and launches the SlipIn coroutine.
 * Instances kept in preloadObjs, filled by Preload or by views with useCache, are hidden and
 * reused instead of destroyed. preloadingCount and isSlipOuting make SlipIn wait for preloads and,
 * unless seamless is set, for the old page to leave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Veltetor;
using UnityEngine;

public class PresetNavigator : UIBase
{
    #region Fields
    public GameObject[] prefabs;
    public GameObject container;
    public GameObject blocker;
    public ComplexIcon icon;
    public float delay;
    public bool loop;
    public bool seamless;
    public int current;
    /// <summary>
    /// Target index set by Next, Prev or Next(int); OnChange wraps it into the prefab range.
    /// </summary>
    private int next;
    public GameObject currentObj;
    /// <summary>
    /// Number of Preload routines still waiting for their object to start. SlipIn waits while it is
    /// above zero.
    /// </summary>
    private int preloadingCount;
    bool isSlipOuting;
    /// <summary>
    /// Cached instances keyed by prefab index. These are deactivated on slip-out and reactivated on
    /// return instead of being destroyed and recreated.
    /// </summary>
    Dictionary<int, GameObject> preloadObjs = new Dictionary<int, GameObject>();
    #endregion

    #region Properties
    public event Action<PresetNavigator> OnCurrentChange;

    public bool IsPreloading
    {
        get { return preloadingCount > 0; }
    }
    #endregion

    #region Methods
    protected override void OnStart()
    {
        if (container == null)
        {
            container = this.gameObject;
        }

        base.OnStart();
    }

    public void Next()
    {
        this.next = current + 1;
        ApplyChange();
    }

    public void Prev()
    {
        this.next = current - 1;
        ApplyChange();
    }

    public void Next(int next)
    {
        this.next = next;
        ApplyChange();
    }

    protected override void OnChange()
    {
        if (blocker != null)
        {
            blocker.SetActive(true);
        }

        // The unwrapped target is kept for loop mode. With 4 prefabs, -1 wraps to 3 and 4 wraps to
        // 0.
        int next = this.next;

        if (this.next < 0)
        {
            this.next = prefabs.Length - 1;
        }
        else if (this.prefabs.Length <= this.next)
        {
            this.next = 0;
        }

        float from = 0;

        // Loop mode takes direction from the unwrapped target, so Next from 3 to 0 enters from
        // +800 and the old page leaves toward -800. Otherwise the wrapped index decides, so 3 to 0
        // enters from -800 and the old page returns to the point it came in from.
        if (loop)
        {
            if (current < next)
            {
                from = 800;
            }
            else
            {
                from = -800;
            }

            this.SlipOut(new Vector3(-from, 0));
        }
        else
        {
            if (current < this.next)
            {
                from = 800;
            }
            else
            {
                from = -800;
            }

            if (currentObj != null)
            {
                this.SlipOut(currentObj.GetComponent<SlipEffect>().from);
            }
        }

        StartCoroutine(this.SlipIn(this.next, new Vector3(from, 0)));
    }

    private void SlipOut(Vector3 to)
    {
        if (currentObj != null)
        {
            GameObject hideObject = currentObj;
            var view = hideObject.GetComponent<View>();
            var effect = hideObject.GetComponent<SlipEffect>();
            effect.delay = 0;
            effect.from = Vector3.zero;
            effect.to = to;
            effect.destroyOnEnd = true;
            effect.resetOnPlay = true;
            isSlipOuting = true;

            // When their slide ends, cached pages get OnHideEnd and are deactivated; other pages
            // are destroyed by the effect.
            bool cached = preloadObjs.ContainsValue(hideObject);
            effect.destroyOnEnd = !cached;

            effect.onEnd = () =>
                {
                    if (cached)
                    {
                        if (view != null)
                        {
                            view.OnHideEnd();
                        }
                        hideObject.SetActive(false);
                    }
                    isSlipOuting = false;
                };

            effect.Play();
            currentObj = null;
        }
    }

    /// <summary>
    /// Instantiates the prefab now. The routine's Dictionary.Add throws if that index was already
    /// preloaded.
    /// </summary>
    public void Preload(int index)
    {
        var obj = Singleton<UIManager>.Instance.AddChild(container, prefabs[index]);
        StartCoroutine(this.PreloadRoutine(index, obj));
    }

    private IEnumerator PreloadRoutine(int index, GameObject obj)
    {
        preloadingCount++;
        preloadObjs.Add(index, obj);
        var effect = NGUITools.AddMissingComponent<SlipEffect>(obj);
        effect.resetOnStart = true;
        effect.from = UIDefine.OutScreen;
        var ui = obj.GetComponent<UIBase>();

        // The object counts as preloading until its UIBase has started, or for one frame if the
        // prefab has no UIBase.
        if (ui != null)
        {
            while (!ui.IsStarted)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }

        preloadingCount--;
    }

    private IEnumerator SlipIn(int next, Vector3 from)
    {
        yield return new WaitForFixedUpdate();

        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }

        // Waits for preloads and, unless seamless is set, for the outgoing slide to finish, so two
        // pages do not slide at the same time.
        while (preloadingCount > 0 || (isSlipOuting && !seamless))
        {
            yield return new WaitForFixedUpdate();
        }

        if (preloadObjs.ContainsKey(next))
        {
            currentObj = preloadObjs[next];
            currentObj.SetActive(true);
        }
        else
        {
            currentObj = Singleton<UIManager>.Instance.AddChild(container, prefabs[next]);
        }

        // Starts off screen so nothing shows until the effect plays.
        currentObj.transform.localPosition = UIDefine.OutScreen;
        var view = currentObj.GetComponent<View>();

        // Reused pages get OnGetBack, and fresh pages whose view uses the cache are stored for
        // reuse.
        if (view != null)
        {
            if (preloadObjs.ContainsKey(next))
            {
                view.OnGetBack();
            }
            else if (view.useCache)
            {
                preloadObjs.Add(next, currentObj);
            }
        }

        var effect = currentObj.GetComponent<SlipEffect>();

        if (effect == null)
        {
            effect = currentObj.AddComponent<SlipEffect>();
            effect.resetOnStart = true;
        }

        // Clears any onEnd left by SlipOut on a reused page, which would otherwise deactivate it
        // when this slide ends.
        effect.onEnd = null;
        effect.from = from;
        effect.to = Vector3.zero;

        if (icon != null)
        {
            icon.Index = next;
            icon.ApplyChange();
        }

        if (blocker != null)
        {
            blocker.SetActive(false);
        }

        // When the shown index is selected again, from is set to to so the effect starts in place.
        // It is restored once the effect has started, and OnShowEnd runs when the view is
        // initialized.
        if (current == next)
        {
            effect.from = effect.to;

            while (!effect.IsStarted)
            {
                yield return new WaitForSeconds(0.1f);
            }

            effect.from = from;

            if (view != null)
            {
                while (!view.IsInitialized)
                {
                    yield return new WaitForSeconds(0.1f);
                }

                view.OnShowEnd();
            }

            yield break;
        }

        current = next;
        GameObject loading = Singleton<UIManager>.Instance.AddChild(null, Essentials.Instance.loading);
        yield return new WaitForFixedUpdate();

        while (IsChanging)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (view != null && view.IsInitialized)
        {
            view.OnGetBack();
        }
        // Another SlipIn changed current while this one waited, so this page is placed in position
        // without sliding and the overlay is removed.
        if (current != next)
        {
            currentObj.transform.localPosition = Vector3.zero;
            UnityEngine.Object.Destroy(loading);
            yield break;
        }

        effect.resetOnPlay = true;

        if (view != null)
        {
            // OnShowEnd runs when the slide ends, and the slide starts only after the view reports
            // ready.
            effect.onEnd = () => view.OnShowEnd();

            while (!view.IsReady)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        UnityEngine.Object.Destroy(loading);

        effect.Play();

        if (OnCurrentChange != null)
        {
            OnCurrentChange(this);
        }
    }

    protected override void OnDestroy()
    {
        OnCurrentChange = null;

        base.OnDestroy();
    }
    #endregion
}
