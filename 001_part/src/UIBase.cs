/*
 * Base for widgets that batch change requests. ApplyChange marks the widget as changing and, once
 * Start has run, schedules one deferred commit through Coroutine.DelayInvoke. Any further requests
 * made before that commit are folded into it. The commit clears the flag and calls OnChange, then
 * OnCommitChange, and does nothing after OnDestroy. ProxyObject<T> links an object to a proxy: at
 * start the object copies the proxy's state, and each later change on the proxy is handed on to
 * the object.
 */
using System.Collections;
using UnityEngine;

public abstract class UIBase : MonoBehaviour
{
    private bool isStarted;
    private bool isChanging;
    private bool isDestroyed;

    public bool IsStarted
    {
        get { return isStarted; }
    }

    public bool IsChanging
    {
        get { return isChanging; }
    }

    public bool IsDestroyed
    {
        get { return isDestroyed; }
    }

    void Awake()
    {
        OnAwake();
    }

    void Start()
    {
        isStarted = true;
        OnStart();
        if (isChanging)
        {
            // Requests made before Start set the flag but scheduled nothing, so the commit is
            // scheduled here.
            Coroutine.DelayInvoke(CommitChange);
        }
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnChange()
    {
    }

    protected virtual void OnCommitChange()
    {
    }

    protected virtual void OnDestroy()
    {
        isDestroyed = true;
    }

    public virtual void ApplyChange()
    {
        TriggerOnChange();
    }

    public void ApplyChange(bool immediate)
    {
        // Before Start, an immediate request falls back to the deferred path. Setting the flag
        // lets CommitChange run now; any delayed call already queued then finds the flag cleared
        // and returns.
        if (immediate && isStarted)
        {
            isChanging = true;
            CommitChange();
        }
        else
        {
            ApplyChange();
        }
    }

    protected void TriggerOnChange()
    {
        if (isChanging)
        {
            // A commit is already pending, so this request rides on it.
            return;
        }
        isChanging = true;
        if (isStarted)
        {
            Coroutine.DelayInvoke(CommitChange);
        }
    }

    // Runs the routine even while this widget is inactive.
    protected void SafeStartCoroutine(IEnumerator routine)
    {
        Coroutine.Start(routine);
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    private void CommitChange()
    {
        // Stops a stale delayed call after an immediate commit has already run, and stops any call
        // that lands after destruction.
        if (!isChanging || isDestroyed)
        {
            return;
        }
        // The flag is cleared before OnChange, so an ApplyChange made inside OnChange schedules a
        // fresh commit instead of being dropped.
        isChanging = false;
        OnChange();
        OnCommitChange();
    }
}

public abstract class ProxyObject<T> : UIBase where T : ProxyObject<T>
{
    protected T proxy;
    protected T target;

    protected override void OnStart()
    {
        if (proxy != null)
        {
            // This object becomes the proxy's target, so from now on the proxy's changes flow into
            // it.
            proxy.target = (T)this;
            Inherite(proxy);
        }
    }

    protected override void OnChange()
    {
        CommitChange();
        if (target != null)
        {
            // The target copies the changed state, then queues its own commit through ApplyChange.
            target.InheriteChange((T)this);
            target.ApplyChange();
        }
    }

    protected virtual void Inherite(T proxy)
    {
    }

    protected virtual void InheriteChange(T proxy)
    {
    }

    protected virtual void CommitChange()
    {
    }
}
