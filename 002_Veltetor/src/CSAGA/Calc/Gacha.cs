/*
 * Reads the gacha entries of the event schedule into a GachaSchedule, which then decides which
 * gacha id a gacha list opens at a given time. A live regular or activity schedule can override
 * the list's default gacha, and an activity list whose schedule is not live is closed.
 */
using System;
using Veltetor.CSAGA.ConstData;

namespace Veltetor.CSAGA.Calc
{
    public class Gacha : Calculator
    {
        public Gacha() { }

        public static GachaSchedule GetGachaSchdule()
        {
            GachaSchedule schedule = new GachaSchedule();
            // Only Gacha rows with a start day count; n_QUESTID carries the tag, and a later row
            // with the same tag replaces an earlier one.
            foreach (EventSchedule item in Tables.EventSchedule.Select(
                new Filter<EventSchedule>(o => { return o.n_TYPE == EventScheduleType.Gacha && o.n_START_DAY > 0; })))
            {
                GachaListTag tag = (GachaListTag)item.n_QUESTID;
                switch (tag)
                {
                    case GachaListTag.RegularGacha: schedule.regular = item; break;
                    case GachaListTag.ActivityGacha: schedule.activity = item; break;
                }
            }
            return schedule;
        }
    }

    public class GachaSchedule
    {
        internal EventSchedule regular;
        internal EventSchedule activity;

        public GachaSchedule() { }

        public DateTime ActivityEndTime
        {
            get
            {
                if (activity == null)
                {
                    return DateTime.MinValue;
                }
                return Quest.ParseBeginTime(activity.n_START_DAY, activity.n_START_TIME).AddMinutes(activity.n_DURATION);
            }
        }

        public int GetGachaID(int gachaListId, DateTime currentTime)
        {
            if (Tables.Instance.RegularGachaIDs.Contains(gachaListId))
            {
                // IsOverdue returns true for a missing schedule, so regular is read only when it
                // exists.
                if (false == IsOverdue(regular, currentTime) && regular.n_WEEKLY > 0)
                {
                    return regular.n_WEEKLY;
                }
            }
            else if (Tables.Instance.ActivityGachaIDs.Contains(gachaListId))
            {
                // An activity list whose schedule is missing or not live returns 0 instead of its
                // default gacha.
                if (IsOverdue(activity, currentTime)) return 0;
                if (activity.n_WEEKLY > 0)
                {
                    return activity.n_WEEKLY;
                }
            }
            return Tables.Instance.GachaList[gachaListId].n_GACHAID;
        }

        private static bool IsOverdue(EventSchedule schedule, DateTime currentTime)
        {
            if (schedule == null)
            {
                return true;
            }
            DateTime beginTime = Quest.ParseBeginTime(schedule.n_START_DAY, schedule.n_START_TIME);
            // Live means within begin to begin plus duration minutes, both ends included.
            return currentTime < beginTime || currentTime > beginTime.AddMinutes(schedule.n_DURATION);
        }
    }
}
