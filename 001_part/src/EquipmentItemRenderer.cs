/*
 * Draws an equipment piece as an item icon with a label: the item name when useDefaultFormat is
 * set or there is no Origin, else Hp/Atk/Rev such as 120/45/30. A click sends SelectItem unless
 * static, and a long press opens equipment info when enabled.
 */
using UnityEngine;
using Veltetor.CSAGA;

public class EquipmentItemRenderer : ItemRenderer<EquipmentData>
{
    public Icon icon;
    public UILabel label;
    public bool enableLongPress = true;
    public bool isStatic;
    public bool useDefaultFormat;

    protected override void ApplyChange(EquipmentData data)
    {
        icon.IconType = DropType.Item;
        icon.IconID = data.Origin != null ? data.Origin.ID : data.ItemID;
        icon.Count = 1;
        icon.ApplyChange();
        if (useDefaultFormat || data.Origin == null)
        {
            label.text = ConstData.GetItemName(icon.IconID);
        }
        else
        {
            label.text = string.Format("{0}/{1}/{2}", data.Origin.Hp, data.Origin.Atk, data.Origin.Rev);
        }
    }

    void OnClick()
    {
        if (!isStatic)
        {
            Message.Send(MessageID.SelectItem, data);
        }
    }

    void OnLongPress()
    {
        if (enableLongPress)
        {
            Message.Send(MessageID.ShowMessageBox, MessageBoxContext.Create("Common/EquipmentInfo3", data));
        }
    }
}
