// Stand-in for the NGUI toolkit: rects, widgets, panels and the root, which keep their state (no drawing).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        internal float relative;
        internal int absolute;

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = (int)Math.Floor(absolute + 0.5f);
        }
    }

    /// <summary>
    /// NGUI's AnchorUpdate also has OnEnable, which this stub lacks.
    /// </summary>
    public enum AnchorUpdate
    {
        OnUpdate,
        OnStart,
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();

    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    protected virtual void Start()
    {
        ResetAndUpdateAnchors();
    }

    protected virtual void Update()
    {
        if (updateAnchors == AnchorUpdate.OnUpdate)
        {
            ResetAndUpdateAnchors();
        }
    }

    public void ResetAndUpdateAnchors()
    {
        if (leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null)
        {
            OnAnchor();
        }
    }

    protected abstract void OnAnchor();
}

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;
    public Pivot pivot = Pivot.Center;

    public float alpha
    {
        get { return color.a; }
        set
        {
            Color c = color;
            c.a = value;
            color = c;
        }
    }

    // The pivot's place inside the rect, 0..1 from the left and from the bottom.
    static Vector2 PivotOffset(Pivot pivot)
    {
        int column = (int)pivot % 3;
        int row = (int)pivot / 3;
        return new Vector2(column * 0.5f, 1f - row * 0.5f);
    }

    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        // Only the position is rounded; NGUI's widget also resets the local scale to 1 or -1 on
        // each axis.
        transform.localPosition = new Vector3((float)Math.Round(pos.x), (float)Math.Round(pos.y), (float)Math.Round(pos.z));
    }

    protected override void OnAnchor()
    {
        Vector2 po = PivotOffset(pivot);
        Vector3 pos = transform.localPosition;
        float left = pos.x - po.x * width;
        float bottom = pos.y - po.y * height;
        float right = left + width;
        float top = bottom + height;

        AnchorEdge(leftAnchor, true, ref left);
        AnchorEdge(rightAnchor, true, ref right);
        AnchorEdge(bottomAnchor, false, ref bottom);
        AnchorEdge(topAnchor, false, ref top);

        width = (int)Math.Round(right - left);
        height = (int)Math.Round(top - bottom);
        transform.localPosition = new Vector3(left + po.x * width, bottom + po.y * height, pos.z);
    }

    // Places one edge on the anchor's target widget, measured in the parent's space.
    void AnchorEdge(AnchorPoint anchor, bool horizontal, ref float edge)
    {
        if (anchor.target == null)
        {
            return;
        }
        UIWidget target = anchor.target.GetComponent<UIWidget>();
        if (target == null)
        {
            return;
        }
        Vector2 po = PivotOffset(target.pivot);
        Vector3 at = PositionOf(anchor.target);
        Vector3 parent = PositionOf(transform.parent);
        if (horizontal)
        {
            edge = at.x - parent.x - po.x * target.width + anchor.relative * target.width + anchor.absolute;
        }
        else
        {
            edge = at.y - parent.y - po.y * target.height + anchor.relative * target.height + anchor.absolute;
        }
    }

    static Vector3 PositionOf(Transform t)
    {
        // Sums local positions up to the root, ignoring scale and rotation; NGUI measures anchor
        // targets through their world corners.
        float x = 0f;
        float y = 0f;
        for (; t != null; t = t.parent)
        {
            x += t.localPosition.x;
            y += t.localPosition.y;
        }
        return new Vector3(x, y, 0f);
    }
}

public class UILabel : UIWidget
{
    /// <summary>
    /// NGUI's Effect also has Shadow and Outline8, so Outline has a different value there.
    /// </summary>
    public enum Effect
    {
        None,
        Outline,
    }

    public string text = "";
    public int fontSize = 16;
    public Effect effectStyle = Effect.None;
}

public class UIAtlas : MonoBehaviour
{
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIPanel : UIRect
{
    public int depth;
    public bool widgetsAreStatic;

    // Nothing is drawn, so there are no draw calls to rebuild.
    public void SetDirty()
    {
    }

    protected override void OnAnchor()
    {
    }
}

public class UIRoot : MonoBehaviour
{
    // Without a screen the root never scales its content.
    public float pixelSizeAdjustment
    {
        get { return 1f; }
    }
}
