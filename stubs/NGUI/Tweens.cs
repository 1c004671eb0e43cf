// Stand-in for the NGUI toolkit: tweens, which advance every frame and then fire onFinished.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    /// <summary>
    /// NGUI's Style also has PingPong, which this stub lacks.
    /// </summary>
    public enum Style
    {
        Once,
        Loop,
    }

    public Style style = Style.Once;
    // Null samples the factor as it is.
    public AnimationCurve animationCurve;
    public bool ignoreTimeScale = true;
    public float delay;
    [SerializeField]
    internal float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    bool mStarted;
    float mWait;
    float mFactor;

    protected void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mWait = delay;
        }
        if (mWait > 0f)
        {
            mWait -= delta;
            return;
        }

        mFactor += duration > 0f ? delta / duration : 1f;
        if (style == Style.Loop)
        {
            mFactor -= (float)Math.Floor(mFactor);
            Sample(mFactor, false);
        }
        else if (mFactor < 1f)
        {
            Sample(mFactor, false);
        }
        else
        {
            mFactor = 1f;
            Sample(1f, true);
            enabled = false;
            Finish();
        }
    }

    // Runs the finish callbacks; those not marked oneShot stay for the next run.
    void Finish()
    {
        List<EventDelegate> finished = onFinished;
        onFinished = new List<EventDelegate>();
        EventDelegate.Execute(finished);
        foreach (EventDelegate del in finished)
        {
            EventDelegate.Add(onFinished, del);
        }
    }

    public void Sample(float factor, bool isFinished)
    {
        float val = Math.Max(0f, Math.Min(factor, 1f));
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void AddOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Add(onFinished, del);
    }

    public void AddOnFinished(EventDelegate del)
    {
        EventDelegate.Add(onFinished, del);
    }

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.mStarted = false;
        comp.mFactor = 0f;
        comp.duration = duration;
        comp.style = Style.Once;
        comp.animationCurve = null;
        comp.enabled = true;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    [SerializeField]
    internal float to = 1f;

    internal float value
    {
        get
        {
            // Only a UIWidget is used; NGUI's TweenAlpha works on any UIRect, so on a panel this
            // stub reads 1 and changes nothing.
            UIWidget widget = GetComponent<UIWidget>();
            return widget != null ? widget.alpha : 1f;
        }
        set
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.alpha = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from + (to - from) * factor;
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

public class TweenPosition : UITweener
{
    [SerializeField]
    internal Vector3 from;
    [SerializeField]
    internal Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localPosition = new Vector3(from.x + (to.x - from.x) * factor, from.y + (to.y - from.y) * factor, from.z + (to.z - from.z) * factor);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
        comp.from = comp.transform.localPosition;
        comp.to = pos;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

public class TweenColor : UITweener
{
    [SerializeField]
    internal Color from = Color.white;
    [SerializeField]
    internal Color to = Color.white;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            Color c = from;
            c.r += (to.r - from.r) * factor;
            c.g += (to.g - from.g) * factor;
            c.b += (to.b - from.b) * factor;
            c.a += (to.a - from.a) * factor;
            widget.color = c;
        }
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
        UIWidget widget = go.GetComponent<UIWidget>();
        comp.from = widget != null ? widget.color : Color.white;
        comp.to = color;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
