/*
 * Draws one awaken entry with its icon and level, grayed out when LV is 0. On click or long press
 * it stores the entry in Context.CardAwaken, which CardAwakenInfo reads, before opening the awaken
 * info box.
 */
using UnityEngine;

public class CardAwakenItemRenderer : ItemRenderer<CardAwakenData>
{
	public TextureLoader icon;
	public UILabel lv;

	protected override void ApplyChange(CardAwakenData data)
	{
		icon.Load("ICON/" + data.Origin.s_ICON);
		lv.text = ConstData.GetSystemText(SystemTextID.CardLV, data.LV);
		if (data.LV > 0)
		{
			icon.texture.color = Color.white;
		}
		else
		{
			icon.texture.color = Color.gray;
		}
	}

	void OnClick()
	{
		if (data == null)
		{
			return;
		}
		Singleton<Context>.Instance.CardAwaken = data;
		MessageBox.Show("Common/AwakenInfo", string.Empty);
	}

	void OnLongPress()
	{
		OnClick();
	}
}

public class CardAwakenData
{
	public Veltetor.CSAGA.ConstData.Awaken Origin;
	public int LV;
}
