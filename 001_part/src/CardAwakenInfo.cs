/*
 * Fills a message box with the name, level and text of the awaken row held in Context.CardAwaken
 * and loads its icon from the ICON folder.
 */
using UnityEngine;

public class CardAwakenInfo : MessageBox
{
	public TextureLoader icon;
	
	protected override void OnReady()
	{
		CardAwakenData data = Singleton<Context>.Instance.CardAwaken;
		Veltetor.CSAGA.ConstData.AwakenText text = ConstData.Tables.AwakenText[data.Origin.n_ID];
		// At LV 0 the title shows the row's own n_LV plus an extra system text.
		if (data.LV == 0)
		{
			titleLabel.text = text.s_NAME + ConstData.GetSystemText(SystemTextID.CardLV, data.Origin.n_LV) +
					ConstData.GetSystemText(SystemTextID.Unagitable);
		}
		else
		{
			titleLabel.text = text.s_NAME + ConstData.GetSystemText(SystemTextID.CardLV, data.LV);
		}
		contentLabel.text = text.s_TEXT;
		icon.Load("ICON/" + data.Origin.s_ICON);
	}
}
