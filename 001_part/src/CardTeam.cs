/*
 * Drives the team screen: one entry per saved team feeds both the navigator and the indicator, and
 * moving the navigator selects that team. The chosen team's index sits in the shared Context,
 * along with the member slot being edited. Stat totals, the luck drop bonus and both skill panels
 * are recomputed whenever the team, its data or equipment changes. Picking a member or pressing
 * next hands over to the member select stages through Context. Listeners added in Initialize are
 * removed in OnDestroy, which also applies the pending team changes.
 */
using System.Collections.Generic;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.ConstData;
using UnityEngine;

/// <summary>
/// カードチームステージ
/// </summary>
public class CardTeam : Stage
{
	/// <summary>
	/// When true, UpdateProperty writes the hp, atk and rev totals; when false those labels are
	/// left untouched.
	/// </summary>
	public bool subTotal = false;
	public UILabel hp;
	public UILabel atk;
	public UILabel rev;
	/// <summary>
	/// Optional: when null, the luck drop bonus is not computed at all.
	/// </summary>
	public UILabel dropRate;
	public CardSkill leaderSkill;
	/// <summary>
	/// 副隊長のカードスキル
	/// </summary>
	public CardSkill subSkill;
	/// <summary>
	/// チーム切替
	/// </summary>
	public Navigator navigator;
	/// <summary>
	/// Uses the same provider as the navigator, so its slot count equals the number of teams.
	/// </summary>
	public ItemList indicator;
	
	/// <summary>
	/// チームデータプロバイダ
	/// </summary>
	IItemDataProvider<CardTeamData> provider;
	
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize()
	{
		// One CardTeamData per team, holding only its index, so provider position i maps to team
		// i.
		nextButtonText = ConstData.GetSystemText(SystemTextID.COMMAND_SELECT_TEAM);
		int count = GameSystem.Service.TeamInfo.Count;
		List<CardTeamData> dataList = new List<CardTeamData>(count);
		for(int i = 0; i < count; ++i)
			dataList.Add(new CardTeamData(){ Index = i });
		provider = ListItemDataProvider<CardTeamData>.Create(dataList);
		navigator.OnCurrentChange += OnNavigatorCurrentChange;
		// The start position is set before Setup so the navigator opens on the team the service
		// has selected.
		navigator.current = GameSystem.Service.TeamInfo.Selection;
		navigator.Setup(provider);
		
		indicator.viewCount = count;
		indicator.Setup(provider);
		
		Message.AddListener(MessageID.SwitchTeamMember,	OnSwitchTeamMember,	MessagePosition.HIERARCHY_TOP);
		Message.AddListener(MessageID.SelectItem, 		OnSelectItem, 		MessagePosition.HIERARCHY_TOP);
		GameSystem.Service.TeamInfo.OnChange += OnTeamInfoChange;
		GameSystem.Service.OnEquipmentReplace += OnEquipmentReplace;
		Coroutine.DelayInvoke(base.Initialize);
	}
	
	void OnEquipmentReplace()
	{
		UpdateProperty();
	}
	
	/// <summary>
	/// 次へボタンクリック
	/// </summary>
	protected override void OnNext()
	{
		// The batch select stage gets a copy of the current team's member serials, so edits there
		// do not touch the live team until confirmed.
		Singleton<Context>.Instance.Cards = new List<Veltetor.Serial>(GameSystem.Service.TeamInfo[Singleton<Context>.Instance.TeamIndex].Members);
		Message.Send(MessageID.SwitchStage, StageID.CardTeamMemberBatchSelect);
	}
	
	/// <summary>
	/// 破棄
	/// </summary>
	protected override void OnDestroy()
	{
		Message.RemoveListener(MessageID.SwitchTeamMember,	OnSwitchTeamMember);
		Message.RemoveListener(MessageID.SelectItem, 	OnSelectItem);
		
		if(GameSystem.IsAvailable)
		{
			GameSystem.Service.OnEquipmentReplace -= OnEquipmentReplace;
			GameSystem.Service.TeamInfo.OnChange -= OnTeamInfoChange;
			// Commits team edits made on this screen, but only while GameSystem is still
			// available.
			GameSystem.Service.TeamInfo.ApplyChange();
		}
		base.OnDestroy();
	}
	
