using System;
using UnityEngine;

// Moves the object's local x only.
public class TweenX : UITweener
{
    public float from;
    public float to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(from + (to - from) * factor, pos.y, pos.z);
    }

    public static TweenX Begin(GameObject go, float duration, float x)
    {
        TweenX comp = UITweener.Begin<TweenX>(go, duration);
        comp.from = comp.transform.localPosition.x;
        comp.to = x;
        return comp;
    }
}

// Moves the object's local y only.
public class TweenY : UITweener
{
    public float from;
    public float to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(pos.x, from + (to - from) * factor, pos.z);
    }

    public static TweenY Begin(GameObject go, float duration, float y)
    {
        TweenY comp = UITweener.Begin<TweenY>(go, duration);
        comp.from = comp.transform.localPosition.y;
        comp.to = y;
        return comp;
    }
}

// Turns a spinner round the clock; with nothing drawn, the angle is only kept.
public class TweenClock : UITweener
{
    public float to;
    public float angle;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        angle = to * factor;
    }

    public static TweenClock Begin(GameObject go, float duration, float angle)
    {
        TweenClock comp = UITweener.Begin<TweenClock>(go, duration);
        comp.to = angle;
        return comp;
    }
}

// Tweens a plain number from 0 and hands each new value to OnValueChanged.
public class TweenFloatValue : UITweener
{
    public float to;
    public Action<float> OnValueChanged;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (OnValueChanged != null)
        {
            OnValueChanged(to * factor);
        }
    }

    public static TweenFloatValue Begin(GameObject go, float duration, float to)
    {
        TweenFloatValue comp = UITweener.Begin<TweenFloatValue>(go, duration);
        comp.to = to;
        return comp;
    }
}

// Centers the scroll view it sits in on this child, then reports it through onCenter.
public class UICenterOnChildLite : MonoBehaviour
{
    public UIEventListener.VoidDelegate onCenter;

    public void Recenter()
    {
        UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (view != null)
        {
            float x = 0f;
            float y = 0f;
            for (Transform t = transform; t != view.transform; t = t.parent)
            {
                x += t.localPosition.x;
                y += t.localPosition.y;
            }
            view.transform.localPosition = new Vector3(-x, -y, view.transform.localPosition.z);
        }
        if (onCenter != null)
        {
            onCenter(gameObject);
        }
    }
}
