/*
 * Builds the quest list for the current main quest and hands it to the base list's Setup. OnStart
 * first resolves a main quest when the context has none. ShowQuestList then either filters a
 * normal quest's table synchronously or, for a crusade, subscribes to service events and queries
 * the server. The crusade chain runs QueryCrusade, then OnCrusade, then either an empty prompt or
 * a social query whose OnSocialQuery calls Setup. The list field carries crusade items between
 * these callbacks, and OnDestroy unsubscribes the handlers.
 */
using UnityEngine;
using Veltetor.CSAGA;
using System.Collections.Generic;
using Veltetor;
using System;

/// <summary>
/// クエストアイテム表示するレストクラス
/// </summary>
public class QuestItemList : QuestListBase
{
    /// <summary>
    /// イベントクエストか
    /// </summary>
    public bool isEventQuestList;

    /// <summary>
    /// ランキング情報取得ローダー
    /// </summary>
    public RankingInfoLoader rankingInfo;

    /// <summary>
    /// The tip, and the dynamic appendix below, are enabled only for the event quest list.
    /// </summary>
    public override bool ShowTip
    {
        get
        {
            return isEventQuestList;
        }
    }

    public override bool DynamicAppendix
    {
        get
        {
            return isEventQuestList;
        }
    }

    /// <summary>
    /// Crusade items built in OnCrusade or OnQuestOpen, kept so that OnSocialQuery can pass them to
    /// Setup.
    /// </summary>
    private List<QuestItemData> list;
    /// <summary>
    /// Empty-state prompt spawned when no crusade quests exist; it is removed when a quest opens.
    /// </summary>
    private GameObject prompt;
    private bool bIsPending = false;



