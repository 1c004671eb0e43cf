/*
 * Moves the nearest UIScrollView found by NGUITools.FindInParents so this object lands at the
 * view's x/y origin, keeping the view's z. It then reports the object to onCenter, which happens
 * even when no scroll view is found.
 */
using System;
using UnityEngine;

public class UICenterOnChildLite : MonoBehaviour
{
    public Action<GameObject> onCenter;

    public void Recenter()
    {
        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (scrollView != null)
        {
            Vector3 offset = Vector3.zero;
            for (Transform trans = transform; trans != scrollView.transform; trans = trans.parent)
            {
                // Adds up local positions: a child at (50,0) under a grid at (0,-20) gives
                // (50,-20), so the view moves to (-50,20).
                offset = offset + trans.localPosition;
            }
            Vector3 pos = scrollView.transform.localPosition;
            pos.x = -offset.x;
            pos.y = -offset.y;
            scrollView.transform.localPosition = pos;
        }
        if (onCenter != null)
        {
            onCenter(gameObject);
        }
    }
}
