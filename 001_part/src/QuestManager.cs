/*
 * Groups quest design rows into chapters for each quest type, special quest lists keyed by main
 * quest and recall memory lists, then drives each quest from its start checks to the screen shown
 * when it ends. Setup must run first, because it creates the controller and the lookup tables and
 * registers the message and service handlers. A BeginQuest message checks card and equipment
 * space, then starts a card event, a PVP match or a normal quest, using the card serial and
 * interactive id that PrepareQuest stored. Service begin and end callbacks update Context and
 * switch stages, and the controller's end event is forwarded as an EndQuest message that reports
 * the result to the service.
 */
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Calc;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using UnityEngine;
using System.Collections.Generic;
using System;

public class QuestManager : Singleton<QuestManager>
{
    /// <summary>
    /// Holds only Regular and Extra keys, so GetChapter throws KeyNotFoundException for any other
    /// quest type or for an unknown chapter number.
    /// </summary>
    Dictionary<QuestType, Dictionary<int, Chapter>> chapters;
    /// <summary>
    /// Holds quest lists of every type other than Regular and Extra, keyed by main quest ID.
    /// </summary>
    Dictionary<int, QuestList> specials;

    QuestController controller;

    /// <summary>
    /// Set together with cardSerial by PrepareQuest and passed to CardEvent when the quest begins.
    /// </summary>
    int interactiveId;

    /// <summary>
    /// Each list holds chapters in the order of their first table row, and Setup then sorts the
    /// quest lists inside each chapter.
    /// </summary>
    public Dictionary<QuestType, List<Chapter>> ChaperList { get; private set; }
    public List<MemoryList> MemoryList { get; private set; }

    public QuestManager()
    {

    }

    public QuestInstance Current
    {
        get { return GameSystem.Service.QuestInfo.Current; }
    }

    public QuestController Controller
    {
        get { return controller; }
    }

    /// <summary>
    /// A non-empty serial sends OnBeginQuest to CardEvent and sends a failed quest back to the Card
    /// stage.
    /// </summary>
    Serial cardSerial = Serial.Empty;

    public bool IsTriggerViaCardEvent
    {
        get { return !cardSerial.IsEmpty; }
    }

    public QuestInstance Generate(int questId)
    {
        return Veltetor.CSAGA.Calc.Quest.Generate(questId, 0);
    }

    public void BeginTutorialQuest()
    {
        Context.Instance.QuestID = ConstData.Tables.TutorialQuestID;
        Message.Send(MessageID.BeginQuest);
    }

    public void PrepareQuest(QuestItemData quest)
    {
        Context.Instance.QuestID = quest.ID;
        // Clears any card serial left by an earlier card-triggered prepare, so the next begin
        // takes the PVP or normal path.
        PrepareQuest(Serial.Empty, 0);
    }

    public void PrepareQuest(Serial cardSerial, int interactiveId)
    {
        this.cardSerial = cardSerial;
        this.interactiveId = interactiveId;
    }

    public void PlayQuest()
    {
        var setting = Context.Instance.BattleSetting;
        if (setting.Auto)
        {
            GameSystem.Service.OnAutoBattleEnabled();
        }
        // The controller exists only after Setup, and its OnReady event calls Start as soon as
        // Prepare finishes.
        controller.Prepare(Current);
    }

    public Chapter GetChapter(int no)
    {
        return chapters[Context.Instance.QuestType][no];
    }

    public QuestList GetSpecial(int questId)
    {
        QuestList ret = null;
        // Returns null when questId is not the main quest ID of a special list, including every
        // Regular and Extra quest.
        if (specials.TryGetValue(questId, out ret))
        {
            return ret;
        }
        return null;
    }

