/*
 * A static publish-subscribe hub keyed by MessageID. AddListener registers an Action or an
 * Action<IMessage> under an ID, at the end of its list or, with HIERARCHY_TOP, at the front. Send
 * calls that ID's listeners in list order and wraps its data in one IMessage that all of them
 * share. RemoveListener drops the first registration of the same delegate.
 */
using System;
using System.Collections.Generic;

public interface IMessage
{
    object Data { get; }
}

public enum MessagePosition
{
    HIERARCHY_BOTTOM,
    HIERARCHY_TOP,
}

public enum MessageID
{
    AppendStage,
    Back,
    Next,
    NextScene,
    SwitchStage,
    SwitchTeam,
    SwitchTeamMember,
    Confirm,
    Continue,
    BattleAuto,
    BattleCancel,
    BattleFX,
    BattleSkillCheck,
    BattleSpeed,
    BattleState,
    BeginQuest,
    EndQuest,
    NextChapter,
    NextDifficulty,
    ShowQuestView,
    PlayQuestSettlement,
    SkipQuestSettlement,
    ShowChallengeReward,
    SwicthChallengeInfoEnd,
    PlayEvent,
    EndEvent,
    DownloadEnd,
    DownloadProgress,
    ChargeCrusadePoint,
    ChargeQuestCount,
    ChargeRescuePoint,
    ChargeTalkPoint,
    ExpandCardSpace,
    IAP,
    RandomShop,
    RandomShopExpand,
    RandomShopRefresh,
    Increase,
    SelectItem,
    SelectedChange,
    Sort,
    ChangePVPWaveCard,
    PVPHistroy,
    PVPSimulate,
    SelectPVPPlayer,
    SelectPVPSkill,
    SelectPVPWave,
    PlayMusic,
    PlaySound,
    MusicVolume,
    SoundVolume,
    RefreshTactics,
    ShowMessageBox,
}

public static class Message
{
    /// <summary>
    /// Wraps each registration, so two registrations of one delegate stay separate entries,
    /// compared by reference during Send.
    /// </summary>
    private class Listener
    {
        public Delegate Handler;
    }

    private class Data : IMessage
    {
        private object data;

        public Data(object data)
        {
            this.data = data;
        }

        object IMessage.Data
        {
            get { return data; }
        }
    }

    /// <summary>
    /// A list is created on the first AddListener for an ID and stays in the dictionary even when
    /// emptied.
    /// </summary>
    private static readonly Dictionary<MessageID, List<Listener>> listeners = new Dictionary<MessageID, List<Listener>>();

    public static void AddListener(MessageID id, Action handler, bool allowDuplicate = true)
    {
        Add(id, handler, allowDuplicate, false);
    }

    public static void AddListener(MessageID id, Action<IMessage> handler, bool allowDuplicate = true)
    {
        Add(id, handler, allowDuplicate, false);
    }

    public static void AddListener(MessageID id, Action<IMessage> handler, MessagePosition position)
    {
        Add(id, handler, true, position == MessagePosition.HIERARCHY_TOP);
    }

    public static void RemoveListener(MessageID id, Action handler)
    {
        Remove(id, handler);
    }

    public static void RemoveListener(MessageID id, Action<IMessage> handler)
    {
        Remove(id, handler);
    }

    public static void Send(MessageID id)
    {
        Send(id, null);
    }

    public static void Send(MessageID id, object data)
    {
        List<Listener> list;
        if (!listeners.TryGetValue(id, out list))
        {
            return;
        }
        IMessage message = new Data(data);
        // Iterates a copy so handlers may add or remove listeners during dispatch. Listeners
        // removed mid-dispatch are skipped by the Contains check, and ones added are first called
        // on the next Send.
        foreach (Listener listener in list.ToArray())
        {
            if (!list.Contains(listener))
            {
                continue;
            }
            // A handler that is not an Action is taken to be an Action<IMessage>, the only other
            // type the public overloads pass in.
            Action action = listener.Handler as Action;
            if (action != null)
            {
                action();
            }
            else
            {
                ((Action<IMessage>)listener.Handler)(message);
            }
        }
    }

    private static void Add(MessageID id, Delegate handler, bool allowDuplicate, bool top)
    {
        List<Listener> list;
        if (!listeners.TryGetValue(id, out list))
        {
            list = new List<Listener>();
            listeners[id] = list;
        }
        // Duplicates are refused only on request. Delegate equality means the same method on the
        // same target, so one instance's handler registers once while another instance's can still
        // join.
        if (!allowDuplicate && list.Exists(delegate(Listener l) { return Equals(l.Handler, handler); }))
        {
            return;
        }
        Listener listener = new Listener();
        listener.Handler = handler;
        if (top)
        {
            // The latest top registration runs before earlier ones.
            list.Insert(0, listener);
        }
        else
        {
            list.Add(listener);
        }
    }

    private static void Remove(MessageID id, Delegate handler)
    {
        List<Listener> list;
        if (listeners.TryGetValue(id, out list))
        {
            // Removes only the first match, so a handler added twice must be removed twice.
            int index = list.FindIndex(delegate(Listener l) { return Equals(l.Handler, handler); });
            if (index >= 0)
            {
                list.RemoveAt(index);
            }
        }
    }
}
