/*
 * Exposes the latest awakened instance as Current and clears it on destroy only while it is still
 * that instance. IsSingle reports whether exactly one card is in Context.Cards.
 */
using UnityEngine;

public class GachaDrawShowCard : MonoBehaviour
{
    public static GachaDrawShowCard Current;

    public bool IsSingle
    {
        get { return Context.Instance.Cards.Count == 1; }
    }

    void Awake()
    {
        Current = this;
    }

    void OnDestroy()
    {
        if (Current == this)
        {
            Current = null;
        }
    }
}
