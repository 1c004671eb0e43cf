/*
 * Builds the ranking-reward list for the current event. Trophies whose ID set matches the
 * schedule's n_RANKING are grouped by their first n_EFFECT value, and one row renderer is added to
 * the table per group. Completion is signalled from a coroutine that waits for the table to
 * finish.
 */
using System.Collections.Generic;
using System.Collections;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using UnityEngine;

public class RankingRewardView : View
{
    public UITable table;
    public GameObject itemPrefab;

    public UIScrollView scrollView;

    protected override void Initialize()
    {
        int eventId = Context.Instance.EventScheduleID;
        EventSchedule schedule = ConstData.Tables.EventSchedule[eventId];
        if (schedule != null)
        {
            Dictionary<int, RankingGroupData> dict = new Dictionary<int, RankingGroupData>();

            foreach (Trophy itr in ConstData.Tables.Trophy.Select(o => { return (int)o.n_IDSET == schedule.n_RANKING; }))
            {
                // n_EFFECT[0] and n_EFFECT[1] are the start and end of a group's range. Trophies
                // that share a start add their bonus link to the same group, and the end from the
                // first of them is kept. For example, effects (1,3) and (1,5) give one group 1–3
                // with two bonus links.
                int key = itr.n_EFFECT[0];
                if (dict.ContainsKey(key))
                {
                    var data = dict[key];
                    data.bonusList.Add(itr.n_BONUS_LINK);
                }
                else
                {
                    int start = key;
                    int end = itr.n_EFFECT[1];
                    List<int> list = new List<int>();
                    list.Add(itr.n_BONUS_LINK);

                    var data = new RankingGroupData(start, end, list);
                    dict.Add(key, data);
                }
            }

            // Groups are added in Dictionary enumeration order, which is not sorted by start
            // value.
            foreach (var itr in dict.Values)
            {
                RankingGroupRenderer groupRenderer = NGUITools.AddChild(table.gameObject, itemPrefab).GetComponent<RankingGroupRenderer>();
                groupRenderer.Init(itr);
                // Each row is given the scroll view, so dragging a row scrolls the list.
                groupRenderer.GetComponent<UIDragScrollView>().scrollView = scrollView;
            }

            // The PVP stage gets its own explanation text; other events get one only when the
            // schedule has a point set.
            if (Context.Instance.StageID == StageID.PVP)
            {
                appendixTextID = SystemTextID.GUI_PVP_REWARD_EXPLAIN;
            }
            else
            {
                if (schedule.n_POINT > 0)
                {
                    appendixTextID = SystemTextID.GUI_REWARD_EXPLAIN;
                }
            }
        }
        
        // This runs even with no schedule, so the coroutine below still completes initialization.
        table.repositionNow = true;

        StartCoroutine(WaitFor());
    }
    IEnumerator WaitFor()
    {
        // Polls at the end of each frame until the table component is disabled, then waits one
        // fixed update before calling InitializeComplete.
        while (table.enabled)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForFixedUpdate();
        InitializeComplete();
    }

}
