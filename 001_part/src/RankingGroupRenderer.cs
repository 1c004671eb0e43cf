/*
 * Builds one ranking tier row. RankingGroupData holds a percent range and its bonus drop links;
 * Init prints the range, adds one RankingDetailRenderer per link under the grid, then sizes its
 * own widget to fit them.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingGroupData
{
    public int rankFrom;
    public int rankTo;
    public List<int> bonusList;

    public RankingGroupData(int from, int to, List<int> lst)
    {
        rankFrom = from;
        rankTo = to;
        bonusList = lst;
    }
}

public class RankingGroupRenderer : MonoBehaviour
{
    public RankingGroupData rData;

    public UILabel rankRange;
    public UIGrid grid;
    public GameObject detailPrefab;

    UIWidget widget;
    public UIWidget Widget
    {
        get
        {
            if (widget == null)
            {
                widget = GetComponent<UIWidget>();
            }
            return widget;
        }
    }

    public void Init(RankingGroupData data)
    {
        rData = data;
        rankRange.text = string.Format("{0}% ~ {1}%", rData.rankFrom.ToString(), rData.rankTo.ToString());
        int h = 0;
        for (int i = 0; i < rData.bonusList.Count; i++)
        {
            int link = rData.bonusList[i];
            var detailObj = NGUITools.AddChild(grid.gameObject, detailPrefab);
            RankingDetailRenderer detail = detailObj.GetComponent<RankingDetailRenderer>();
            detail.BonusLink = link;
            detail.ApplyChange();

            if (h == 0)
                h = detail.GetComponent<UIWidget>().height;
        }
        // Height is the grid's downward offset, plus one detail height per bonus, plus 20, with
        // the height taken from the first detail. For example, a grid at y -40, a detail height of
        // 100 and 3 bonuses give 40 + 300 + 20 = 360. With no bonuses, h stays 0.
        Widget.height = -(int)grid.transform.localPosition.y + h * rData.bonusList.Count + 20;
        grid.Reposition();
    }
}
