/*
 * Draws a card as an Icon, added if missing; a card without Origin shows as a manual icon of its
 * CardID with rarity 0.
 */
using UnityEngine;
using Veltetor.CSAGA;

public class CardBatchSelectPreviewItemRenderer : ItemRenderer<CardData>
{
    protected override void ApplyChange(CardData data)
    {
        Icon icon = NGUITools.AddMissingComponent<Icon>(gameObject);
        icon.IconType = data.Origin != null ? DropType.Card : DropType.ManualIcon;
        icon.IconID = data.CardID;
        icon.Rare = data.Origin != null ? data.Origin.Rare : 0;
        icon.ApplyChange();
    }
}
