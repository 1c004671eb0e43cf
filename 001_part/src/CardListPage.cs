// A page that lists the player's cards; the card chosen in the list (MessageID.SelectItem) reaches OnSelectItem.
public abstract class CardListPage : Stage
{
    protected virtual void OnSelectItem(IMessage msg)
    {
    }
}
