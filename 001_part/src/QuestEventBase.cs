/*
 * Connects quest events to QuestController. The base Prepare stores the controller and reports
 * ready at once. QuestBattleEvent first sets up FightManager and calls the base Prepare only from
 * its fight-ready callback; its end and fail callbacks finish the event through onFinish.
 */
using Veltetor;
using Veltetor.CSAGA;

public abstract class QuestEventBase : IQuestEvent
{
	private QuestController controller;

	public virtual void Prepare(IQuestController controller)
	{
		// Because of this cast, only a QuestController can drive these events.
		this.controller = (QuestController)controller;
		this.controller.OnEventReady(this);
	}

	public abstract void Start();

	public virtual void Dispose()
	{
		controller = null;
	}

	protected void onFinish(bool success)
	{
		// After Dispose the controller is null, so any finish reported late is dropped.
		if (controller != null)
			controller.OnEventFinish(this, success);
	}
}

public class QuestBattleEvent : QuestEventBase
{
	private QuestInstance quest;
	private int round;
	private IQuestController controller;

	public QuestBattleEvent(QuestInstance quest, int round)
	{
		this.quest = quest;
		this.round = round;
	}

	public override void Prepare(IQuestController controller)
	{
		this.controller = controller;
		FightManager fight = FightManager.Instance;
		fight.SetPlayManager(UnityEngine.Object.FindObjectOfType<FightPlayManager>());
		fight.isPVP = quest.QuestID == ConstData.Tables.PVPQuestID;
		fight.SetEnemyData(quest.Events[round]);
		// Units are created and the fight is initialized only while UnitDict is empty; later
		// rounds reuse those units through Reset.
		if (fight.UnitDict.Count == 0)
		{
			fight.SetAllyData(Context.Instance.TeamIndex);
			fight.Init(round, quest.Rounds, quest.QuestID, OnFightReady, OnFightEnd, OnFightFail);
		}
		else
		{
			fight.Reset(round, OnFightReady, OnFightEnd, OnFightFail);
		}
	}

	public override void Start()
	{
		FightManager.Instance.playManager.FightStart(true);
	}

	private void OnFightReady()
	{
		base.Prepare(controller);
	}

	private void OnFightEnd(bool win)
	{
		onFinish(win);
	}

	private void OnFightFail(bool fail)
	{
		onFinish(false);
	}
}
