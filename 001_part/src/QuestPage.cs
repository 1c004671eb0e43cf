/*
 * Stage for the regular and extra quest maps. It combines a chapter map of QuestNode objects with
 * a PresetNavigator of overlay pages, chosen by the integer constants. Initialize registers
 * message handlers and preloads the map texture. When the texture is ready, OnPreloadComplete
 * fills the chapter navigator and completes initialization, and OnInitializeComplete picks the
 * first page from flags left in Context. A NextChapter message sets chapterNo and asks for a
 * refresh; OnChange then rebuilds the nodes and recenters on the focused one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;

/// <summary>
/// 主线任务
/// </summary>
public class QuestPage : Stage
{
    /// <summary>
    /// Page indices passed to questList.Next and compared with questList.current; other code sends
    /// them through ShowQuestView. EMPTY is the bare map with no overlay page.
    /// </summary>
    public const int EMPTY = 0;
    public const int SUB_QUEST = 1;
    public const int EVENT_LIST = 2;
    public const int EVENT_QUEST = 3;
    public const int SCHEDULED_QUEST = 4;
    public const int QUEST_PREPARE = 5;
    public const int SELECT_ONE = 6;
    public const int SELECT_SUPPORT = 7;
    public const int RANDOM_SUPPORT = 8;
    public const int RANKING_TOP10 = 9;
    public const int RANKING_SELF = 10;
    public const int RANKING_REWARD = 11;
    public const int POINT_REWARD = 12;

    public GameObject nodePrefab;
    public VirtualCardTeamView teamView;
    public PresetNavigator questList;
    public Navigator navigator;

    public TextureLoader background;

    public TextureLoader backgroundExtra;

    public GameObject backgorundExtraObj;

    public GameObject origin;

    public GameObject mask;

    public GameObject difficulty;

    public MapMover mover;

    /// <summary>
    /// Set only by OnNextChapter; OnChange does nothing while it is 0 or less.
    /// </summary>
    int chapterNo;
    /// <summary>
    /// The node matching the remembered main quest, or null. DelayRecenter compares against it to
    /// drop stale recenters.
    /// </summary>
    QuestNode focusNode;
    /// <summary>
    /// Texture path preloaded before setup; extra quests use a different map.
    /// </summary>
    string map = "BG/bg_map";
    List<QuestNode> nodes = new List<QuestNode>();

    protected override void Initialize()
    {
        Singleton<QuestManager>.Instance.SetupDifficulty();

        mask.SetActive(false);

        Menu.Show();
        questList.OnCurrentChange += OnQuestListCurrentChange;

        // Each listener and the OnCurrentChange handler added here is removed in OnDestroy.
        Message.AddListener(MessageID.ShowQuestView, OnShowQuestView);
        Message.AddListener(MessageID.NextChapter, OnNextChapter);
        Message.AddListener(MessageID.NextDifficulty, OnNextDifficulty);

        Message.AddListener(MessageID.ShowChallengeReward, OnShowChallengeReward);

        if (Singleton<Context>.Instance.QuestType == QuestType.Extra)
        {
            map = "BG/bg_map2";
            backgorundExtraObj.SetActive(true);
        }

        // Setup continues in OnPreloadComplete once the texture is loaded.
        Singleton<ResourceManager>.Instance.PreloadTexture(map, OnPreloadComplete);

        Singleton<ResourceManager>.Instance.CreatePrefabInstance(gameObject, "GameScene/Quest/RescueInfo");
    }

    protected override void OnDestroy()
    {
        Message.RemoveListener(MessageID.ShowQuestView, OnShowQuestView);
        Message.RemoveListener(MessageID.NextChapter, OnNextChapter);
        Message.RemoveListener(MessageID.NextDifficulty, OnNextDifficulty);
        Message.RemoveListener(MessageID.ShowChallengeReward, OnShowChallengeReward);
        questList.OnCurrentChange -= OnQuestListCurrentChange;
        base.OnDestroy();
    }
    #region initialize
    void OnPreloadComplete(IAsset<Texture2D> asset)
    {
        // The preload can finish after the stage is gone, so nothing is touched then.
        if (IsDestroyed)
        {
            return;
        }
        background.Load(map);
        SetupChapter();
        InitializeComplete();
    }

    protected override void OnInitializeComplete()
    {
        if (Singleton<Context>.Instance.TriggerQuestID > 0)
        {
            // A pending trigger quest is shown once as a prompt, then cleared so it isn't shown
            // again.
            MessageBoxContext msgbox = MessageBox.Show(ConstData.GetSubQuestName(Singleton<Context>.Instance.TriggerQuestID));
            msgbox.title = ConstData.GetSystemText(SystemTextID.TipPrompt);
            Singleton<Context>.Instance.TriggerQuestID = 0;
        }
        int next = EMPTY;
        if (Singleton<Context>.Instance.RestoreQuestEntrance)
        {
            var q = ConstData.Tables.QuestDesign[Singleton<Context>.Instance.QuestID];
            // On return from a quest other than Regular or Extra, its event page reopens unless
            // this rule applies: when n_COUNT is a positive multiple of 10 and PlayCount reaches
            // n_COUNT / 10, the page stays EMPTY. With n_COUNT 30, PlayCount 3 stays on the map
            // and PlayCount 2 reopens the list.
            if (q.n_QUEST_TYPE != QuestType.Regular && q.n_QUEST_TYPE != QuestType.Extra)
            {
                bool showlist = true;
                LimitedQuest stat = GameSystem.Service.QuestInfo.GetLimited(q.n_ID);
                if (stat != null && q.n_COUNT > 0 && q.n_COUNT % 10 == 0)
                {
                    if (stat.PlayCount >= q.n_COUNT / 10)
                    {
                        showlist = false;
                    }
                }

                if (showlist)
                {
                    next = Singleton<Context>.Instance.IsScheduledQuest ? SCHEDULED_QUEST : EVENT_QUEST;
                }
            }
            Singleton<Context>.Instance.RestoreQuestEntrance = false;   //重置
        }
        else if (Singleton<Context>.Instance.CachedFellow != null)
        {
            next = QUEST_PREPARE;
        }
        else if (Singleton<Context>.Instance.SwitchByNavigator)
        {
            next = EVENT_LIST;
        }
        // Every path ends here; EMPTY is passed when no flag asks for a page.
        questList.Next(next);
    }

    /// <summary>
    /// Fills the chapter navigator with the unlocked chapters in table order and points
    /// navigator.current at the last played quest's chapter. The index is read before the chapter
    /// is added, so it is a position in the filtered list: with chapters 1 to 3 unlocked and the
    /// last quest in chapter 2, current becomes 1. If that chapter is locked or unknown, current is
    /// left unchanged.
    /// </summary>
    void SetupChapter()
    {
        int lastQuest = Singleton<Context>.Instance.QuestCache.GetLastQuestID(Singleton<Context>.Instance.QuestType);
        QuestDesign q = ConstData.Tables.QuestDesign[lastQuest];
        int restore = (q != null) ? q.n_CHAPTER : 0;
        List<Chapter> all = Singleton<QuestManager>.Instance.ChaperList[Singleton<Context>.Instance.QuestType];
        List<Chapter> list = new List<Chapter>();
        foreach (var t in all)
        {
            // Each chapter needs at least one quest list; the first list's first quest decides
            // whether the chapter is unlocked.
            QuestDesign first = ConstData.Tables.QuestDesign[t.List[0].FirstQuestID];
            if (first.n_PRE_QUEST == 0 || GameSystem.Service.QuestInfo[first.n_PRE_QUEST].IsCleared)
            {
                if (t.No == restore) //restore last position
                {
                    navigator.current = list.Count;

                }
                list.Add(t);
            }
        }
        navigator.Setup(list);
    }

    protected override void OnChange()
    {
        if (chapterNo <= 0)
            return;

        focusNode = null;

        foreach (var t in nodes)
        {
            // Old nodes are destroyed before the new list is built, so nodes from earlier chapters
            // don't stay on the map.
            Destroy(t.gameObject);
        }

        if (Singleton<Context>.Instance.QuestType == QuestType.Extra)
        {
            difficulty.SetActive(true);
            backgroundExtra.Load(string.Format("UI/extra_stage_{0}",chapterNo));
        }

        nodes = new List<QuestNode>();
        Chapter chapter = Singleton<QuestManager>.Instance.GetChapter(chapterNo);
        // The cached quest for this chapter is turned into its main quest ID so it can be compared
        // with QuestList.MainQuestID. With no cache entry, or a design whose main quest is 0, the
        // chapter's first main quest is focused.
        int mainQuestID = Singleton<Context>.Instance.QuestCache.Get(Singleton<Context>.Instance.QuestType, chapterNo);
        if (mainQuestID > 0)
        {
            QuestDesign design = ConstData.Tables.QuestDesign[mainQuestID];
            if (design != null)
            {
                mainQuestID = design.n_MAIN_QUEST;
            }
        }
        if (mainQuestID == 0)
        {
            mainQuestID = chapter.FirstMainQuestID;
        }
        for (int i = 0; i < chapter.List.Count; i++)
        {
            QuestList questInfo = chapter.List[i];
            // Extra chapters mix difficulties, and only lists at the current difficulty get nodes.
            // Index counts only the kept nodes, so labels run 1, 2, 3 without gaps.
            if (Singleton<Context>.Instance.QuestType == QuestType.Extra && questInfo.Difficulty != Singleton<Context>.Instance.Difficulty)
            {
                continue;
            }
            QuestNode node = Singleton<UIManager>.Instance.AddChild(background.gameObject, nodePrefab).GetComponent<QuestNode>();
            node.Origin = origin;
            node.Index = nodes.Count;
            node.Data = questInfo;
            node.ApplyChange();
            nodes.Add(node);
            if (questInfo.MainQuestID == mainQuestID)
            {
                focusNode = node;
            }
        }

        // Recentering has to wait for the change to finish, so it runs as a coroutine.
        SafeStartCoroutine(DelayRecenter(focusNode));
    }

    /// <summary>
    /// Centers the map on a node once the stage stops changing; only Regular maps recenter. If a
    /// newer OnChange replaced focusNode while this waited, it stops so an older node can't win.
    /// </summary>
    IEnumerator DelayRecenter(QuestNode node)
    {
        if (Singleton<Context>.Instance.QuestType != QuestType.Regular || node == null)
            yield break;
        while (IsChanging)
        {
            yield return new WaitForEndOfFrame();
        }
        if (node != focusNode)
            yield break;
        // Turning the node's toggle on marks it as the selected node.
        node.GetComponent<UIToggle>().value = true;
        NGUITools.AddMissingComponent<UICenterOnChildLite>(node.gameObject).Recenter();
        mover.Init();
        //归位之后再移动
        mover.MoveTo(0f, -node.transform.localPosition.y);
    }

    public override void OnShowEnd()
    {
        // Showing the stage again recenters on the current focus node.
        SafeStartCoroutine(DelayRecenter(focusNode));
    }

    #endregion
    #region act
    /// <summary>
    /// The team view gets the chance to consume Back first. Otherwise each page returns to its
    /// parent. Sub-quest and event list go to the map, and event pages go to the event list.
    /// Prepare goes to sub-quest for Regular and Extra quests, otherwise to the event page. Ranking
    /// and reward pages go to the event page, and the bare map falls through to the base stage's
    /// back.
    /// </summary>
    protected override void OnBack()
    {
        if (teamView.Back())
            return;
        switch (questList.current)
        {
            case SUB_QUEST:
            case EVENT_LIST:
                questList.Next(EMPTY);
                break;
            case EVENT_QUEST:
            case SCHEDULED_QUEST:
                questList.Next(EVENT_LIST);
                break;
            case QUEST_PREPARE:
                {
                    if (Singleton<Context>.Instance.Quest.Type == QuestType.Regular || Singleton<Context>.Instance.Quest.Type == QuestType.Extra)
                    {
                        questList.Next(SUB_QUEST);
                    }
                    else
                    {
                        questList.Next(Singleton<Context>.Instance.IsScheduledQuest ? SCHEDULED_QUEST : EVENT_QUEST);
                    }
                }
                break;
            case RANKING_TOP10:
            case RANKING_SELF:
            case RANKING_REWARD:
            case POINT_REWARD:
                questList.Next(Singleton<Context>.Instance.IsScheduledQuest ? SCHEDULED_QUEST : EVENT_QUEST);
                break;
            default:
                base.OnBack();
                break;
        }
    }

    /// <summary>
    /// The team view gets Next first too. From the map or a sub-quest, Next opens the event list.
    /// On a scheduled quest it shows an info box, and each ranking or reward page switches to its
    /// partner; other pages do nothing.
    /// </summary>
    protected override void OnNext()
    {
        if (teamView.Next())
            return;
        switch (questList.current)
        {
            case EMPTY:
            case SUB_QUEST:
                questList.Next(EVENT_LIST);
                break;
            case SCHEDULED_QUEST:
                {
                    // Text and title depend on the main quest: infinite takes priority, then
                    // LimitedMulti, then the plain event text.
                    string message = ConstData.GetSystemText(Singleton<Context>.Instance.MainQuest.IsInfinity ? 
                       SystemTextID.TipEventQuestInfoMessageInf : 
                       Singleton<Context>.Instance.MainQuest.QuestType == QuestType.LimitedMulti ?
                       SystemTextID.TipEventQuestInfoMessageMultiInf :
                        SystemTextID.TipEventQuestInfoMessage
                    );
                    MessageBoxContext msgbox = MessageBox.Show("GameScene/Quest/EventQuestInfoMessageBox", message);
                    msgbox.title = ConstData.GetSystemText(Singleton<Context>.Instance.MainQuest.IsInfinity ? 
                        SystemTextID.EventQuestInfoTitleInf : 
                        Singleton<Context>.Instance.MainQuest.QuestType == QuestType.LimitedMulti ? 
                        SystemTextID.TipEventQuestInfoTitleInfMulti : SystemTextID.EventQuestInfoTitle
                    );
                    msgbox.pivot = UIWidget.Pivot.Left;
                }
                break;
            case RANKING_TOP10:
                // RankingTag is stored before switching, so it is already set when the next page
                // opens.
                Singleton<Context>.Instance.RankingTag = RankingListView.TAG.MyRanking;
                questList.Next(RANKING_SELF);
                break;
            case RANKING_SELF:
                Singleton<Context>.Instance.RankingTag = RankingListView.TAG.Top10;
                questList.Next(RANKING_TOP10);
                break;
            case RANKING_REWARD:
                questList.Next(POINT_REWARD);
                break;
            case POINT_REWARD:
                questList.Next(RANKING_REWARD);
                break;

        }
    }

    #endregion
    #region osp
    /// <summary>
    /// Runs on each page change. On the bare map it shows the chapter navigator with a static
    /// title. Any other page masks the map, hides the navigator and sets a dynamic title for that
    /// page; quest pages are titled with the main quest's first quest.
    /// </summary>
    void OnQuestListCurrentChange(PresetNavigator obj)
    {
        if (questList.current == EMPTY)
        {
            mask.SetActive(false);
            navigator.SetActive(true);
            titleFormat = TitleFormat.Static;
        }
        else
        {
            mask.SetActive(true);
            navigator.SetActive(false);
            titleFormat = TitleFormat.Dynamic;
            switch (questList.current)
            {
                case EVENT_LIST:
                    titleText = ConstData.GetSystemText(SystemTextID.NavigatorTitleEventQuest);
                    break;
                case SUB_QUEST:
                case EVENT_QUEST:
                case SCHEDULED_QUEST:
                    titleText = ConstData.GetQuestName(Singleton<Context>.Instance.MainQuest.FirstQuestID);
                    break;
                case QUEST_PREPARE:
                    titleText = ConstData.GetSystemText(SystemTextID.NavigatorTitleQuestPrepare);
                    break;
                case SELECT_ONE:
                    titleText = ConstData.GetSystemText(SystemTextID.NavigatorTitleFriendRescue);
                    break;
                case SELECT_SUPPORT:
                    titleText = ConstData.GetSystemText(SystemTextID.NavigatorTitleFriendSelect);
                    break;
                case RANDOM_SUPPORT:
                    titleText = ConstData.GetSystemText(SystemTextID.NavigatorTitleFriendRecommanded);
                    break;
                case RANKING_TOP10:
                    titleText = ConstData.GetSystemText(SystemTextID.QuestRankingReward);
                    break;
                case RANKING_SELF:
                    titleText = ConstData.GetSystemText(SystemTextID.QuestRankingMine);
                    break;
                case RANKING_REWARD:
                    titleText = ConstData.GetSystemText(SystemTextID.QuestPointReward);
                    break;
                case POINT_REWARD:
                    titleText = ConstData.GetSystemText(SystemTextID.QuestPointPrize);
                    break;
            }
        }
        UpdateHeadline();
    }

    void OnShowQuestView(IMessage msg)
    {
        // Message data is a page index and must be an int.
        questList.Next((int)msg.Data);
    }

    void OnNextChapter(IMessage msg)
    {
        // Message data is the chapter number; it is also stored in Context before the refresh is
        // requested.
        this.chapterNo = (int)msg.Data;
        Singleton<Context>.Instance.ChapterNo = chapterNo;
        ApplyChange();
    }

    void OnNextDifficulty()
    {
        // A difficulty switch requests the same refresh, since OnChange filters extra lists by
        // Context.Difficulty.
        ApplyChange();
    }

    void OnShowChallengeReward()
    {
        // Shows the challenge reward box with an empty message and a fixed title.
        MessageBoxContext msgbox = MessageBox.Show("GameScene/Challenge/ChallengeRewardMsg",string.Empty);
        msgbox.title = ConstData.GetSystemText(SystemTextID.QuestChallengeRewardTitle);
    }
    #endregion
}
