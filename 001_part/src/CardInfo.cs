/*
 * Card detail screen. Show stores the card in Context and switches to this stage, whose Initialize
 * hides the menu and ranking info and listens for item selection; OnDestroy undoes both. One panel
 * switches between a skill view and the awaken view.
 */
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Internal;

public class CardInfo : Stage
{
	public CardSkill skill;
	public GameObject awaken;
	
	CardData card;
	Veltetor.CSAGA.ConstData.CardData data;

	public static void Show(CardData card)
	{
		Singleton<Context>.Instance.Card = card;
		Message.Send(MessageID.SwitchStage, StageID.CardInfo);		
	}

	protected override void Initialize()
	{
		Menu.Hide();
		RankingInfo.Hide();
		Message.AddListener(MessageID.SelectItem, OnSelectItem);
		card = Singleton<Context>.Instance.Card;
		data = ConstData.Tables.Card[card.CardID];
		ShowLeaderSkill();
		base.Initialize();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Message.RemoveListener(MessageID.SelectItem, OnSelectItem);
		Menu.Show();
		RankingInfo.Show();
	}

	protected override void OnBack()
	{
		if (Singleton<Context>.Instance.IsTutorialComplete)
		{
			// After the tutorial, a single gacha result removes all appended stages and anything
			// else removes one. During the tutorial the stage is replaced by the event player with
			// the second tutorial event ID.
			if (GachaDrawShowCard.Current != null && GachaDrawShowCard.Current.IsSingle)
			{
				Singleton<StageManager>.Instance.RemoveAllAppend();
			}
			else
			{
				Singleton<StageManager>.Instance.RemoveAppend();
			}
		}
		else
		{
			Singleton< Context>.Instance.InteractiveID = ConstData.Tables.TutorialEventID2;
			Singleton<StageManager>.Instance.ReplaceAppend(StageID.EventPlayer, 0f, false);
		}
	}

	public void ShowLeaderSkill()
	{
		// A card with an Origin uses its own skills; otherwise the skills come from the const card
		// table row.
		ShowSkill(card.Origin != null ? card.Origin.LeaderSkill : data.n_LEADER_SKILL);
	}

	public void ShowSkill1()
	{
		ShowSkill(card.Origin != null ? card.Origin.Skill1 : data.n_SKILL[0]);
	}

	public void ShowSkill2()
	{
		ShowSkill(card.Origin != null ? card.Origin.Skill2 : data.n_SKILL[1]);
	}

	public void ShowAwaken()
	{
		awaken.SetActive(true);
		skill.gameObject.SetActive(false);
	}

	public void ShowLuck()
	{
		// The luck info box opens only for a card whose Luck is 0.
		if (card.Luck == 0)
		{
			MessageBox.Show("GameScene/Card/LuckInfo", string.Empty).title = ConstData.GetSystemText(SystemTextID.Luck);
		}
	}

	void ShowSkill(int id)
	{
		awaken.SetActive(false);
		skill.gameObject.SetActive(true);
		skill.SkillID = id;
		skill.ApplyChange(true);
	}

	void OnSelectItem(IMessage msg)
	{
		// Switches to the equipment stage only for a card with an Origin whose serial is not
		// external, and only when no CardEquipment exists yet, so repeated selections don't open
		// it twice.
		if (card.Origin != null && !card.Origin.Serial.IsExternal && FindObjectOfType<CardEquipment>() == null)
		{
			Message.Send(MessageID.SwitchStage, StageID.CardEquipment);
		}
	}

	void OnClick()
	{
		Message.Send(MessageID.PlaySound, SoundID.CANCEL);
		OnBack();
	}
}
