/*
 * Hides the menu and plays the event whose interactive ID was left in Context, clearing it so it
 * plays once. When it ends, the stage goes back if the tutorial is done, else to the first gacha
 * until that is done, then marks the tutorial complete and goes home.
 */
using Veltetor.CSAGA;

public class EventPlayer : Stage
{
    protected override void Initialize()
    {
        Menu.Hide();
        Message.AddListener(MessageID.EndEvent, OnEndEvent);
        int id = Context.Instance.InteractiveID;
        Context.Instance.InteractiveID = 0;
        base.Initialize();
        if (id != 0)
        {
            Message.Send(MessageID.PlayEvent, id);
        }
    }

    protected override void OnDestroy()
    {
        Message.RemoveListener(MessageID.EndEvent, OnEndEvent);
        base.OnDestroy();
    }

    void OnEndEvent()
    {
        Message.RemoveListener(MessageID.EndEvent, OnEndEvent);
        if (Context.Instance.IsTutorialComplete)
        {
            StageManager.Instance.Back();
        }
        else if (!GameSystem.Service.PlayerInfo.IsFirstGachaDone)
        {
            Message.Send(MessageID.SwitchStage, StageID.FirstGacha);
        }
        else
        {
            Context.Instance.IsTutorialComplete = true;
            Message.Send(MessageID.SwitchStage, StageID.Home);
        }
    }
}