	/// <summary>
	/// チーム情報変更
	/// </summary>
	void OnTeamInfoChange()
	{
		// Refreshes only the renderer of the team on screen, then the totals and skills.
		navigator.GetRelativeItemRenderer(navigator.Current).ApplyChange();
		UpdateProperty();
	}
	
	/// <summary>
	/// 切り替え
	/// </summary>
	void OnSwitchTeamMember(IMessage msg)
	{
		// The message payload is the member slot index, which the member select stage reads back
		// from Context.
		Singleton<Context>.Instance.TeamMemberIndex = (int)msg.Data;
		Message.Send(MessageID.SwitchStage, StageID.CardTeamMemberSelect);
	}
	
	void OnSelectItem(IMessage msg)
	{
		// Only a long card serial is acted on; it replaces slot TeamMemberIndex of team TeamIndex.
		if(msg.Data is long)
			GameSystem.Service.TeamUpdate(Singleton<Context>.Instance.TeamIndex, Singleton<Context>.Instance.TeamMemberIndex, (long)msg.Data);
	}
	
	void OnNavigatorCurrentChange(Navigator navigator)
	{
		// Maps the navigator position to a team index through the provider, updates Context before
		// UpdateProperty reads it, then tells the service and the rest of the UI.
		CardTeamData data = provider[navigator.Current];
		Singleton<Context>.Instance.TeamIndex = data.Index;
		UpdateProperty();
		GameSystem.Service.TeamSelect(data.Index);
		Message.Send(MessageID.SwitchTeam);
	}
	
	/// <summary>
	/// 属性一覧更新
	/// </summary>
	void UpdateProperty()
	{
		Team team = GameSystem.Service.TeamInfo[Singleton<Context>.Instance.TeamIndex];
		if(subTotal)
		{
			int total_hp = 0, total_atk = 0, total_rev = 0;
			foreach(long serial in team.Members)
			{
				// A serial of 0 is an empty slot and adds nothing. Each card counts its own stats
				// plus its selected equipment, e.g. HP 1000 and 1200 give 2200.
				if(0 == serial) continue ;
				Card card = GameSystem.Service.CardInfo[serial];
				CardProperty property = card.Calc();
				property.Append(card.SelectEquipment());
				total_hp += property.HP;
				total_atk += property.Atk;
				total_rev += property.Rev;
			}
			
			hp.text = total_hp.ToString();
			atk.text = total_atk.ToString();
			rev.text = total_rev.ToString();
		}

		if(dropRate != null)
		{
			int luckDropRate = 0;
			// Only the first two slots, leader and sub-leader, add luck drop, e.g. 5 and 3 show
			// "+8%"; a missing card or luck row adds 0.
			for(int i = 0; i < 2; ++i)
			{
				Card card = GameSystem.Service.CardInfo[team.Members[i]];
				if(card == null) continue;
				PlayerData data = ConstData.Tables.Player[card.Luck];
				if(data == null) continue;
				luckDropRate += data.n_LUCK_DROP;
			}
			dropRate.text = string.Format("{0}+{1}%", ConstData.GetSystemText(SystemTextID.COMMAND_DROP_UP), luckDropRate);
		}

		// Both panels show each card's LeaderSkill; slot 0 feeds the leader panel and slot 1 the
		// sub panel.
		UpdateSkill(leaderSkill, team.Members[0]);
		UpdateSkill(subSkill, team.Members[1]);
	}
	
	void UpdateSkill(CardSkill skill, long serial)
	{
		// Stays 0 when the slot has no card, so the panel is reset rather than keeping the
		// previous skill.
		int id = 0;
		Card card = GameSystem.Service.CardInfo[serial];
		if(card != null) id = card.LeaderSkill;
		skill.SkillID = id;
		skill.ApplyChange();
	}
}
