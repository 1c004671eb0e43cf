using UnityEngine;

// A row of rarity stars: the first viewCount children are shown.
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