    protected override void OnStart()
    {
        List<QuestItemData> items = new List<QuestItemData>();
        if (Context.Instance.MainQuest == null)
        {
            Chapter chapter = Singleton<QuestManager>.Instance.GetChapter(Context.Instance.ChapterNo);
            if (chapter != null)
            {
                // Uses the quest cached for this quest type and chapter, then selects the
                // chapter's main quest whose ID matches that quest's main quest.
                int questId = Context.Instance.QuestCache.Get(Context.Instance.QuestType, Context.Instance.ChapterNo);
                Veltetor.CSAGA.ConstData.QuestDesign data = ConstData.Tables.QuestDesign[questId];
                if (data != null)
                {
                    foreach (var quest in chapter.List)
                    {
                        if (quest.MainQuestID == data.n_MAIN_QUEST)
                        {
                            Context.Instance.MainQuest = quest;
                            break;
                        }
                    }
                }
            }
            if (Context.Instance.MainQuest == null)
            {
                // If nothing matched, the first main quest of chapter 1 is used.
                Context.Instance.MainQuest = Singleton<QuestManager>.Instance.GetChapter(1).List[0];
            }
        }

        ShowQuestList();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unsubscribes only while the game system is still available.
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnQuestOpen -= OnQuestOpen;
            GameSystem.Service.OnCrusade -= OnCrusade;
            GameSystem.Service.OnSocialQuery -= OnSocialQuery;
        }
    }

    private List<QuestItemData> GetCrusadeList()
    {
        List<QuestItemData> items = new List<QuestItemData>();
        foreach (var item in GameSystem.Service.QuestInfo.Crusade.SelectQuest())
        {
            Veltetor.CSAGA.ConstData.QuestDesign data = ConstData.Tables.QuestDesign[item.QuestID];
            QuestItemData questItem = QuestItemData.Create(data);
            questItem.IsCrusade = true;
            questItem.SharedQuest = item;
            questItem.EndTime = item.EndTime;
            // The cleared flag is taken from whether this shared quest's serial is in the play
            // list, overriding the value Create read.
            questItem.IsCleared = GameSystem.Service.QuestInfo.Crusade.PlayList.Contains(item.Serial);
            items.Add(questItem);
        }
        return items;
    }

    void OnQuestOpen(int questId)
    {
        // A newly opened quest clears the empty prompt and re-applies a rebuilt crusade list
        // without another social query.
        if (prompt != null)
        {
            Destroy(prompt);
            prompt = null;
        }
        list = GetCrusadeList();
        Setup(list);
    }
    void OnCrusade()
    {
        // Removes itself so the handler runs once for each subscription made in ShowQuestList.
        GameSystem.Service.OnCrusade -= OnCrusade;
        list = GetCrusadeList();
        // Collects the player ID of each shared quest for the social query.
        List<string> players = new List<string>();
        foreach (var item in list)
        {
            players.Add(item.SharedQuest.PlayerID);
        }
        if (list.Count == 0)
        {
            // With no crusade quests the prompt is spawned asynchronously and Setup is not called.
            Singleton<ResourceManager>.Instance.CreatePrefabInstance(gameObject, "GameScene/Quest/EventEmptyPrompt", OnPromptCreateComplete);
            if (isEventQuestList && rankingInfo != null)
            {
                rankingInfo.Show();
            }
        }
        else
        {
            GameSystem.Service.OnSocialQuery += OnSocialQuery;
            // Setup waits until the social data for these players is returned.
            GameSystem.Service.SocialQuery(players);
        }
    }

    void OnSocialQuery()
    {
        // Runs once: it removes itself before applying the stored list.
        GameSystem.Service.OnSocialQuery -= OnSocialQuery;
        Setup(list);
        if (isEventQuestList && rankingInfo != null)
        {
            rankingInfo.Show();
        }
    }
    void OnPromptCreateComplete(GameObject go)
    {
        prompt = go;
    }
    void ShowQuestList()
    {
        if (Singleton<Context>.Instance.MainQuest.QuestType == Veltetor.CSAGA.QuestType.Crusade)
        {
            // Handlers are attached before QueryCrusade so the reply is handled however soon it
            // arrives.
            GameSystem.Service.OnQuestOpen += OnQuestOpen;
            GameSystem.Service.OnCrusade += OnCrusade;
            GameSystem.Service.QueryCrusade();
        }
        else
        {
            List<QuestItemData> items = new List<QuestItemData>();
            foreach (var item in Singleton<Context>.Instance.MainQuest.List)
            {
                // Quests whose prerequisite is not cleared are left out; 0 means the quest has no
                // prerequisite.
                if (item.n_PRE_QUEST != 0 && !GameSystem.Service.QuestInfo[item.n_PRE_QUEST].IsCleared)
                {
                    continue;
                }
                QuestItemData questItem = QuestItemData.Create(item);
                Veltetor.CSAGA.Data.LimitedQuest limited = null;
                // Stage and rescue quests need no limited-time record. For other types, an overdue
                // record hides the quest, and a main-quest type with no record is hidden.
                if (item.n_QUEST_TYPE != Veltetor.CSAGA.QuestType.Stage && item.n_QUEST_TYPE != Veltetor.CSAGA.QuestType.Rescue)
                {
                    limited = GameSystem.Service.QuestInfo.GetLimited(item.n_ID);
                    if (limited != null)
                    {
                        if (limited.IsOverdue)
                        {
                            continue;
                        }
                        questItem.PlayCount = limited.PlayCount;
                        questItem.EndTime = limited.EndTime;
                    }
                    else if (item.n_QUEST_TYPE == Veltetor.CSAGA.QuestType.MainQuest)
                    {
                        continue;
                    }
                }
                // In endless mode only the quest the player is on is listed: the one InfinityInfo
                // reports for this main quest and period, or the first quest when that is 0.
                // Endless quests without a record never appear.
                if (questItem.IsInfinity)
                {
                    if (limited != null)
                    {
                        int current = GameSystem.Service.InfinityInfo.Current(Singleton<Context>.Instance.MainQuest.MainQuestID, limited.BeginTime);
                        if (current == questItem.ID || (current == 0 && questItem.ID == Singleton<Context>.Instance.MainQuest.FirstQuestID))
                        {
                            items.Add(questItem);
                        }
                    }
                }
                else if (questItem.TotalCount == 0 ||
                    questItem.PlayCount < questItem.TotalCount ||
                    item.n_COUNT % 10 == 1)
                {
                    // A non-endless quest is listed when it has no limit, has plays left, or
                    // n_COUNT ends in 1. Example: 31 gives a limit of 3 that is ignored, while 30
                    // hides the quest after 3 plays.
                    items.Add(questItem);
                }
            }
            // An empty list for event quest types shows the overdue prompt, and Setup still runs
            // with the empty list.
            if (Singleton<Context>.Instance.MainQuest.QuestType != Veltetor.CSAGA.QuestType.Stage &&
                Singleton<Context>.Instance.MainQuest.QuestType != Veltetor.CSAGA.QuestType.Rescue &&
                items.Count == 0)
            {
                Singleton<ResourceManager>.Instance.CreatePrefabInstance(gameObject, "GameScene/Quest/EventOverduePrompt");
            }
            Setup(items);
            if (isEventQuestList && rankingInfo != null)
            {
                rankingInfo.Show();

            }
        }
    }
}
