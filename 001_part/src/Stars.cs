/*
 * Shows the first viewCount children of this object and hides all the others, in child order.
 */
using UnityEngine;

public class Stars : MonoBehaviour
{
    public int viewCount;

    public void ApplyChange()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(i < viewCount);
        }
    }
}
