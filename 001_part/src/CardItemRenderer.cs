/*
 * Labels a card with its name, computed level and rarity, and points its chosen tip at the card's
 * serial. A click passes the card to the enclosing CardListPage's Select.
 */
using Veltetor.CSAGA.Data;

public class CardItemRenderer : ItemRenderer<CardData>
{
    public UILabel label;
    public CardChosenTip chosenTip;

    protected override void ApplyChange(CardData data)
    {
        CardProperty property = data.Property;
        label.text = string.Format("{0} Lv{1} R{2}", ConstData.GetCardName(data.CardID), property.LV, data.Origin.Rare);
        chosenTip.Serial = data.Origin.Serial;
        chosenTip.ApplyChange();
    }

    void OnClick()
    {
        NGUITools.FindInParents<CardListPage>(gameObject).Select(data);
    }
}
