/*
 * Fills the rescue info box. Start loads the banner of a running rescue schedule, then a coroutine
 * counts down each second to the rescue's next update.
 */
using UnityEngine;
using System.Collections;

public class RescueInfoMessageBox : MonoBehaviour
{
    public TextureLoader texture;
    public UILabel remainTime;

    void Start()
    {
        int id = 0;
        System.DateTime time = System.DateTime.MaxValue;
        foreach (var eve in ConstData.Tables.EventSchedule.Select(o => o.n_TYPE == Veltetor.CSAGA.EventScheduleType.Rescue))
        {
            System.DateTime begin = Veltetor.CSAGA.Calc.Quest.ParseBeginTime(eve.n_START_DAY, eve.n_START_TIME);
            System.DateTime end = begin.AddMinutes(eve.n_DURATION);

            // Skips schedules that have ended, have not begun, or began later than the one already
            // kept, so the running schedule with the earliest begin supplies the banner id.
            if (end < GameSystem.Service.CurrentTime || begin > GameSystem.Service.CurrentTime || begin > time)
                continue;

            time = begin;
            id = eve.n_SHOWBANNER;
        }

        var setup = ConstData.Tables.Setup[id];
        // The banner loads only when the setup lookup returns an entry, which also covers the case
        // where no schedule matched.
        if (setup != null)
        {
            texture.Load(setup.s_STRING);
        }

        StartCoroutine(UpdateRemainTime());
    }

    IEnumerator UpdateRemainTime()
    {
        Veltetor.CSAGA.Data.Rescue rescue = null;
        string prefix = ConstData.GetSystemText(SystemTextID.M0221);
        while (true)
        {
            // The rescue is fetched again once its update time has passed, so the countdown moves
            // on to the next period.
            if (rescue == null || rescue.NextUpdateTime < GameSystem.Service.CurrentTime)
            {
                rescue = GameSystem.Service.QuestInfo.Rescue;
            }

            // A missing rescue or a full count shows a fixed text and ends the loop.
            if (rescue == null)
            {
                remainTime.text = prefix + " --:--:--";
                break;
            }

            if (rescue.Count == rescue.Max)
            {
                remainTime.text = prefix + " 00:00:00";
                break;
            }

            System.TimeSpan remains = rescue.NextUpdateTime.Subtract(GameSystem.Service.CurrentTime);

            // Shows the hour, minute and second parts of the span; for example, 1 h 5 min 9 s
            // appears as 01:05:09.
            remainTime.text = string.Format("{0} {1:00}:{2:00}:{3:00}", prefix, remains.Hours, remains.Minutes, remains.Seconds);

            yield return new WaitForSeconds(1);
        }
    }
}
