/*
 * Shows the banner and a status line for the current main quest's event. Start takes one of three
 * paths. The PVP quest takes its banner from the PVP event schedule and hides the status line. A
 * crusade quest picks its banner from the running quest schedules and starts a coroutine that
 * rewrites the remaining time every second. Other main quests pick from the main-quest schedules
 * and either hide the line for endless quests or show the daily and bonus event points.
 */
using UnityEngine;
using System.Collections;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

/// <summary>
/// イベント表示クラス
/// </summary>
public class EventQuestInfo : MonoBehaviour
{
    /// <summary>
    /// バナーロードコンポーネント
    /// </summary>
    public TextureLoader texture;

    /// <summary>
    /// 期間表示
    /// </summary>
    public UILabel point;



    void Start()
    {
        if (Context.Instance.MainQuest.MainQuestID == ConstData.Tables.PVPMainQuestID)
        {
            EventSchedule eventData = ConstData.Tables.EventSchedule[GameSystem.Service.PVPInfo.EventID];
            // A missing schedule falls back to banner ID 0, and a missing Setup row falls back to
            // the PVP banner system text.
            int bannerId = eventData != null ? eventData.n_SHOWBANNER : 0;
            Setup setup = ConstData.Tables.Setup[bannerId];
            if (setup != null)
            {
                texture.Load(setup.s_STRING);
            }
            else
            {
                texture.Load(ConstData.GetSystemText(ConstData.Tables.PVPBannerID));
            }
            point.gameObject.SetActive(false);
        }
        else
        {
            int bannerId = 0;
            // endTime holds the earliest begin time accepted so far; it starts at the maximum so
            // the first running schedule is taken.
            System.DateTime endTime = System.DateTime.MaxValue;
            if (Context.Instance.MainQuest.QuestType == QuestType.Crusade)
            {
                foreach (EventSchedule schedule in ConstData.Tables.EventSchedule.Select(o => o.n_TYPE == EventScheduleType.Quest))
                {
                    System.DateTime beginTime = Veltetor.CSAGA.Calc.Quest.ParseBeginTime(schedule.n_START_DAY, schedule.n_START_TIME);
                    System.DateTime tempEndTime = beginTime.AddMinutes(schedule.n_DURATION);
                    // Schedules that have ended or not yet begun are skipped, as are those that
                    // began after the one already chosen. Example: schedules running since 10:00
                    // and 12:00 give the 10:00 one. On equal begin times the later table entry
                    // wins.
                    if (tempEndTime < GameSystem.Service.CurrentTime ||
                        beginTime > GameSystem.Service.CurrentTime ||
                        beginTime > endTime)
                    {
                        continue;
                    }
                    endTime = beginTime;
                    bannerId = schedule.n_SHOWBANNER;
                }
            }
            else
            {
                foreach (EventSchedule schedule in ConstData.Tables.EventSchedule.Select(o => o.n_TYPE == EventScheduleType.MainQuest))
                {
                    // An endless quest matches only schedules with zero main points, and a
                    // non-endless quest only schedules with nonzero main points.
                    if (Context.Instance.MainQuest.IsInfinity != (schedule.n_MAIN_POINT == 0))
                        continue;
                    System.DateTime beginTime = Veltetor.CSAGA.Calc.Quest.ParseBeginTime(schedule.n_START_DAY, schedule.n_START_TIME);
                    System.DateTime tempEndTime = beginTime.AddMinutes(schedule.n_DURATION);
                    if (tempEndTime < GameSystem.Service.CurrentTime ||
                        beginTime > GameSystem.Service.CurrentTime ||
                        beginTime > endTime)
                    {
                        continue;
                    }
                    endTime = beginTime;
                    bannerId = schedule.n_SHOWBANNER;
                }
            }

            Setup banner = ConstData.Tables.Setup[bannerId];

            // With no matching schedule bannerId stays 0; if Setup has no row for it, no texture
            // is loaded.
            if (banner != null)
            {
                texture.Load(banner.s_STRING);
            }


            if (Context.Instance.MainQuest.QuestType == QuestType.Crusade)
            {
                StartCoroutine(UpdateRemainTime());
            }
            else if (Context.Instance.MainQuest.IsInfinity)
            {
                point.gameObject.SetActive(false);
            }
            else
            {
                // Formats the player's daily event point and bonus point into the system caption.
                point.text = ConstData.GetSystemText(SystemTextID.CaptionEventPointFormat, GameSystem.Service.DailyEventPoint, GameSystem.Service.PlayerInfo.Data.n_BONUS_POINT);
            }
        }
    }

    private IEnumerator UpdateRemainTime()
    {
        var crusade = GameSystem.Service.QuestInfo.Crusade;
        var prefix = ConstData.GetSystemText(SystemTextID.CaptionCrusadeRemainTime);
        // Repeats for as long as the coroutine lives on this object, re-reading the current time
        // on each pass.
        for (; ; )
        {
            int remains = crusade.PointRemainSeconds(GameSystem.Service.CurrentTime);
            // Example: 3725 seconds shows 01:02:05; hours are not capped, so 90000 shows 25:00:00.
            point.text = string.Format("{0} {1:00}:{2:00}:{3:00}", prefix, remains / 3600, (remains / 60) % 60, remains % 60);
            yield return new WaitForSeconds(1);
        }

    }

}
