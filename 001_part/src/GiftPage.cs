/*
 * Builds the gift, trophy and reward screens on one list pattern. GiftPageBase instantiates the
 * GiftList prefab, replaces any previous list, applies an optional row prefab and only then calls
 * the subclass's Setup. Setup fills the rows with GiftData from trophies the service returns,
 * gifts held, or point trophies of the current event. RankingReward instead groups ranking
 * trophies by rank and adds one renderer per group to a table.
 */
using System.Collections.Generic;
using UnityEngine;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;

/// <summary>
/// Each instance here sets just one field; GiftItemRenderer checks Trophy first, then Origin, else
/// TrophyConstObj.
/// </summary>
public class GiftData
{
	public Veltetor.CSAGA.Data.Gift Origin;
	public Veltetor.CSAGA.Data.Trophy Trophy;
	public Veltetor.CSAGA.ConstData.Trophy TrophyConstObj;
}

public abstract class GiftPageBase : Stage
{
	public GiftList itemList;
	public GameObject itemPrefab;

	protected abstract string NextButtonText { get; }

	protected abstract void Setup();

	protected override void Initialize()
	{
		nextButtonText = NextButtonText;
		Rebuild();
		base.Initialize();
	}

	/// <summary>
	/// Each call loads a fresh list; the old one is destroyed in OnCreateComplete.
	/// </summary>
	protected void Rebuild()
	{
		Singleton<ResourceManager>.Instance.CreatePrefabInstance(gameObject, "GameScene/Gift/GiftList", OnCreateComplete);
	}

	void OnCreateComplete(GameObject obj)
	{
		if(itemList != null) Destroy(itemList.gameObject);
		itemList = obj.GetComponent<GiftList>();

		if(itemPrefab != null)
		{
			itemList.prefab = itemPrefab;
		}
		
		// Setup writes to itemList, so it may run only after the new list exists.
		Setup();
	}
}

public class TrophyPage : GiftPageBase
{
	protected override string NextButtonText { get { return ConstData.GetSystemText(SystemTextID.COMMAND_GIFT); } }

	protected override void Initialize()
	{
		// Subscribed before base.Initialize, because Setup only requests the trophy list and the
		// rows are built when OnTrophyList fires.
		GameSystem.Service.OnTrophyList += OnTrophyList;
		base.Initialize();
	}

	protected override void OnDestroy()
	{
		if(GameSystem.IsAvailable)
		{
			GameSystem.Service.OnTrophyList -= OnTrophyList;
		}
		base.OnDestroy();
	}

	protected override void OnNext()
	{
		Message.Send(MessageID.SwitchStage, StageID.Gift);
	}

	protected override void Setup()
	{
		GameSystem.Service.TrophyList();
	}

	void OnTrophyList()
	{
		var giftList = new List<GiftData>(GameSystem.Service.TrophyInfo.List.Count);
		foreach(var trophy in GameSystem.Service.TrophyInfo.List)
		{
			GiftData d = new GiftData() { Trophy = trophy.Value };
			giftList.Add(d);
		}
		// Trophies are ordered by Group ascending.
		giftList.Sort(Compare);
		itemList.Setup<GiftData>(giftList);
	}

	static int Compare(GiftData lhs, GiftData rhs)
	{
		return lhs.Trophy.Group.CompareTo(rhs.Trophy.Group);
	}
}

// The gift box: the gifts held, each claimed by a tap on its row.
public class GiftPage : GiftPageBase
{
	protected override string NextButtonText { get { return string.Empty; } }

	protected override void Initialize()
	{
		GameSystem.Service.OnGiftClaim += OnGiftClaim;
		base.Initialize();
	}

	protected override void OnDestroy()
	{
		if(GameSystem.IsAvailable)
		{
			GameSystem.Service.OnGiftClaim -= OnGiftClaim;
		}
		base.OnDestroy();
	}

