/*
 * Lists every owned card as CardData and routes picks. In single mode a pick is broadcast as
 * SelectItem with the card's serial value, and the page's own overridable listener looks the card
 * up and opens its info. In multiple mode a pick toggles the card in Context.Cards, then refreshes
 * the list.
 */
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA.Data;

public class CardListPage : Stage
{
    const int TEAM_SIZE = 5;

    public ItemList cardList;
    public bool multiple;

    protected override void Initialize()
    {
        List<CardData> cards = new List<CardData>();
        foreach (Card card in GameSystem.Service.CardInfo.List)
        {
            cards.Add(new CardData() { Origin = card, CardID = card.ID });
        }
        cardList.Setup(cards);
        Message.AddListener(MessageID.SelectItem, OnSelectItem, false);
        base.Initialize();
    }

    protected override void OnDestroy()
    {
        Message.RemoveListener(MessageID.SelectItem, OnSelectItem);
        base.OnDestroy();
    }

    public void Select(CardData card)
    {
        if (!multiple)
        {
            Message.Send(MessageID.SelectItem, card.Origin.Serial.Value);
            return;
        }
        List<Serial> cards = Singleton<Context>.Instance.Cards;
        // A second click unpicks; otherwise the card takes the first empty serial, or is appended
        // while fewer than five are held, and a full list leaves it out.
        if (!cards.Remove(card.Origin.Serial))
        {
            int empty = cards.FindIndex(delegate(Serial s) { return s.IsEmpty; });
            if (empty >= 0)
            {
                cards[empty] = card.Origin.Serial;
            }
            else if (cards.Count < TEAM_SIZE)
            {
                cards.Add(card.Origin.Serial);
            }
        }
        cardList.ForceRefresh();
        Message.Send(MessageID.SelectedChange);
    }

    protected virtual void OnSelectItem(IMessage msg)
    {
        Card card = GameSystem.Service.CardInfo[(long)msg.Data];
        CardInfo.Show(new CardData() { Origin = card, CardID = card.ID });
    }
}
