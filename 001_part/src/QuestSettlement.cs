/*
 * Runs the post-quest results screen. Initialize fills the labels, the team card list, the
 * featured character and the starting rank-exp bar from the quest's settlement, then a
 * click-driven step machine moves from Ready to Playing to End. Play starts a float tween from 0
 * to 1 whose callback scales the exp and crystal gains, and SkipPlay jumps straight to the final
 * value; both reach OnTweenFinish, which shows the retry button and the drops. The gainExp,
 * gainCrystal and settlement fields are filled once in Initialize and read by every later step. At
 * End, a click leaves for the tutorial event, the card stage, the PVP stage or the quest stage.
 */
using UnityEngine;
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Internal;

public class QuestSettlement : Stage
{
	/// <summary>
	/// Click phases read by OnClick: Initialize sets Ready, Play sets Playing, and OnTweenFinish
	/// sets End.
	/// </summary>
	enum STEP
	{
		Initialiing,
		Ready,
		Playing,
		End,
	}

	bool isTutorialComplete = true;

	public UILabel mainStage;
	public UILabel subStage;
	public UILabel rankExp;
	public UILabel crystal;
	public GameObject pointObj;
	public UILabel point;
	public GameObject discoverObj;
	public UILabel discover;
	public UIGrid grid;
	public UIProgressBar expProgress;
	public GameObject icon;
	public GameObject manualIcon;
	public ItemList itemList;
	public InteractiveChara chara;
	public GameObject retryObj;

	STEP step;
	Veltetor.CSAGA.QuestSettlement settlement;
	/// <summary>
	/// Exp and crystal changes taken from the player's sync diff; either one stays null when the
	/// diff has no such entry, and Play and OnTweenValueChange check for that.
	/// </summary>
	ValuePair gainExp;
	ValuePair gainCrystal;
	TweenFloatValue tweener;
	/// <summary>
	/// Bar value from the previous tween callback; a drop below it means the exp crossed into the
	/// next rank.
	/// </summary>
	float currentProgress;
	bool isPVP;

	protected override void Initialize()
	{
		Menu.Hide();
		isTutorialComplete = Context.Instance.IsTutorialComplete;
		isPVP = Context.Instance.QuestID == ConstData.Tables.PVPQuestID;

		var name = ConstData.Tables.QuestName[GameSystem.Service.QuestInfo.Current.QuestID];
		mainStage.text = name.s_MAIN_NAME;
		subStage.text = name.s_SUB_NAME;

		var team = GameSystem.Service.TeamInfo.Current;
		// The list keeps one entry per team slot, empty slots included, so the item list matches
		// the team layout. The dictionary holds only filled slots, keyed by serial, so the card
		// diffs below can be applied.
		var cardsDic = Serial.CreateDictinary<CardGrowData>();
		var cards = new List<CardGrowData>();
		var haveGiftCards = new List<Serial>();
		foreach(var s in team.Members)
		{
			var data = new CardGrowData();
			if(!s.IsEmpty)
			{
				data.Origin = GameSystem.Service.CardInfo[s];
				cardsDic.Add(s,data);
                Veltetor.CSAGA.ConstData.CardData cd = ConstData.Tables.Card[data.Origin.ID];
                if (cd.n_GIFT != 0)
                {
                    haveGiftCards.Add(s);
                }
			}
			cards.Add(data);
		}

		// Featured character: a random gift card from the team wins; otherwise the favorite card
		// is used, then the first owned card with a gift, then the first owned card.
		Card card = GameSystem.Service.CardInfo[Serial.Create(Context.Instance.FavoriteCard.Value)];

        if(haveGiftCards.Count > 0)
        {
            //随机显示带礼物的卡
            int idx = UnityEngine.Random.Range(0, haveGiftCards.Count);
            card = GameSystem.Service.CardInfo[haveGiftCards[idx]];
        }
        else
        {
            if (card == null)
            {
                card = GameSystem.Service.CardInfo.List.Find(o => o.Data.n_GIFT != 0);

                if(card == null)
                {
                    card = GameSystem.Service.CardInfo.List[0];
                }
            }
        }

		chara.CardSerial = card.Serial;
		chara.InteractiveID = Veltetor.CSAGA.Calc.CardEvent.Next(Veltetor.CSAGA.Calc.CardEvent.Filter.Settlement, card.ID, card.Kizuna, GameSystem.Service.CardInfo.IDs);
		chara.ApplyChange();

        settlement = GameSystem.Service.QuestInfo.Settlement;

        //奖励・升级信息
		if(settlement.SyncPlayer != null)
		{
			foreach(var pair in settlement.SyncPlayer.Diff.Select())
			{
				switch(pair.Key)
				{
				case PropertyID.Exp:
					gainExp = pair.Value;
					break;
				case PropertyID.Crystal:
					gainCrystal = pair.Value;
					break;
				}
			}	
		}
		// Only team cards found in the dictionary take the exp and kizuna updates; other serials
		// in the update list are ignored.
		if(settlement.SyncCard != null && settlement.SyncCard.UpdateList != null)
		{
			foreach(var diff in settlement.SyncCard.UpdateList)
			{
				CardGrowData data = null;
				if(cardsDic.TryGetValue(diff.Serial,out data))
				{
					foreach(var pair in diff.Select())
					{
						switch(pair.Key)
						{
						case PropertyID.Exp:
							data.Exp = pair.Value;
							break;
                        case PropertyID.Kizuna:
                            data.Kizuna = pair.Value;
                            break;
						}	
					}
				}
			}	
		}
        itemList.Setup<CardGrowData>(cards);
		crystal.text = "0";
		rankExp.text = "0";

		// The bar starts at the exp before the gain so the tween can animate it upward; without a
		// gain it shows the current exp.
		if(gainExp != null)
		{
			expProgress.value = PlayerUIUtils.GetRankExpProgress(gainExp.OriginValue);
		}
		else
		{
			expProgress.value = PlayerUIUtils.GetRankExpProgress(GameSystem.Service.PlayerInfo[PropertyID.Exp]);
		}

		// Point is shown when nonzero and turns red when negative; discover is shown only when
		// positive.
		if(settlement.Point != 0)
		{
			pointObj.SetActive(true);
			point.text = settlement.Point.ToString();

			if(settlement.Point < 0)
			{
				point.color = Color.red;
			}
		}

		if(settlement.Discover > 0)
		{
			discoverObj.SetActive(true);
			discover.text = settlement.Discover.ToString();
		}

		grid.Reposition();

		step = STEP.Ready;
		base.Initialize();
	}

