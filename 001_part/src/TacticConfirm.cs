/*
 * Confirmation dialog for raising a tactics group by one level. RefreshInfo finds the highest
 * owned level in the group stored in the context and shows the next level's name, rank and up to
 * five materials. It enables the confirm button only when a next level exists, the rank is met and
 * every material suffices. The confirm sends TacticsEnable, and the reply refreshes the dialog,
 * plays an effect and a sound, and tells other screens to refresh.
 */
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using System.Collections;

public class TacticConfirm : MessageBox {

	public TextureLoader icon;
	public UILabel tacticName;
	public UILabel detail;
	public UILabel rank;
	public Item[] itemArray;
	public UIPanel panel;
	public FightResLoader fxLoader;
	public GameObject fxRoot;
	/// <summary>
	/// The ID sent by the confirm button; it is 0 once the group is at its top level.
	/// </summary>
	private int TacticId; 
	protected override void OnReady()
	{
		GameSystem.Service.OnTacticsEnable += HandleOnTacticsEnable;
		fxLoader.Preload("StrengthenFX");
		RefreshInfo();
		StartCoroutine(SetDirty());
	}

	void HandleOnTacticsEnable (int tacticsId)
	{
		RefreshInfo();
		if(fxRoot != null)
		{
			fxLoader.PlayFX("StrengthenFX", Vector3.zero, fxRoot);
		}
		Message.Send(MessageID.PlaySound, SoundID.POWERUP);
		Message.Send(MessageID.RefreshTactics);
	}

	void RefreshInfo()
	{
		bool isMax = true;
		int Lv = 0;
		Tactics oldTacics = null;
		// Levels start from 0, so with no owned tactic in the group the level looked for is 1 and
		// oldTacics stays null.
		foreach (Tactics tactics in ConstData.Tables.Tactics.Select(
			o => o.n_GROUP == Context.Instance.TacticsGroup))
		{
			if(GameSystem.Service.TacticsInfo.List.Contains(tactics.n_ID))
			{
				if(tactics.n_LV > Lv)
				{
					Lv = tactics.n_LV;
					oldTacics = tactics;
				}
			}
		}

		Tactics nextTactics = ConstData.Tables.Tactics.SelectFirst(
			o=>	o.n_GROUP == Context.Instance.TacticsGroup && o.n_LV == Lv + 1);
		// At the top level the highest owned level is shown instead. If the group has neither an
		// owned tactic nor a level 1 entry, nextTactics stays null and nothing is updated.
		if(nextTactics == null)
		{//最大給侮まで上げている
			nextTactics = oldTacics;
			isMax = true;
			TacticId = 0;
		}
		else
		{
			isMax = false;
			TacticId = nextTactics.n_ID;
		}

		if(nextTactics != null)
		{
			string name = string.Empty;
			string detailStr = string.Empty;
			TacticsText text = ConstData.Tables.TacticsText[nextTactics.n_ID];
			if (text != null)
			{
				name = text.s_NAME;
				detailStr = text.s_TEXT;
			}

			tacticName.text = name + " " + ConstData.GetSystemText(SystemTextID.SID_LV) + nextTactics.n_LV.ToString();
			detail.text = detailStr;
			icon.Load("ICON/" + nextTactics.s_ICON);
			rank.text = ConstData.GetSystemText(SystemTextID.SID_RANK) + " " + nextTactics.n_RANK.ToString();

			// 素材
			bool canLevelUp = true;

			// Exactly five slots are filled, so itemArray needs at least five entries; slots
			// beyond the material array are cleared.
			for (int i = 0; i < 5; ++i)
			{
				Item item = itemArray[i];
				int itemID = 0;
		
				if (i < nextTactics.n_MATERIAL.Length)
					itemID = nextTactics.n_MATERIAL[i];
				
		
				if (itemID > 0)
				{
					item.ItemID = itemID;
					item.Count = -1;
					// n_COUNT is read at the same index, and only for slots that hold a material;
					// e.g. a need of 3 gives the format "3({0})".
					int itemCount = nextTactics.n_COUNT[i];
					item.CountFormat = itemCount.ToString() + "({0})";
					item.ApplyChange();
					
					// Any material short of its count disables the button, but the loop goes on so
					// every slot is still filled.
					if (itemCount > GameSystem.Service.ItemInfo.Count(item.ItemID))
					{
						canLevelUp = false;
					}
				}
				else
				{
					item.ItemID = 0;
					item.Count = -1;
					item.CountFormat = string.Empty;
					item.ApplyChange();
				}
			}
			// For example, a next level with rank 10 stays disabled for a player at level 9 even
			// with all materials on hand.
			bool buttonEnable = !isMax && nextTactics.n_RANK <= GameSystem.Service.PlayerInfo.LV && canLevelUp;
			SetButtonEnabled(0, buttonEnable);
		}
	}

	/// <summary>
	/// Marks the panel dirty ten times at 0.2-second intervals, which covers about two seconds
	/// after the dialog opens.
	/// </summary>
	IEnumerator SetDirty()
	{
		for(int i=0; i<10; i++)
		{
			panel.SetDirty();
			yield return new WaitForSeconds(0.2f);
		}
	}
	/// <summary>
	/// Button 0 is the confirm button; any other button closes the dialog.
	/// </summary>
	protected override void OnClickButton(int index)
	{
		if(index == 0)
		{
			GameSystem.Service.TacticsEnable(TacticId);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	protected override void OnDestroy()
	{
		if (GameSystem.IsAvailable)
		{
			GameSystem.Service.OnTacticsEnable -= HandleOnTacticsEnable;
		}
		base.OnDestroy();
	}

	/// <summary>
	/// Long-pressing a material slot opens its item info. OnLongPress1 to OnLongPress5 map to slots
	/// 0 to 4, and empty slots do nothing.
	/// </summary>
	public void OnLongPress1()
	{
		Item item = itemArray[0];
		if(item.ItemID > 0)
		{
			ItemInfo.Show(item.ItemID);
		}
	}
	
	public void OnLongPress2()
	{
		Item item = itemArray[1];
		if(item.ItemID > 0)
		{
			ItemInfo.Show(item.ItemID);
		}
	}
	
	public void OnLongPress3()
	{
		Item item = itemArray[2];
		if(item.ItemID > 0)
		{
			ItemInfo.Show(item.ItemID);
		}
	}
	
	public void OnLongPress4()
	{
		Item item = itemArray[3];
		if(item.ItemID > 0)
		{
			ItemInfo.Show(item.ItemID);
		}
	}
	
	public void OnLongPress5()
	{
		Item item = itemArray[4];
		if(item.ItemID > 0)
		{
			ItemInfo.Show(item.ItemID);
		}
	}
}
