/*
 * Tracks a press, drag and release on the object: OnDrag adds each delta into drag, which a press
 * clears. On release, if either axis moved at least 50 units, Data is set to the total drag and
 * the onSwip handlers run. Example: a drag of (30, -60) fires, since 60 ≥ 50.
 */
using System.Collections.Generic;
using UnityEngine;

public class FingerGesture : MonoBehaviour
{
    public class GestureData
    {
        public Vector2 SwipDirection;
    }

    const float MIN_DISTANCE = 50f;
    public List<EventDelegate> onSwip = new List<EventDelegate>();

    Vector2 drag;

    public GestureData Data { get; private set; }

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            drag = Vector2.zero;
        }
        else if (Mathf.Abs(drag.x) >= MIN_DISTANCE || Mathf.Abs(drag.y) >= MIN_DISTANCE)
        {
            Data = new GestureData { SwipDirection = drag };
            EventDelegate.Execute(onSwip);
        }
    }

    void OnDrag(Vector2 delta)
    {
        drag.x += delta.x;
        drag.y += delta.y;
    }
}
