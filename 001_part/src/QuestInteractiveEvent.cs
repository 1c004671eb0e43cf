/*
 * Quest event step that plays an interactive story event and finishes when that event ends. For a
 * cleared quest it is skipped: Prepare goes straight to the base and Start reports finish at once.
 * Otherwise Prepare registers for EndEvent and asks for the event to play. A coroutine then waits
 * for an initialized EventPlayer3 before calling base Prepare. OnEndEvent reports finish, and
 * Dispose drops the listener.
 */
using System.Collections;
using Veltetor;
using Veltetor.CSAGA;

/// <summary>
/// 交互剧情
/// </summary>
public class QuestInteractiveEvent : QuestEventBase
{
    private QuestInstance quest;
    private int round;
    private int interactiveId;
    private IQuestController controller;

    private EventPlayer3 eventPlayer;
    private bool skip;
    public QuestInteractiveEvent(QuestInstance quest, int round, int interactiveId)
    {
        this.quest = quest;
        this.round = round;
        this.interactiveId = interactiveId;

        // Decided once, at construction, from the quest's cleared flag.
        if (GameSystem.Service.QuestInfo[quest.QuestID].IsCleared)
        {
            skip = true;
        }
    }

    public override void Prepare(IQuestController controller)
    {
        UnityEngine.Debug.Log(string.Format("interacvie, {0} . Prepare()", interactiveId));
        if (skip)
        {
            base.Prepare(controller);
            return;
        }
        this.controller = controller;
        Message.AddListener(MessageID.EndEvent, OnEndEvent);
        Message.Send(MessageID.PlayEvent, interactiveId);
        // base.Prepare is called only after the event player is ready, rather than here.
        Coroutine.Start(WaitForEventPlayerReady());
    }
    public override void Dispose()
    {
        Message.RemoveListener(MessageID.EndEvent, OnEndEvent);
        base.Dispose();
    }
    public override void Start()
    {
        if (skip)
        {
            UnityEngine.Debug.Log(string.Format("interacvie, {0} . Skip", interactiveId));
            onFinish(true);
            return;
        }
        UnityEngine.Debug.Log(string.Format("interacvie, {0} . Start()", interactiveId));
    }

    private IEnumerator WaitForEventPlayerReady()
    {
        while (true)
        {
            // The found player is kept; the loop polls every 0.1 seconds until one exists and
            // reports IsInitialized, with no time limit.
            if (eventPlayer == null)
                eventPlayer = UnityEngine.Object.FindObjectOfType<EventPlayer3>();
            if (eventPlayer == null || eventPlayer.IsInitialized == false)
            {
                yield return new UnityEngine.WaitForSeconds(0.1f);
                continue;
            }
            break;
        }
        base.Prepare(controller);

    }

    private void OnEndEvent()
    {
        // Reports finish when the EndEvent message arrives; the listener stays registered until
        // Dispose.
        onFinish(true);
    }
}