    public void ShowQuestList()
    {
        var schedule = ConstData.Tables.EventSchedule[Context.Instance.EventScheduleID];
        // Uses the event list screen only when the scheduled event has points or a ranking.
        if (schedule != null && (schedule.n_POINT > 0 || schedule.n_RANKING > 0))
        {
            Message.Send(MessageID.SwitchStage, StageID.EventQuestList);
        }
        else
        {
            Message.Send(MessageID.SwitchStage, StageID.QuestList);
        }
    }

    public void Setup()
    {
        controller = new QuestController();
        controller.RegisterEventFactory(new QuestEventFactory());
        controller.OnReady += OnQuestControllerReady;
        controller.OnQuestEnd += OnQuestControllerEnd;

        chapters = new Dictionary<QuestType, Dictionary<int, Chapter>>();
        chapters[QuestType.Regular] = new Dictionary<int, Chapter>();
        chapters[QuestType.Extra] = new Dictionary<int, Chapter>();
        ChaperList = new Dictionary<QuestType, List<Chapter>>();
        ChaperList[QuestType.Regular] = new List<Chapter>();
        ChaperList[QuestType.Extra] = new List<Chapter>();

        MemoryList = new List<MemoryList>();

        specials = new Dictionary<int, QuestList>();

        // Holds Regular and Extra lists by main quest ID while the tables are read and is dropped
        // afterwards. Both types share it, so a main quest ID used by both joins the list created
        // first.
        var subMap = new Dictionary<int, QuestList>();
        foreach (var row in ConstData.Tables.QuestDesign.Select())
        {
            Chapter chapter = null;
            Dictionary<int, QuestList> group = null;
            if (row.n_QUEST_TYPE == QuestType.Regular || row.n_QUEST_TYPE == QuestType.Extra)
            {
                if (!chapters[row.n_QUEST_TYPE].TryGetValue(row.n_CHAPTER, out chapter))
                {
                    chapter = new Chapter();
                    chapter.No = row.n_CHAPTER;
                    chapter.Type = row.n_QUEST_TYPE;
                    chapters[row.n_QUEST_TYPE].Add(row.n_CHAPTER, chapter);
                    ChaperList[row.n_QUEST_TYPE].Add(chapter);
                }
                group = subMap;
            }
            else
            {
                group = specials;
            }
            QuestList list = null;
            // Only the first row of a main quest creates its list, so that row alone fixes the
            // type, difficulty and infinity flag, and later rows just append.
            if (!group.TryGetValue(row.n_MAIN_QUEST, out list))
            {
                list = new QuestList();
                list.MainQuestID = row.n_MAIN_QUEST;
                list.QuestType = row.n_QUEST_TYPE;
                list.Difficulty = row.n_DIFFICULTY;

                // A Special list that is not the PVP main quest and whose first row
                // has n_COUNT 0 becomes infinite.
                if (list.QuestType == QuestType.Special && list.MainQuestID != ConstData.Tables.PVPMainQuestID && row.n_COUNT == 0)
                {
                    list.IsInfinity = true;
                }

                group.Add(row.n_MAIN_QUEST, list);
                // The chapter is null for special rows, so only Regular and Extra lists join a
                // chapter.
                if (chapter != null)
                {
                    list.Chapter = chapter;
                    chapter.List.Add(list);
                }
            }
            list.List.Add(row);
        }

        var memoryListMap = new Dictionary<int, MemoryList>();
        // The recall value is tried as a Regular chapter number, then as an Extra one. Any other
        // value collects rows into a standalone list whose QuestID is the n_ID of its first row.
        foreach (var row in ConstData.Tables.Interactive.Select(o => o.n_RECALL != 0))
        {
            Chapter chapter;
            if (chapters[QuestType.Regular].TryGetValue(row.n_RECALL, out chapter))
            {
                chapter.MemoryList.Add(row);
            }
            else if (chapters[QuestType.Extra].TryGetValue(row.n_RECALL, out chapter))
            {
                chapter.MemoryList.Add(row);
            }
            else
            {
                MemoryList list;
                if (!memoryListMap.TryGetValue(row.n_RECALL, out list))
                {
                    list = new MemoryList();
                    list.QuestID = row.n_ID;
                    memoryListMap.Add(row.n_RECALL, list);
                    MemoryList.Add(list);
                }
                list.List.Add(row);
            }
        }

        // Sorting waits until every row is added. Sub quests are ordered by n_SUB_SORT, then lists
        // by the n_MAIN_SORT of their first quest. Special lists and memory lists keep table
        // order.
        foreach (var row in ChaperList)
        {
            foreach (var chapter in row.Value)
            {
                foreach (var list in chapter.List)
                {
                    list.List.Sort(CompareSubQuest);
                }
                chapter.List.Sort(CompareMainQuest);
            }
        }

        // These handlers depend on the controller and tables built above, so they are registered
        // last.
        Message.AddListener(MessageID.BeginQuest, OnBeginQuest, false);
        Message.AddListener(MessageID.EndQuest, OnEndQuest, false);
        GameSystem.Service.OnQuestBegin += OnQuestBegin;
        GameSystem.Service.OnQuestEnd += OnQuestEnd;
    }

