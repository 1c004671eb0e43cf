/*
 * Shows an event as a speaker name and text lines, one line per click, sending EndEvent after the
 * last. A PlayEvent in the event player's scene before an EventPlayer exists stores the ID in
 * Context and switches to that stage, which sends PlayEvent again. An unknown event ends at once.
 */
using UnityEngine;
using Veltetor.CSAGA.ConstData;

public class EventPlayer3 : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel textLabel;

    private string[] lines;
    private int line;
    private bool isInitialized;

    public bool IsInitialized
    {
        get { return isInitialized; }
    }

    void Start()
    {
        Message.AddListener(MessageID.PlayEvent, OnPlayEvent);
        isInitialized = true;
    }

    void OnDestroy()
    {
        Message.RemoveListener(MessageID.PlayEvent, OnPlayEvent);
    }

    private void OnPlayEvent(IMessage msg)
    {
        if (StageManager.Instance.GetStage(StageID.EventPlayer).Scene == Application.loadedLevelName && FindObjectOfType<EventPlayer>() == null)
        {
            Context.Instance.InteractiveID = (int)msg.Data;
            Message.Send(MessageID.SwitchStage, StageID.EventPlayer);
            return;
        }
        EventShow show = EventUtils.CallEvent((int)msg.Data);
        if (show == null)
        {
            Message.Send(MessageID.EndEvent);
            return;
        }
        nameLabel.text = show.s_NAME;
        // The player's name fills format item {0} before the text is split on newlines.
        lines = string.Format(show.s_TEXT, GameSystem.Service.PlayerInfo.Name).Split('\n');
        line = 0;
        textLabel.text = lines[0];
        nameLabel.gameObject.SetActive(true);
        textLabel.gameObject.SetActive(true);
    }

    void OnClick()
    {
        if (lines == null)
        {
            return;
        }
        if (++line < lines.Length)
        {
            textLabel.text = lines[line];
            return;
        }
        // With lines cleared, later clicks do nothing until the next event.
        lines = null;
        nameLabel.gameObject.SetActive(false);
        textLabel.gameObject.SetActive(false);
        Message.Send(MessageID.EndEvent);
    }
}
