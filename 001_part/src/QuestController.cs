/*
 * Runs a quest as a series of events that a factory produces round by round. RegisterEventFactory
 * must come before Prepare. Prepare asks the factory to get ready and raises OnReady when it is.
 * Start then pulls events one at a time; each event reports back through OnEventReady and
 * OnEventFinish, and End raises OnQuestEnd. Pause and Resume work through Time.timeScale, which
 * End sets back to 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Veltetor;
using Veltetor.CSAGA;

public class QuestController : IQuestController, IDisposable
{
	private IQuestEventFactory factory;
	private QuestInstance quest;
	private int round;
	private List<IQuestEvent> events = new List<IQuestEvent>();
	private IQuestEvent current;
	private bool paused;

	public event Action<IQuest> OnReady;
	public event Action<IQuestResult> OnQuestEnd;

	public bool IsPaused
	{
		get { return paused; }
	}

	public void RegisterEventFactory(QuestEventFactory factory)
	{
		this.factory = factory;
	}

	public void Prepare(QuestInstance quest)
	{
		this.quest = quest;
		round = 0;
		factory.OnReady += OnFactoryReady;
		factory.Prepare(quest);
	}

	private void OnFactoryReady(IQuestEventFactory sender)
	{
		sender.OnReady -= OnFactoryReady;
		if (OnReady != null)
			OnReady(quest);
	}

	public void Start()
	{
		paused = false;
		Time.timeScale = Context.Instance.BattleSetting.Speed;
		NextEvent();
	}

	public void Pause()
	{
		paused = true;
		Time.timeScale = 0;
	}

	public void Resume()
	{
		paused = false;
		Time.timeScale = Context.Instance.BattleSetting.Speed;
	}

	public void Cancel()
	{
		End(false);
	}

	public void Dispose()
	{
		Stop();
	}

	private void Stop()
	{
		if (current != null)
			current.Dispose();
		current = null;
		events.Clear();
	}

	private void NextEvent()
	{
		// The finished event is disposed before the next one starts, so late callbacks from an
		// event built on QuestEventBase no longer reach this controller.
		if (current != null)
			current.Dispose();
		current = null;
		if (events.Count == 0)
		{
			// A new batch is requested only when the current one is used up. With Rounds = 2, the
			// batches for rounds 0 and 1 run, and the next call ends the quest with success.
			if (round >= quest.Rounds)
			{
				End(true);
				return;
			}
			events.AddRange(factory.Create(quest, round));
			round++;
		}
		current = events[0];
		events.RemoveAt(0);
		current.Prepare(this);
	}

	public void OnEventReady(IQuestEvent ev)
	{
		// Events that are no longer current are ignored, so stale callbacks cannot start or
		// advance the quest.
		if (ev == current)
			ev.Start();
	}

	public void OnEventFinish(IQuestEvent ev, bool success)
	{
		if (ev != current)
			return;
		if (success)
			NextEvent();
		else
			End(false);
	}

	private void End(bool success)
	{
		Stop();
		Time.timeScale = 1;
		QuestResult result = new QuestResult();
		result.IsFinish = success;
		result.Quest = quest;
		if (OnQuestEnd != null)
			OnQuestEnd(result);
	}
}

public class QuestResult : IQuestResult
{
	public bool IsFinish { get; set; }
	public IQuest Quest { get; set; }
	public List<IQuestEventResult> Results { get; set; }

	public QuestResult()
	{
		Results = new List<IQuestEventResult>();
	}

	public void Serialize(IOutput output)
	{
		// Only IsFinish is written and read; Quest and Results are not part of the serialized
		// form.
		output.Write(IsFinish);
	}

	public void DeSerialize(IInput input)
	{
		IsFinish = input.ReadBoolean();
	}
}