	protected override void Setup()
	{
		List<GiftData> list = new List<GiftData>();
		foreach(Veltetor.CSAGA.Data.Gift gift in GameSystem.Service.GiftInfo.List)
		{
			list.Add(new GiftData() { Origin = gift });
		}
		itemList.Setup<GiftData>(list);
	}

	/// <summary>
	/// Shows the rewards just claimed, then rebuilds the rows from the gift info.
	/// </summary>
	void OnGiftClaim(List<Veltetor.CSAGA.Reward> list)
	{
		QuestDrop.Show(list);
		Setup();
	}
}

public class RankScoreReward : GiftPageBase
{
	protected override string NextButtonText { get { return ConstData.GetSystemText(SystemTextID.COMMAND_TOTAL); } }

	protected override void Setup()
	{
		int eventId = Singleton<Context>.Instance.EventScheduleID;
		Veltetor.CSAGA.ConstData.EventSchedule schedule = ConstData.Tables.EventSchedule[eventId];
		if(schedule != null)
		{
			List<GiftData> list = new List<GiftData>();
			// Takes trophies whose set matches the event's point set and sorts them by threshold
			// ascending, e.g. 100, 500, 1000. Without a schedule the list is left empty.
			foreach(Veltetor.CSAGA.ConstData.Trophy trophy in ConstData.Tables.Trophy.Select((Veltetor.CSAGA.ConstData.Trophy o) => { return (int)o.n_IDSET == schedule.n_POINT; }))
				list.Add(new GiftData() { TrophyConstObj = trophy });
			list.Sort(Compare);
			itemList.Setup(list);
		}
	}

	static int Compare(GiftData lhs, GiftData rhs)
	{
		return lhs.TrophyConstObj.n_EFFECT[0].CompareTo(rhs.TrophyConstObj.n_EFFECT[0]);
	}

	protected override void OnNext()
	{
		Message.Send(MessageID.Back);
	}
}

public class RankingReward : Stage
{
	public UITable table;
	public GameObject itemPrefab;
	public UIScrollView scrollView;
	
	protected override void Initialize()
	{
		nextButtonText = ConstData.GetSystemText(SystemTextID.COMMAND_TOTAL_RANK);
		
		int eventId = Singleton<Context>.Instance.EventScheduleID;
		Veltetor.CSAGA.ConstData.EventSchedule schedule = ConstData.Tables.EventSchedule[eventId];
		if(schedule != null)
		{
			Dictionary<int, RankingGroupData> dic = new Dictionary<int, RankingGroupData>();
			foreach(Veltetor.CSAGA.ConstData.Trophy trophy in ConstData.Tables.Trophy.Select((Veltetor.CSAGA.ConstData.Trophy o) => { return (int)o.n_IDSET == schedule.n_RANKING; }))
			{
				// Trophies sharing the first effect value form one group: the first supplies the
				// second effect value and starts the bonus list, later ones only append bonuses,
				// e.g. three trophies in group 1 become one row with three bonuses.
				int group = trophy.n_EFFECT[0];					
				if(dic.ContainsKey(group))
				{
					RankingGroupData d = dic[group];
					d.bonusList.Add(trophy.n_BONUS_LINK);
				}
				else
				{
					RankingGroupData data = new RankingGroupData(group, trophy.n_EFFECT[1], new List<int>(){trophy.n_BONUS_LINK});
					dic.Add(group, data);
				}
			}
		
			// Row order follows Dictionary enumeration, which .NET does not define.
			foreach(RankingGroupData itemData in dic.Values)
			{
				RankingGroupRenderer item = NGUITools.AddChild(table.gameObject, itemPrefab).GetComponent<RankingGroupRenderer>();
				item.Init(itemData);
				item.GetComponent<UIDragScrollView>().scrollView = scrollView;
			}
		}

		// Runs even when there is no schedule and no rows.
		table.Reposition();
		
		base.Initialize();
	}

	protected override void OnNext()
	{
		Message.Send(MessageID.SwitchStage, StageID.PointReward);
		base.OnNext();
	}

}
