/*
 * Draws one quest row and reacts to taps and purchases on it. ApplyChange fills the name, level,
 * rounds and challenge icons, then uses the quest type to choose which of the remaining-time and
 * count blocks to show. For timed types, UpdateRemainTime writes the count and starts one
 * coroutine that rewrites the remaining time each second; IsUpdateRoutineRunning guards that
 * coroutine. OnClick makes the row's data the current quest in Context, then opens a page or asks
 * for a recharge. OnPurchase is subscribed in OnStart and removed in OnDestroy, and resets the row
 * when a restore purchase matches the selected quest.
 */
using UnityEngine;
using System.Collections;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;

public class QuestItemRenderer : ItemRenderer<QuestItemData>
{
    /// <summary>
    /// 任务名称
    /// </summary>
    public UILabel questName;
    /// <summary>
    /// 等级
    /// </summary>
    public UILabel level;
    /// <summary>
    /// 回合数
    /// </summary>
    public UILabel rounds;
    /// <summary>
    /// 剩余时间
    /// </summary>
    public UILabel remains;

    public UILabel count;
    public GameObject clearIcon;
    public GameObject remainsObj;
    public GameObject countObj;
    public GameObject infoObj;

    public GameObject challengeObj;
    /// <summary>
    /// Challenge icons. For cleared quests ApplyChange reads indexes 0 to 2 by position, so at
    /// least three entries are needed; for uncleared quests every entry is hidden.
    /// </summary>
    public GameObject[] challengeList;


    /// <summary>
    /// True while UpdateRemainTimeRoutine is looping, so repeated ApplyChange calls don't stack
    /// coroutines that all write the same label.
    /// </summary>
    bool IsUpdateRoutineRunning;
    protected override void OnStart()
    {
        // Removed in OnDestroy only while GameSystem is still available.
        GameSystem.Service.OnPurchase += OnPurchase;
    }

    void OnDisable()
    {
        // Deactivating the GameObject stops its coroutines before the code after their loop runs,
        // so the flag is cleared here. Without this, UpdateRemainTime would never restart the
        // timer once the row is shown again.
        IsUpdateRoutineRunning = false;
    }

