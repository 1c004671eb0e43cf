/*
 * Renders one tactic row: a null constData shows a not-owned row with a placeholder icon, and
 * otherwise the row shows name, level and icon. A tap on an owned row with a next level stores
 * that level's group in the context, where TacticConfirm reads it, and opens that dialog. A long
 * press opens the TacticInfo box.
 */
using UnityEngine;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA;
public class TacticItemData
{
	public Tactics constData;
	/// <summary>
	/// ID of the next level's Tactics row; a value of 0 or less means this row opens no upgrade.
	/// </summary>
	public int nextID;
}
public class TacticItemRenderer : ItemRenderer<TacticItemData> 
{
	public TextureLoader iconLoader;
	public UISprite noIconSprite;
	public UILabel name;
	public UILabel lv;
	protected override void ApplyChange(TacticItemData data)
	{
		string tacticName = string.Empty;
		if(data.constData == null)
		{
			tacticName = ConstData.Tables.GetSystemText(SystemTextID.SID_NOT_OWN);
			lv.text = string.Empty;
			NGUITools.SetActive(noIconSprite.gameObject, true);
			NGUITools.SetActive(iconLoader.gameObject, false);
		}
		else
		{
			TacticsText text = ConstData.Tables.TacticsText[data.constData.n_ID];
			// A missing text row leaves the name empty, while the level and icon still show.
			if (text != null)
			{
				tacticName = text.s_NAME;
			}
			lv.text = ConstData.GetSystemText(SystemTextID.SID_LV) + data.constData.n_LV.ToString();
			NGUITools.SetActive(noIconSprite.gameObject, false);
			NGUITools.SetActive(iconLoader.gameObject, true);
			iconLoader.Load("ICON/" + data.constData.s_ICON);
		}
		name.text = tacticName;
	}

	void OnClick () 
	{
		if(data.constData != null && data.nextID > 0)
		{
			Tactics next = ConstData.Tables.Tactics[data.nextID];
			if(next != null)
			{
				Context.Instance.TacticsGroup = next.n_GROUP;
				MessageBoxContext context = MessageBox.ShowConfirmWindow("GameScene/Tactic/TacticConfirm", string.Empty, LevelUp);
				context.title = ConstData.Tables.GetSystemText(SystemTextID.SID_TACTICS_INTENSIFY);
			}
		}
	}

	void LevelUp(int res)
	{

	}

	void OnLongPress () 
	{
		if(data.constData != null)
			TacticInfo.Show(data.constData);
	}
}
