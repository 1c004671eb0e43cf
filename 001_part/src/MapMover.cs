/*
 * Lets the player drag the adventure map vertically within bounds. Init must run first: it caches
 * the transform, parent and UI root and derives heightBound from the map texture height and the
 * parent widget height. OnDrag and MoveTo both pass positions through RestrictRegion, which clamps
 * y to plus or minus heightBound.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 冒険マップ移動クラス
/// </summary>
public class MapMover : MonoBehaviour
{
    /// <summary>
    /// マップ全体高さを設定/取得する
    /// </summary>
    public float MAP_HEIGHT = 2272f;

    /// <summary>
    /// 冒険マップ全体幅
    /// </summary>
    public const float MAP_WIDTH = 2564f;

    /// <summary>
    /// ルート高さを設定/取得する
    /// </summary>
    private float RootHeight = 960;

    /// <summary>
    /// ルート幅を設定/取得する
    /// </summary>
    private float RootWidth = 640;

    protected Transform mTrans;
    protected Transform mParent;
    protected UIRoot mRoot;

    public UIWidget parentWidget;
    private float widthBound;
    private float heightBound;
    private UITexture map;

    private List<GameObject> smallMapList;
    private List<GameObject> dotList;

    public void Init()
    {
        mTrans = transform;
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);
        RootHeight = parentWidget.height;
        map = GetComponent<UITexture>();
        MAP_HEIGHT = map.height;
        // Half the overflow is the travel each way from the center: a map of 2272 in a view of 960
        // gives 656.
        heightBound = (MAP_HEIGHT - RootHeight) / 2;
    }

    void OnDrag(Vector2 delta)
    {
        // Dragging is disabled for rescue quests.
        if (Singleton<Context>.Instance.QuestType == Veltetor.CSAGA.QuestType.Rescue) return;
        if (mRoot != null && mTrans != null)
        {
            // pixelSizeAdjustment converts screen pixels into UI units; only the vertical part
            // moves the map.
            Vector2 offset = delta * mRoot.pixelSizeAdjustment;
            mTrans.localPosition = RestrictRegion(mTrans.localPosition + new Vector3(0, offset.y, 0));
        }
    }
    /// <summary>
    /// 範囲外に出ないように制限する
    /// </summary>
    private Vector3 RestrictRegion(Vector3 pos)
    {
        float nY = pos.y;
        if (nY > heightBound)
        {
            nY = heightBound;
        }
        else if (nY < -heightBound)
        {
            nY = -heightBound;
        }
        // x is always reset to 0, so MoveTo's x argument has no effect.
        return new Vector3(0, nY, 0);
    }


    /// <summary>
    /// 指定の移動
    /// </summary>
    public void MoveTo(float x, float y)
    {
        Vector3 p = RestrictRegion(new Vector3(x, y, 0));
        // The clamped target is reached by a 0.1 second position tween rather than set at once.
        TweenPosition.Begin(gameObject, 0.1f, p);
    }
}
