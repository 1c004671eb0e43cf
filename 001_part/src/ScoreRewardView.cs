/*
 * Lists the score rewards of the current event. Trophies whose ID set equals the schedule's
 * n_POINT become RewardData rows, flagged as PVP when the schedule is PVP. The rows are sorted by
 * their first n_EFFECT value and then passed to the base Setup.
 */
using System;
using System.Collections.Generic;
using Veltetor.CSAGA.ConstData;

public class ScoreRewardView : RewardListView
{
    protected override void Setup()
    {
        int eventId = Context.Instance.EventScheduleID;
        EventSchedule schedule = ConstData.Tables.EventSchedule[eventId];
        if (schedule != null)
        {
            bool isPVP = schedule.n_TYPE == Veltetor.CSAGA.EventScheduleType.PVP;
            List<RewardData> list = new List<RewardData>();
            foreach (Trophy itr in ConstData.Tables.Trophy.Select(o => { return (int)o.n_IDSET == schedule.n_POINT; }))
            {
                list.Add(new RewardData
                {
                    TrophyConstObj = itr,
                    IsPVPReward = isPVP
                });
            }
            // The sort is applied before Setup, so the rows are shown in ascending order.
            list.Sort(Compare);
            Setup(list);
            if (schedule.n_RANKING > 0 && schedule.n_RANKING != 990001)
            {
                appendixTextID = SystemTextID.GUI_SCORE_REWARD_EXPLAIN;
            }
        }
    }

    static int Compare(RewardData lhs, RewardData rhs)
    {
        // Ascending order of n_EFFECT[0]; for example, 100 sorts before 500.
        return lhs.TrophyConstObj.n_EFFECT[0].CompareTo(rhs.TrophyConstObj.n_EFFECT[0]);
    }
}
