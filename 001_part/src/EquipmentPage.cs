/*
 * Lists owned equipment and gathers picks in Context.Selections, where each SelectItem message
 * toggles a piece in or out. Next, labelled as sell, opens the sell confirm window only when
 * something is picked. A replace event from the service rebuilds the list and clears the picks;
 * the handler is detached on destroy while the game system exists.
 */
using System.Collections.Generic;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;

public class EquipmentPage : Stage
{
    public ItemList itemList;

    protected override void Initialize()
    {
        nextButtonText = ConstData.GetSystemText(SystemTextID.BTN_CARD_SELL);
        Singleton<Context>.Instance.Selections.Clear();
        Message.AddListener(MessageID.SelectItem, OnSelectItem);
        GameSystem.Service.OnEquipmentReplace += Refresh;
        Refresh();
        base.Initialize();
    }

    protected override void OnDestroy()
    {
        Message.RemoveListener(MessageID.SelectItem, OnSelectItem);
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnEquipmentReplace -= Refresh;
        }
        base.OnDestroy();
    }

    void Refresh()
    {
        Singleton<Context>.Instance.Selections.Clear();
        List<EquipmentData> list = new List<EquipmentData>();
        foreach (Equipment item in GameSystem.Service.EquipmentInfo.List)
        {
            list.Add(new EquipmentData() { Origin = item, ItemID = item.ID, Type = ItemType.Equipment });
        }
        itemList.Setup(list);
    }

    void OnSelectItem(IMessage msg)
    {
        List<object> selections = Singleton<Context>.Instance.Selections;
        EquipmentData item = (EquipmentData)msg.Data;
        // EquipmentData does not override equality, so toggling works only when the same instance
        // from the list comes back.
        if (!selections.Remove(item))
        {
            selections.Add(item);
        }
    }

    protected override void OnNext()
    {
        if (Singleton<Context>.Instance.Selections.Count > 0)
        {
            MessageBox.ShowConfirmWindow("GameScene/Equipment/EquipSellMessageBox", string.Empty);
        }
    }
}
