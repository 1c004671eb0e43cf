/*
 * Draws one gift row in one of three modes, chosen by which GiftData field is set: trophy
 * progress, a held gift, or a point threshold reward. A long press shows the icon's details, and a
 * click claims a held gift once there is room for it.
 */
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA;
using UnityEngine;

public class GiftItemRenderer : ItemRenderer<GiftData>
{
	public Icon icon;
	public UILabel description;
	public UILabel progress;
	public UISprite getSprite;
	
	protected override void ApplyChange(GiftData data)
	{
		if(data.Trophy != null)
		{
			Veltetor.CSAGA.ConstData.Trophy trophy = ConstData.Tables.Trophy[data.Trophy.Current];
			// Shows "progress/target", where the target is the trophy's first effect value, e.g.
			// "3/10".
			progress.text = string.Format("{0}/{1}", data.Trophy.Progress, trophy.n_EFFECT[0]);
			description.text = ConstData.Tables.TrophyText[data.Trophy.Current].s_NAME;
			Drop drop = ConstData.Tables.Drop[trophy.n_BONUS_LINK];
			icon.IconType = drop.n_DROP_TYPE;
			icon.IconID = drop.n_DROP_ID;
			icon.Count	= drop.n_COUNT;
			icon.Rare = drop.n_RARE;
			// Drop luck is stored from zero, so the icon shows it plus one.
			icon.Luck = drop.n_LUCK + 1;
			icon.ApplyChange();
		}
		else if(data.Origin != null)
		{
			description.text = data.Origin.Description;
			icon.IconType = data.Origin.Type;
			icon.IconID   = data.Origin.Value2;
			if(data.Origin.Type == DropType.Card)
			{
				// A card's Value1 packs count, rarity and luck: 2345 gives count 2, rarity 3 and
				// luck 45 + 1 = 46.
				icon.Count = data.Origin.Value1 / 1000;
				icon.Rare = data.Origin.Value1 % 1000 / 100;
				icon.Luck = data.Origin.Value1 % 100 + 1;
			}
			else
			{
				icon.Count = data.Origin.Value1;
				icon.Rare = 0;
				icon.Luck = 0;
			}
			icon.ApplyChange();
		}
		else
		{
			// The threshold is the first effect value; the row is marked obtained once the event
			// ranking points reach it.
			int point = data.TrophyConstObj.n_EFFECT[0];
			progress.text = ConstData.GetSystemText(SystemTextID.COMMAND_NEED_POINT) + point.ToString();
			Drop drop = ConstData.Tables.Drop[data.TrophyConstObj.n_BONUS_LINK];
			if(drop != null)
			{
				icon.IconType = drop.n_DROP_TYPE;
				icon.IconID = drop.n_DROP_ID;
				icon.Count = drop.n_COUNT;
				icon.Rare = drop.n_RARE;
				icon.Luck = drop.n_LUCK + 1;
				icon.ApplyChange();
			}
			
			bool get = false;
			Ranking rank = GameSystem.Service.RankingInfo[Singleton<Context>.Instance.EventScheduleID];
			if(rank != null)
				get = point <= rank.Point;
			if(getSprite != null)
				NGUITools.SetActive(getSprite.gameObject, get);
		}
	}

	void Awake()
	{
		// Each row gets a LongPressDetector on Awake; OnLongPress opens the icon's info.
		gameObject.AddComponent<LongPressDetector>();
	}
	
	void OnLongPress()
	{
		icon.ShowInfo();
	}

	/// <summary>
	/// Only held gifts are claimable. A card needs one free card slot and equipment one free
	/// equipment slot, otherwise the click does nothing.
	/// </summary>
	void OnClick()
	{
		if(data.Origin != null)
		{
			switch(data.Origin.Type)
			{
			case DropType.Card:
				if(!Singleton<ShopManager>.Instance.CheckCardSpace(1)) return ;
				break ;
			case DropType.Item:
				if(ConstData.Tables.Item[data.Origin.Value2].n_TYPE == ItemType.Equipment &&	!Singleton<QuestManager>.Instance.CheckEquipmentSpace(1)) return ;
				break ;
			}
			// Records a single claim before the service request.
			Singleton<Context>.Instance.GiftClaimCount = 1;
			GameSystem.Service.GiftClaim(data.Origin.Serial);
		}
	}
}
