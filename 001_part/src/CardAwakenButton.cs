/*
 * On click, stores its group in Context and opens the awaken confirm stage.
 */
using UnityEngine;

public class CardAwakenButton : MonoBehaviour
{
    public int group;

    void OnClick()
    {
        Singleton<Context>.Instance.AwakenGroup = group;
        Message.Send(MessageID.SwitchStage, StageID.CardAwakenConfirm);
    }
}