	protected override void OnDestroy ()
	{
        // The flag to return to the quest entrance is set only while GameSystem is available,
        // after the tutorial, and outside PVP.
        if (GameSystem.IsAvailable && isTutorialComplete && !isPVP)
		{
			Context.Instance.RestoreQuestEntrance = true;
		}

		Menu.Show();
		base.OnDestroy();
	}

	void OnClick()
	{
		switch(step)
		{
		case STEP.Ready:
			Play();
			break;
		case STEP.Playing:
			SkipPlay();
			break;
		case STEP.End:
			// Exit checks run in order: unfinished tutorial first, then a quest started from a
			// card event, then PVP, which marks a running simulation complete, and otherwise the
			// quest stage.
			if(!isTutorialComplete)
			{
				Message.Send(MessageID.PlayEvent,ConstData.Tables.TutorialEventID1);
			}
			else if(QuestManager.Instance.IsTriggerViaCardEvent)
			{
				Message.Send(MessageID.SwitchStage,StageID.Card);
			}
			else if(isPVP)
			{
				if(Context.Instance.PVPWaves.IsSimulating)
				{
					Context.Instance.PVPWaves.IsSimulateComplete = true;
				}
				
				Message.Send(MessageID.SwitchStage,StageID.PVP);
			}
			else
			{
				Message.Send(MessageID.SwitchStage,StageID.Quest);
			}
			break;
		}
	}

	void Play()
	{
		//计算加经验、金币动画
		Message.Send(MessageID.PlayQuestSettlement);

		// The manual icon appears for non-PVP quests played without auto battle.
		if(!isPVP && !settlement.IsAutoBattleEnabled)
		{
			manualIcon.SetActive(true);
		}

		// With no exp or crystal gain there is nothing to animate, so it finishes at once and the
		// step goes from Ready straight to End.
		if(gainCrystal == null && gainExp == null)
		{
			this.OnTweenFinish();
			return;
		}
		// Tweens this object's float value to 1 over 0.3; each update calls OnTweenValueChange
		// with the progress.
		tweener = TweenFloatValue.Begin(gameObject,0.3f,1);
		tweener.OnValueChanged = this.OnTweenValueChange;
		tweener.AddOnFinished(OnTweenFinish);

		step = STEP.Playing;
	}

	void OnTweenValueChange(float val)
	{
		if(gainCrystal != null)
		{
			// Example: a Diff of 250 at val 0.4 gives 100, so the label shows 100 and the bar is
			// computed for OriginValue + 100.
			int addCrystal = (int)(gainCrystal.Diff * val);
			crystal.text = addCrystal.ToString();
		}
		if(gainExp != null)
		{
			int addExp = (int)(gainExp.Diff * val);
			int current = gainExp.OriginValue + addExp;
			rankExp.text = addExp.ToString();
			expProgress.value = PlayerUIUtils.GetRankExpProgress(current);
			// GetRankExpProgress restarts for each rank, so when the bar value falls below the
			// last one, the exp has passed a rank boundary and the rank-up icon fades in from
			// alpha 0.
			if(currentProgress > expProgress.value)
			{
				//icon升级
				icon.SetActive(true);
				icon.GetComponent<UIWidget>().alpha = 0;
				TweenAlpha.Begin(icon,0.1f,1);
			}
			currentProgress = expProgress.value;
		}
	}

	void SkipPlay()
	{
		//直接显示加经验、金币动画结束状态
		Message.Send(MessageID.SkipQuestSettlement);

		if(tweener != null)
		{
			// Disabling the tween stops its updates before the final state is forced with value 1.
			tweener.enabled = false;

		}
		OnTweenValueChange(1);
		this.OnTweenFinish();
	}

	void OnTweenFinish()
	{
		step = STEP.End;
        if (retryObj != null)
        {
            // Retry is offered only when the button exists, the quest is not the tutorial quest,
            // and its type is Normal or Single.
            QuestDesign design = ConstData.Tables.QuestDesign[GameSystem.Service.QuestInfo.Current.QuestID];
            if (design.n_ID != ConstData.Tables.TutorialQuestID)
            {
                if (design.n_QUEST_TYPE == QuestType.Normal || design.n_QUEST_TYPE == QuestType.Single)
                {
                    retryObj.SetActive(true);
                }
            }
        }
		if(settlement.Drops.Count > 0)
		{
			QuestDrop.Show(settlement.Drops);
		}
	}

    public void Retry()
    {
        // Index 0 of the confirm window sends BeginQuest; other buttons do nothing.
        MessageBox.ShowConfirmWindow(ConstData.GetSystemText(SystemTextID.M0485), (index) =>
        {
            if (index == 0)
            {
                Message.Send(MessageID.BeginQuest);
            }
        });
    }
}
