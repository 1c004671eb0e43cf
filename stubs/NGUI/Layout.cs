// Stand-in for the NGUI toolkit: the grid and the table, which place their children in cells.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    const float CellWidth = 200f;

    // Places the children in one row of equal cells.
    public void Reposition()
    {
        Transform t = transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            child.localPosition = new Vector3(CellWidth * i, 0f, child.localPosition.z);
        }
    }
}

public class UITable : MonoBehaviour
{
    bool mReposition;

    public bool repositionNow
    {
        set
        {
            if (value)
            {
                mReposition = true;
                enabled = true;
            }
        }
    }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void LateUpdate()
    {
        if (mReposition)
        {
            Reposition();
        }
        enabled = false;
    }

    // Places the children in one row, each as wide as its widget.
    public void Reposition()
    {
        mReposition = false;
        Transform t = transform;
        float left = 0f;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            child.localPosition = new Vector3(left, 0f, child.localPosition.z);
            UIWidget w = child.GetComponent<UIWidget>();
            if (w != null)
            {
                left += w.width;
            }
        }
    }
}
