/*
 * UITweener subclasses that turn the tween factor into a value. One reports the value to a
 * callback, two move one local axis, and one sets a rotation about z. Each static Begin calls
 * UITweener.Begin<T> on the object and then sets the target fields. So for the axis tweens, the
 * starting coordinate is read once, at the moment Begin runs.
 */
using System;
using UnityEngine;

public class TweenFloatValue : UITweener
{
    public float to;
    public Action<float> OnValueChanged;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (OnValueChanged != null)
        {
            // The reported value always grows from 0 and ignores any earlier value: with to = 50
            // and factor 0.4, the callback gets 20.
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

public class TweenX : UITweener
{
    public float from;
    public float to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Vector3 pos = transform.localPosition;
        // Linear blend: from 10 and to 30 at factor 0.25 give x = 15. The y and z coordinates are
        // kept.
        pos.x = from + (to - from) * factor;
        transform.localPosition = pos;
    }

    public static TweenX Begin(GameObject go, float duration, float x)
    {
        TweenX comp = UITweener.Begin<TweenX>(go, duration);
        // The start is the x at the moment Begin runs, so a tween begun mid-motion continues from
        // wherever the object is now.
        comp.from = comp.transform.localPosition.x;
        comp.to = x;
        return comp;
    }
}

public class TweenY : UITweener
{
    public float from;
    public float to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Vector3 pos = transform.localPosition;
        pos.y = from + (to - from) * factor;
        transform.localPosition = pos;
    }

    public static TweenY Begin(GameObject go, float duration, float y)
    {
        TweenY comp = UITweener.Begin<TweenY>(go, duration);
        // Same rule as TweenX: the start is the y at Begin time.
        comp.from = comp.transform.localPosition.y;
        comp.to = y;
        return comp;
    }
}

public class TweenClock : UITweener
{
    public float angle;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // Half of the turn in radians, negated, so the object turns by -angle*factor degrees about
        // z. For example, angle 90 at factor 1 gives half = -π/4, z ≈ -0.707 and w ≈ 0.707, a turn
        // of -90°.
        double half = -angle * factor * Math.PI / 360.0;
        // The rotation starts from identity, so x and y stay 0 and the result is a pure z
        // rotation. Any rotation the object had before is replaced.
        Quaternion rot = Quaternion.identity;
        rot.z = (float)Math.Sin(half);
        rot.w = (float)Math.Cos(half);
        transform.localRotation = rot;
    }

    public static TweenClock Begin(GameObject go, float duration, float angle)
    {
        TweenClock comp = UITweener.Begin<TweenClock>(go, duration);
        comp.angle = angle;
        return comp;
    }
}
