// Stand-in for the NGUI toolkit: controls and event receivers, which keep their state and take OnClick.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>
    /// NGUI's ClickNotification also has BasedOnDelta; this stub has only None and Always.
    /// </summary>
    public enum ClickNotification
    {
        None,
        Always,
    }

    public class MouseOrTouch
    {
        public bool dragStarted;
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    public static MouseOrTouch currentTouch = new MouseOrTouch();
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public bool isEnabled
    {
        get
        {
            Collider col = GetComponent<Collider>();
            return enabled && (col == null || col.enabled);
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
            }
            else
            {
                enabled = value;
            }
        }
    }

    void OnClick()
    {
        if (isEnabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    /// <summary>
    /// Sends functionName with no argument and Unity's default option, which requires a receiver;
    /// NGUI's UIButtonMessage passes the clicked object and does not require one.
    /// </summary>
    void OnClick()
    {
        (target != null ? target : gameObject).SendMessage(functionName);
    }
}

public class UIToggle : MonoBehaviour
{
    public bool value;

    /// <summary>
    /// Only flips the value; NGUI's toggle also applies its group and runs its onChange callbacks.
    /// </summary>
    void OnClick()
    {
        value = !value;
    }
}

public class UIInput : MonoBehaviour
{
    public static UIInput current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    public bool isSelected;

    [SerializeField]
    string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            if (mValue == value)
            {
                return;
            }
            mValue = value;
            current = this;
            EventDelegate.Execute(onChange);
            current = null;
        }
    }
}

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField]
    float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float val = Math.Max(0f, Math.Min(value, 1f));
            if (mValue == val)
            {
                return;
            }
            mValue = val;
            if (current == null)
            {
                current = this;
                EventDelegate.Execute(onChange);
                current = null;
            }
        }
    }
}

public class UISlider : UIProgressBar
{
}

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    // Nothing is drawn, so the content has no bounds to measure: the bars keep their values.
    public void UpdateScrollbars(bool recalculateBounds)
    {
    }

    public void ResetPosition()
    {
        if (horizontalScrollBar != null)
        {
            horizontalScrollBar.value = 0f;
        }
        if (verticalScrollBar != null)
        {
            verticalScrollBar.value = 0f;
        }
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}
