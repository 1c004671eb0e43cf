/*
 * Fills one card-page list entry from its data item: the label gets the item's text ID and
 * redraws, and the stage switcher gets its stage ID.
 */
using UnityEngine;
using ConstData = Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Net;

public class CardPageItemRenderer : ItemRenderer<CardPageData>
{
    public SystemTextLabel label;
    public SwitchStage switchStage;

    protected override void ApplyChange(CardPageData data)
    {
        label.textId = data.TextID;
        label.ApplyChange();
        switchStage.stageId = data.StageID;
    }
}
