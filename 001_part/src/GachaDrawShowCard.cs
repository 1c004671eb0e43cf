using UnityEngine;

// The cards a gacha draw brought (Context.Cards), shown one after another; Current is the one on screen.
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
