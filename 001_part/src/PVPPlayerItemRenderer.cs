/*
 * Shows one opponent's name, point label and boss card icon. Clicking stores this row's data as
 * the selected opponent and sends SelectPVPPlayer, which PVPPage turns into battle preparation.
 */
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;
using Veltetor.PropertyObj;
using UnityEngine;

public class PVPPlayerItemRenderer : ItemRenderer<PVPPlayerItemData>
{
    public UILabel playerName;
    public UILabel point;
    public UnitLoader icon;

    protected override void ApplyChange(PVPPlayerItemData data)
    {
        playerName.text = data.Origin.Name;
        // The displayed value is Point plus 1000 after the HEADER_LV text, e.g. a Point of 250
        // shows as 1250.
        point.text = ConstData.GetSystemText(SystemTextID.HEADER_LV) + (data.Origin.Point + 1000).ToString();
        icon.CardID = data.Origin.Boss.ID;
        icon.Rare = data.Origin.Boss.Rare;
        icon.ApplyChange();
    }

    private void OnClick()
    {
        Context.Instance.PVPPlayer = data;
        Message.Send(MessageID.SelectPVPPlayer);
    }
}
