/*
 * Makes the quest events for a round and reports ready synchronously inside Prepare. Create puts
 * an interactive event first when Calc.Quest.GetEvent gives a positive ID for that round, then
 * always adds the battle event.
 */
using System;
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;

public class QuestEventFactory : IQuestEventFactory
{
	public event Action<IQuestEventFactory> OnReady;

	public void Prepare(IQuest quest)
	{
		if (OnReady != null)
			OnReady(this);
	}

	public IEnumerable<IQuestEvent> Create(IQuest quest, int round)
	{
		QuestInstance instance = (QuestInstance)quest;
		List<IQuestEvent> list = new List<IQuestEvent>();
		int interactiveId = Veltetor.CSAGA.Calc.Quest.GetEvent(instance.QuestID, round);
		if (interactiveId > 0)
			list.Add(new QuestInteractiveEvent(instance, round, interactiveId));
		list.Add(new QuestBattleEvent(instance, round));
		return list;
	}
}
