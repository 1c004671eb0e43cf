/*
 * Switches and stacks UI stages. StageManager reads the stage table into StageContext entries and
 * listens for SwitchStage and Back messages. It queues stage work as operations on one
 * LiveOperationQueue, so switches and append removals run one after another, and it keeps a
 * history of stage IDs for Back. Each context holds a stack of StageObject wrappers: appended
 * stages sit above the first one. StageObject shows and fades in its stage, and on destroy it
 * hands the front back to the object below.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Veltetor;
using Veltetor.CSAGA.ConstData;

public enum StageID
{
    None,
    Home,
    Card,
    CardEquipment,
    CardInfo,
    CardTeamMemberBatchSelect,
    CardTeamMemberSelect,
    Equipment,
    EventPlayer,
    EventQuestList,
    FirstGacha,
    FollowSupport,
    GachaDrawAnimation,
    Gallery,
    Gift,
    Item,
    Others,
    PVP,
    PointReward,
    Quest,
    QuestList,
    QuestSettlement,
    QuestStage,
    RandomShop,
    RandomSupport,
    RankingSelf,
    RankingTop10,
    SocialList,
    SocialMenu,
    QuestNavigator,
    CardTeam,
    CardAwakenConfirm,
    CommonShop,
    SocialShop,
    IAPShop,
    Trophy,
    RankingReward,
    Tactic,
    Faith,
    EpisodeReplay,
}

public enum HideType
{
    None,
    Hide,
}

[RequireComponent(typeof(UIWidget))]
public class StageObject : UIBase
{
    /// <summary>
    /// The Stage component on the child made from the prefab; it is null when no prefab was added
    /// or the prefab has no Stage.
    /// </summary>
    private Stage content;
    private bool isComplete;

    public StageContext Context { get; set; }

    public Stage stage
    {
        get { return content; }
    }

    public HideType HideType
    {
        get { return Context.HideType; }
    }

    public bool IsInitialized
    {
        // An object with no content counts as initialized.
        get { return content == null || content.IsInitialized; }
    }

    public bool IsComplete
    {
        get { return isComplete; }
    }

    public void AddStage(GameObject prefab)
    {
        GameObject go = UIManager.Instance.AddChild(gameObject, prefab);
        content = go.GetComponent<Stage>();
    }

    public void Show(bool smooth)
    {
        // ForceActive runs first, so a hidden or half-faded object is visible before the fade or
        // the show-end call.
        ForceActive();
        if (content != null)
        {
            content.UpdateHeadline();
        }
        if (!smooth)
        {
            OnShowEnd();
            return;
        }
        // A smooth show fades alpha from 0 to 1 over 0.2 seconds and marks the object complete
        // only when the fade finishes.
        TweenAlpha tween = TweenAlpha.Begin(gameObject, 0.2f, 1f);
        tween.from = 0f;
        EventDelegate.Add(tween.onFinished, OnShowEnd);
    }

    public void ForceActive()
    {
        gameObject.SetActive(true);
        GetComponent<UIWidget>().alpha = 1f;
    }

    private void OnShowEnd()
    {
        isComplete = true;
        if (content != null)
        {
            content.OnShowEnd();
        }
    }

    // An appended stage that goes by itself hands the front back to the one below it.
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Without a manager, as during teardown, there is nothing to hand back.
        StageManager manager = FindObjectOfType<StageManager>();
        if (manager == null)
        {
            return;
        }
        StageContext holder = manager.Current;
        // Acts only when this object is the one Peek returns, at least one other object lies below
        // it, and DestroyStage did not remove it by marking its content as managed.
        if (holder.Objs.Count < 2 || holder.Objs.Peek() != this || (content != null && content.IsManaged))
        {
            return;
        }
        holder.Objs.Pop();
        StageObject below = holder.Current;
        if (below == null)
        {
            return;
        }
        // The object below may have been hidden by HidePrev, so it is made active again.
        below.ForceActive();
        if (below.stage != null)
        {
            below.stage.UpdateHeadline();
            below.stage.GetBack();
        }
    }
}

public class SwitchStage : MonoBehaviour
{
    public StageID stageId;

    void OnClick()
    {
        Message.Send(MessageID.SwitchStage, stageId);
    }
}

public class StageManager : Singleton<StageManager>
{
    public class Row
    {
        public string s_ID;
        public string s_PARENT;
        public string s_SCENE;
        public string s_PREFAB;
        public int n_APPEND;
        public int n_TRANSITION;
        public int n_HIDE;
    }

    /// <summary>
    /// Holds the stage table entries by ID, the history of visited IDs for Back, and the one queue
    /// that orders all stage operations.
    /// </summary>
    private readonly Dictionary<StageID, StageContext> stages = new Dictionary<StageID, StageContext>();
    private readonly List<StageID> history = new List<StageID>();
    private readonly LiveOperationQueue queue = new LiveOperationQueue();
    /// <summary>
    /// Starts as StageContext.Empty before any stage is applied.
    /// </summary>
    private StageContext current = StageContext.Empty;

    public StageContext Current
    {
        get { return current; }
    }

    void Awake()
    {
        // A repeated ID replaces the earlier row. The n_APPEND and n_TRANSITION flags become true
        // when nonzero, and n_HIDE maps 0 to None and 1 to Hide.
        foreach (Row row in TableReader.Read<Row>(Path.Combine(Path.Combine(Application.streamingAssetsPath, "ConstData"), "StageTable.txt")))
        {
            StageContext context = new StageContext();
            context.ID = Parse(row.s_ID);
            context.Parent = Parse(row.s_PARENT);
            context.Scene = row.s_SCENE;
            context.Prefrab = row.s_PREFAB;
            context.IsAppend = row.n_APPEND != 0;
            context.UseTransition = row.n_TRANSITION != 0;
            context.HideType = (HideType)row.n_HIDE;
            stages[context.ID] = context;
        }
        Message.AddListener(MessageID.SwitchStage, OnSwitchStage);
        Message.AddListener(MessageID.Back, OnBack);
    }

    void OnDestroy()
    {
        Message.RemoveListener(MessageID.SwitchStage, OnSwitchStage);
        Message.RemoveListener(MessageID.Back, OnBack);
        // Clearing the queue stops the running operation and drops the waiting ones.
        queue.Clear();
    }

    // Unity's message after a scene has loaded.
    void OnLevelWasLoaded(int level)
    {
        Message.Send(MessageID.NextScene);
    }

    public bool IsAvailable(StageID id)
    {
        return stages.ContainsKey(id);
    }

    public StageContext GetStage(StageID id)
    {
        StageContext context;
        return stages.TryGetValue(id, out context) ? context : StageContext.Empty;
    }

    // A stage already in the history cuts the history after it; Home, the first page, begins it anew.
    public void ApplyStage(StageContext context)
    {
        current = context;
        // Example: with the history Home, Quest, QuestList, applying Quest cuts at index 1 and
        // gives Home, Quest. Applying Home leaves only Home, and an ID not yet in the history is
        // simply added.
        int index = context.ID == StageID.Home ? 0 : history.IndexOf(context.ID);
        if (index >= 0)
        {
            history.RemoveRange(index, history.Count - index);
        }
        history.Add(context.ID);
    }

    public void HidePrev(HideType type)
    {
        if (type != HideType.Hide)
        {
            return;
        }
        // Deactivates every object of the current context except its Current one.
        foreach (StageObject obj in current.Objs)
        {
            if (obj != current.Current)
            {
                obj.gameObject.SetActive(false);
            }
        }
    }

    public void DestroyStage(StageContext context)
    {
        foreach (StageObject obj in context.Objs)
        {
            if (obj.stage != null)
            {
                // IsManaged is set before Destroy, so the object's own destroy handling and
                // OnStageDestroy do not also remove it as an appended stage. Unity defers Destroy
                // to the end of the frame, while Objs is cleared at once.
                obj.stage.IsManaged = true;
            }
            Destroy(obj.gameObject);
        }
        context.Objs.Clear();
    }

    // An appended page that destroys its own object is removed as RemoveAppend removes it.
    public void OnStageDestroy(Stage stage)
    {
        // Requires an appended object to be present and the destroyed stage to be in front.
        if (current.Objs.Count > 1 && current.Current.stage == stage && !stage.IsManaged)
        {
            RemoveAppend();
        }
    }

    public void RemoveAppend()
    {
        ReplaceAppend(StageID.None);
    }

    public void RemoveAllAppend()
    {
        ReplaceAppend(StageID.None, 0f, true);
    }

    public void ReplaceAppend(StageID replace, float delay = 0f, bool removeAll = false)
    {
        // The removal is queued behind any pending stage work rather than run at once.
        queue.Enqueue(new RemoveAppendStageOperation { Replace = replace, Delay = delay, RemoveAll = removeAll });
    }

    // Leaves the stage in front: an appended one is removed, otherwise the stage before it comes back.
    public void Back()
    {
        if (current.Objs.Count > 1)
        {
            RemoveAppend();
        }
        else if (history.Count > 1)
        {
            // Example: the history Home, Quest, QuestList drops QuestList and switches to Quest;
            // with only one entry, Back does nothing.
            history.RemoveAt(history.Count - 1);
            Switch(history[history.Count - 1]);
        }
    }

    private void Switch(StageID id)
    {
        // current is captured when Switch is called, not when the operation runs.
        queue.Enqueue(new SwitchStagePrepareOperation { Current = current });
        queue.Enqueue(new SwitchStageOperation { StageID = id });
    }

    private void OnSwitchStage(IMessage msg)
    {
        Switch((StageID)msg.Data);
    }

    private void OnBack()
    {
        // The Back message is acted on only when the front object exists and has no Stage
        // component.
        StageObject front = current.Current;
        if (front != null && front.stage == null)
        {
            Back();
        }
    }

    private static StageID Parse(string name)
    {
        // A null or empty name maps to None; any other name goes through Enum.Parse, which throws
        // if no StageID member has that name.
        return string.IsNullOrEmpty(name) ? StageID.None : (StageID)Enum.Parse(typeof(StageID), name);
    }
}
