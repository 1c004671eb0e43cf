/*
 * Adds one child label per card ID in Context.Cards, named Card0, Card1 and so on, showing the
 * card's name and rarity, e.g. "Name R5". A click then leaves the stage.
 */
using UnityEngine;
using Veltetor.CSAGA.Data;

public class GachaDrawAnimation : Stage
{
    protected override void Initialize()
    {
        for (int i = 0; i < Context.Instance.Cards.Count; i++)
        {
            Card card = GameSystem.Service.CardInfo[Context.Instance.Cards[i]];
            UILabel label = NGUITools.AddChild<UILabel>(gameObject);
            label.name = "Card" + i;
            label.text = ConstData.GetCardName(card.ID) + " R" + card.Rare;
        }
        base.Initialize();
    }

    void OnClick()
    {
        if (Context.Instance.IsTutorialComplete)
        {
            StageManager.Instance.Back();
        }
        else
        {
            // Before the tutorial is complete, the click instead plays the second tutorial event
            // in the event player stage.
            Context.Instance.InteractiveID = ConstData.Tables.TutorialEventID2;
            Message.Send(MessageID.SwitchStage, StageID.EventPlayer);
        }
    }
}
