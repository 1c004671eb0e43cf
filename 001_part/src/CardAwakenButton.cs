using UnityEngine;

// A button of the card info: opens the awaken page for the card on show (Context.Card) with its group
// (0 rare-up, n ability n, -1 luck).
public class CardAwakenButton : MonoBehaviour
{
    public int group;

    void OnClick()
    {
        Singleton<Context>.Instance.AwakenGroup = group;
        Message.Send(MessageID.SwitchStage, StageID.CardAwakenConfirm);
    }
}
