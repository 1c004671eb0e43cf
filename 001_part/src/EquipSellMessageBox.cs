/*
 * Sell confirmation for the selected equipment. OnReady sums each piece's n_EXP_GAIN from the Item
 * table, shows the total after the caption and lists the pieces read-only. OnSubmit sells the
 * selected serials.
 */
using UnityEngine;
using System.Collections.Generic;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

public class EquipSellMessageBox : SubmitWindow
{
	public ItemList itemList;
	public UILabel crystal;

	protected override void OnReady ()
	{
		var exp = 0;
		var list = new List<EquipmentData>();
		foreach (EquipmentData item in Singleton<Context>.Instance.Selections) {
			var equipment = GameSystem.Service.EquipmentInfo [item.Origin.Serial];
			var origin = ConstData.Tables.Item [equipment.ID];
			exp += origin.n_EXP_GAIN;
			list.Add(item);
		}
		crystal.text = string.Format("{0}+{1}",ConstData.GetSystemText(SystemTextID.cap_equipment_sell), exp);
		// With five or fewer pieces, the list moves 65 units down. The two-argument Vector3 sets z
		// to zero.
		if (list.Count <= 5) {
						itemList.transform.localPosition = new Vector3 (itemList.transform.localPosition.x, itemList.transform.localPosition.y - 65);
				}
		itemList.GetItemRendererFunc = GetItemRenderer;
		itemList.Setup(list);
	}

	private ItemRenderer GetItemRenderer(GameObject item) {
		var render = item.GetComponent<EquipmentItemRenderer>();
		render.isStatic = true;
		render.enableLongPress = false;
		render.useDefaultFormat = true;
		return render;
	}

    protected override bool OnSubmit()
    {
        GameSystem.Service.EquipmentSell(new List<long>(Singleton<Context>.Instance.SelectEquipment()));
        return true;
    }
}
