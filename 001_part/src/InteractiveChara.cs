/*
 * Loads the picture of a card, chosen by CardSerial or else the context's origin card, and passes
 * event settings to an InteractiveLabel before redrawing it.
 */
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Calc;

public class InteractiveChara : UIBase
{
    public TextureLoader pic;
    public InteractiveLabel label;
    public int InteractiveID;
    public int EventID;
    public Veltetor.Serial CardSerial = Veltetor.Serial.Empty;

    protected override void OnChange()
    {
        var card = !CardSerial.IsEmpty
            ? GameSystem.Service.CardInfo[CardSerial]
            : Context.Instance.Card.Origin;

        pic.Load(ConstData.GetCardPicPath(card.ID));
        label.EventID = this.EventID;

        // With EventID set, InteractiveID is left unchanged because the label reads EventID first;
        // otherwise an explicit InteractiveID wins over one picked by CardEvent.Next for the card.
        if (EventID == 0)
        {
            if (InteractiveID != 0)
            {
                label.InteractiveID = InteractiveID;
            }
            else
            {
                label.InteractiveID = CardEvent.Next(CardEvent.Filter.Contact, card.ID, card.Kizuna, GameSystem.Service.CardInfo.IDs);
            }
        }

        label.ApplyChange();
    }
}