    void OnDestroy()
    {
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnPurchase -= OnPurchase;
        }
    }

    void OnPurchase(ArticleID id)
    {
        // Only the row whose data is the quest selected in Context reacts, so one purchase updates
        // one row rather than every visible row.
        if (data == null || data != Singleton<Context>.Instance.Quest) return;
        switch (id)
        {
            case ArticleID.PlayCountLimitedSingleQuestRestore:
                {
                    // A single-quest restore zeroes the used plays, so a quest with TotalCount 5
                    // shows 5/5 again after the redraw.
                    data.PlayCount = 0;
                    ApplyChange();
                }
                break;

            case ArticleID.PlayCountLimitedMultiQuestRestore:
                {
                }
                break;

            default:
                {
                    // Other articles leave the row alone and skip the re-prepare below.
                    return;
                }
        }
        // Both restore kinds end here and refresh QuestManager's prepared quest.
        Singleton<QuestManager>.Instance.PrepareQuest(data);
    }

    protected override void ApplyChange(QuestItemData data)
    {
        questName.text = data.Name;
        if (data.IsMainQuest)
        {
            infoObj.SetActive(false);
            clearIcon.SetActive(false);
            challengeObj.SetActive(false);
        }
        else
        {
            infoObj.SetActive(true);
            // Cleared first; for timed types the type switch below refills it through the
            // coroutine.
            remains.text = string.Empty;   
            level.text = ConstData.GetSystemText(SystemTextID.QuestLvFormat, data.Level);
            rounds.text = ConstData.GetSystemText(SystemTextID.QuestRoundFormat, data.Rounds);
            clearIcon.SetActive(data.IsCleared);
            challengeObj.SetActive(data.ChallengeList.Count > 0);
            if (data.ChallengeList.Count > 0)
            {
                if (data.IsCleared)
                {
                    // Per-challenge flags come from GameSystem's quest state. Icon i shows flag i
                    // + 1, so icon 0 reads slot 1.
                    QuestState state = GameSystem.Service.QuestInfo[data.ID];
                    for (int i = 0; i < 3; i++)
                    {
                        challengeList[i].SetActive(state[i + 1]);
                    }
                }
                else
                {
                    foreach (var t in challengeList)
                    {
                        t.SetActive(false);
                    }
                }
            }
            else
            {
                challengeObj.SetActive(false);
            }
        }
        // The type decides the lower blocks. Regular and Extra get neither time nor count.
        // LimitedMulti shows the sharer's name and the time but no count. Every other type shows
        // the time, plus a count unless it is a main quest.
        switch (data.Type)
        {
            case QuestType.Regular:
            case QuestType.Extra:
                {
                    remainsObj.SetActive(false);
                    countObj.SetActive(false);
                    remains.text = string.Empty;
                    count.text = string.Empty;
                }
                break;
            case QuestType.LimitedMulti:
                {
                    string finder = ConstData.GetSystemText(SystemTextID.FindWhoseQuest);
                    // For a shared quest the title becomes the finder text plus the sharer's name.
                    // If the public IDs match, that is the player's own name; otherwise it comes
                    // from the social list, with a fixed fallback when the sharer is not found
                    // there.
                    if (data.SharedQuest.PlayerID == GameSystem.Service.Profile.PublicID)
                    {
                        questName.text = finder + GameSystem.Service.PlayerInfo.Name;
                    }
                    else
                    {
                        Fellow fellow = GameSystem.Service.SocialInfo[data.SharedQuest.PlayerID];
                        if (fellow != null)
                        {
                            questName.text = finder + fellow.Name;
                        }
                        else
                        {
                            questName.text = finder + "(unknown)";
                        }
                    }
                    countObj.SetActive(false);
                    remainsObj.SetActive(true);
                    UpdateRemainTime();
                }
                break;
            default:
                {
                    remainsObj.SetActive(true);
                    countObj.SetActive(!data.IsMainQuest);
                    UpdateRemainTime();
                }
                break;
        }
    }

    /// <summary>
    /// Writes the remaining-play label and makes sure the timer is running. Infinite quests show a
    /// symbol; others show remaining over total, e.g. TotalCount 5 and PlayCount 2 give 3/5. Main
    /// quests leave the count alone.
    /// </summary>
    private void UpdateRemainTime()
    {
        if (!data.IsMainQuest)
        {
            if (data.IsInfinity)
            {
                count.text = "∞";
            }
            else
            {
                count.text = string.Format("{0}/{1}", data.TotalCount - data.PlayCount, data.TotalCount);
            }
        }
        if (!IsUpdateRoutineRunning)
        {
            // Starts the loop only when none is active; the routine sets the flag itself on its
            // first step.
            StartCoroutine(UpdateRemainTimeRoutine());
        }
    }

    /// <summary>
    /// Tap handler. The row's data becomes Context.Quest first, because later pages and the charge
    /// dialogs read it from there.
    /// </summary>
    private void OnClick()
    {
        Singleton<Context>.Instance.Quest = data;
        if (data.IsMainQuest)
        {
            // A main-quest row opens its event. The special chapter entry is stored as MainQuest,
            // and the event schedule row chooses the page: the scheduled page when the row has
            // points or ranking, the plain event page otherwise or when no row is found.
            Singleton<Context>.Instance.MainQuest = Singleton<QuestManager>.Instance.GetSpecial(data.ID);
            Singleton<Context>.Instance.EventScheduleID = data.EventID;
            Veltetor.CSAGA.ConstData.EventSchedule eventInfo = ConstData.Tables.EventSchedule[data.EventID];
            if (eventInfo != null && (eventInfo.n_POINT > 0 || eventInfo.n_RANKING > 0))
            {
                Singleton<Context>.Instance.IsScheduledQuest = true;
                Message.Send(MessageID.ShowQuestView, QuestPage.SCHEDULED_QUEST);
            }
            else
            {
                Singleton<Context>.Instance.IsScheduledQuest = false;
                Message.Send(MessageID.ShowQuestView, QuestPage.EVENT_QUEST);
            }
        }
        else
        {
            if (data.Type == QuestType.LimitedMulti)
            {
                // Shared quests cost crusade points, computed for the current time. Below 1 point,
                // the quest ID is stored and a charge dialog is requested instead of the prepare
                // page.
                if (GameSystem.Service.QuestInfo.Crusade.CalcPoint(GameSystem.Service.CurrentTime) < 1)
                {
                    Singleton<Context>.Instance.QuestID = data.ID;
                    Message.Send(MessageID.ChargeCrusadePoint);
                    return;
                }
            }
            else if (data.Type != QuestType.Regular && data.Type != QuestType.Extra && !data.IsInfinity && data.PlayCount >= data.TotalCount)
            {
                // A counted quest with no plays left, e.g. PlayCount 3 of TotalCount 3, requests a
                // count recharge for this quest ID and stops.
                Singleton<Context>.Instance.QuestID = data.ID;
                Message.Send(MessageID.ChargeQuestCount);
                return;
            }
            // Regular, Extra, infinite and still-playable quests go straight to the prepare page.
            Singleton<QuestManager>.Instance.PrepareQuest(data);
            Message.Send(MessageID.ShowQuestView, QuestPage.QUEST_PREPARE);
        }
    }

    /// <summary>
    /// Rewrites the remaining time once per second until the data is null or becomes Regular or
    /// Extra. It then drops the flag so UpdateRemainTime can start it again.
    /// </summary>
    private IEnumerator UpdateRemainTimeRoutine()
    {
        IsUpdateRoutineRunning = true;
        while (true)
        {
            if (data == null || data.Type == QuestType.Regular || data.Type == QuestType.Extra) break;
            remains.text = UIUtils.FormatRemainTime(data.EndTime, false); 
            yield return new WaitForSeconds(1.0f);
        }
        IsUpdateRoutineRunning = false;
    }
}