    static int CompareMainQuest(QuestList lhs, QuestList rhs)
    {
        // Compares the design rows of each list's FirstQuestID.
        QuestDesign l = ConstData.Tables.QuestDesign[lhs.FirstQuestID];
        QuestDesign r = ConstData.Tables.QuestDesign[rhs.FirstQuestID];
        return l.n_MAIN_SORT.CompareTo(r.n_MAIN_SORT);
    }

    static int CompareSubQuest(QuestDesign lhs, QuestDesign rhs)
    {
        return lhs.n_SUB_SORT.CompareTo(rhs.n_SUB_SORT);
    }

    void OnDestroy()
    {
        if (controller != null)
        {
            // Setting the field to null lets a repeated destroy skip Dispose.
            controller.Dispose();
            controller = null;
        }
    }

    void OnQuestControllerReady(Veltetor.IQuest obj)
    {
        controller.Start();
    }

    void OnQuestControllerEnd(Veltetor.IQuestResult obj)
    {
        // OnEndQuest receives this result as message data and passes it to the service.
        Message.Send(MessageID.EndQuest, obj);
    }

    public bool CheckEquipmentSpace(int min)
    {
        int freeCount = 0;
        // Counts equipment pieces whose CardSerial is empty, that is, pieces not attached to a
        // card.
        foreach (var current in GameSystem.Service.EquipmentInfo.List)
        {
            if (current.CardSerial.IsEmpty)
            {
                ++freeCount;
            }
        }
        var space = ConstData.Tables.Player[GameSystem.Service.PlayerInfo.LV].n_EQUIP_SPACE;
        // For example, with space 100, 98 unattached pieces and min 3, 101 exceeds 100, so the
        // check fails, shows MESSAGE113, and the box callback moves the player to the Others
        // stage.
        if (freeCount + min > space)
        {
            var message = ConstData.GetSystemText(SystemTextID.MESSAGE113, freeCount, space);
            var box = MessageBox.Show(message);
            box.callback = o =>
            {
                Message.Send(MessageID.SwitchStage, StageID.Others);
            };
            return false;
        }
        return true;
    }

    void OnBeginQuest()
    {
        var shop = Singleton<ShopManager>.Instance;
        // The card check runs first, and either failed check stops the quest from starting.
        if (!shop.CheckCardSpace(0))
        {
            return;
        }

        if (!CheckEquipmentSpace(0))
        {
            return;
        }

        if (!cardSerial.IsEmpty)
        {
            GameSystem.Service.CardEvent(cardSerial, interactiveId);
        }
        else
        {
            var members = GameSystem.Service.TeamInfo[Context.Instance.TeamIndex].Members;
            // The PVP call needs all four conditions, and a PVP quest that misses any of them
            // starts through the normal BeginQuest call.
            if (Context.Instance.QuestID == ConstData.Tables.PVPQuestID && 
                Context.Instance.PVPWaves != null &&
                Context.Instance.PVPWaves.IsSelf == false &&
                Context.Instance.PVPPlayer != null)
            {
                GameSystem.Service.PVPBegin(members, Context.Instance.PVPPlayer.Origin.Ticket);
            }
            else
            {
                // The rescue option is passed negated, and the shared quest serial is used when
                // one exists, otherwise 0.
                GameSystem.Service.BeginQuest(Context.Instance.QuestID, members, !Context.Instance.Option[OptionID.Rescue], Context.Instance.Quest != null && Context.Instance.Quest.SharedQuest != null ? Context.Instance.Quest.SharedQuest.Serial : 0, null);
            }
        }
    }

