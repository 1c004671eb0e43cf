// Stand-in for the NGUI toolkit: the grid and the table, which place their children in cells.
using System;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    public void Reposition()
    {
        Transform t = transform;
        int x = 0;
        int y = 0;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            float z = child.localPosition.z;
            child.localPosition = (arrangement == Arrangement.Horizontal) ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

public class UITable : MonoBehaviour
{
    // Cells per row; 0 puts every child in one row.
    public int columns;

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

    // Each column is as wide as its widest child and each row as high as its highest one.
    public void Reposition()
    {
        mReposition = false;
        Transform t = transform;
        int count = t.childCount;
        int cols = columns > 0 ? columns : Math.Max(count, 1);
        float[] widths = new float[cols];
        float[] heights = new float[(count + cols - 1) / cols];
        for (int i = 0; i < count; ++i)
        {
            UIWidget w = t.GetChild(i).GetComponent<UIWidget>();
            if (w != null)
            {
                widths[i % cols] = Math.Max(widths[i % cols], w.width);
                heights[i / cols] = Math.Max(heights[i / cols], w.height);
            }
        }
        float top = 0f;
        for (int row = 0; row * cols < count; ++row)
        {
            float left = 0f;
            for (int col = 0; col < cols && row * cols + col < count; ++col)
            {
                Transform child = t.GetChild(row * cols + col);
                child.localPosition = new Vector3(left, top, child.localPosition.z);
                left += widths[col];
            }
            top -= heights[row];
        }
    }
}