    void OnEndQuest(IMessage msg)
    {
        // Null data means no result arrived, so the service ends the quest without a settlement.
        if (msg.Data == null)
        {
            GameSystem.Service.EndQuest();
        }
        else
        {
            var settlement = (Veltetor.IQuestResult)msg.Data;
            GameSystem.Service.EndQuest(settlement, Context.Instance.FightPowerList);
        }
    }

    void OnQuestBegin(QuestInstance quest)
    {
        // Records the started quest as the last one for its type and chapter, and turns auto
        // battle on only if this quest ID is in the auto cache.
        Context.Instance.QuestID = quest.QuestID;
        var design = ConstData.Tables.QuestDesign[quest.QuestID];
        Context.Instance.QuestCache.Set(design.n_QUEST_TYPE, design.n_CHAPTER, quest.QuestID);
        Context.Instance.BattleSetting.Auto = Context.Instance.AutoCache.Value.Contains(quest.QuestID);
        Message.Send(MessageID.SwitchStage, StageID.QuestStage);
    }

    void OnQuestEnd(Veltetor.CSAGA.QuestSettlement settlement)
    {
        // Stored before the stage switch so that the next stage can read it.
        Context.Instance.TriggerQuestID = settlement.TriggerQuestID;
        if (settlement.IsSucc)
        {
            Message.Send(MessageID.SwitchStage, StageID.QuestSettlement);
        }
        else
        {
            // A failed quest returns to where it began: the PVP screen, where a running simulation
            // is marked complete, or the Card screen for card-triggered quests, or the quest
            // screen.
            if (Context.Instance.QuestID == ConstData.Tables.PVPQuestID)
            {
                if (Context.Instance.PVPWaves != null && Context.Instance.PVPWaves.IsSimulating)
                {
                    Context.Instance.PVPWaves.IsSimulateComplete = true;
                }
                Message.Send(MessageID.SwitchStage, StageID.PVP);
            }
            else if (IsTriggerViaCardEvent)
            {
                Message.Send(MessageID.SwitchStage, StageID.Card);
            }
            else
            {
                Message.Send(MessageID.SwitchStage, StageID.Quest);
            }
        }
    }

    public void SetupDifficulty()
    {
        // Restores the difficulty of the last Extra quest played. An unknown quest row leaves
        // Difficulty unchanged.
        if (Context.Instance.QuestType == QuestType.Extra)
        {
            var questId = Context.Instance.QuestCache.GetLastQuestID(QuestType.Extra);
            var row = ConstData.Tables.QuestDesign[questId];
            if (row != null)
            {
                Context.Instance.Difficulty = row.n_DIFFICULTY;
            }
        }
    }
}

/// <summary>
/// Holds one chapter's quest lists, sorted by main sort in Setup, and the Interactive rows whose
/// recall value equals the chapter number.
/// </summary>
public class Chapter
{
    public int No;
    public QuestType Type;
    public List<QuestList> List = new List<QuestList>();
    public List<Interactive> MemoryList = new List<Interactive>(); 

    public Chapter()
    {

    }

    public int FirstMainQuestID
    {
        get
        {
            // Returns 0 when the chapter has no quest lists.
            return List.Count > 0 ? List[0].MainQuestID : 0;
        }
    }
}
