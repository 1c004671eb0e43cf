/*
 * Lists limited special events with one row per main quest id, ordered by end time with the
 * soonest first. Limited entries are merged per main quest, keeping the earliest end time, and an
 * entry is left out when it is played out or blocked by prerequisites.
 */
using System.Collections.Generic;
using Veltetor.CSAGA.Data;

public class SpecialQuestItemList : QuestListBase
{
	protected override void OnStart ()
	{
		List<QuestItemData> datas = new List<QuestItemData>();

		Dictionary<int,QuestItemData> eventDic = new Dictionary<int, QuestItemData>();

		foreach(LimitedQuest limit in GameSystem.Service.QuestInfo.SelectLimited())
		{
			QuestItemData data = null;
			// A repeated main quest id only lowers the stored end time to the earliest one.
			if(eventDic.TryGetValue(limit.MainQuestID,out data))
			{
				if(data.EndTime > limit.EndTime)
				{
					data.EndTime = limit.EndTime;
				}
				continue;
			}

			var design = ConstData.Tables.QuestDesign[limit.QuestID];
			// When n_COUNT is a positive multiple of 10, the entry is dropped once played n_COUNT
			// / 10 times; with n_COUNT 30 it is dropped at 3 plays.
			if(design.n_COUNT > 0 && design.n_COUNT % 10 == 0 && limit.PlayCount >= design.n_COUNT / 10)
				continue;

			var quest = QuestManager.Instance.GetSpecial(limit.MainQuestID);
			if(quest == null)
			{
				UnityEngine.Debug.LogWarning(string.Format("quest not exists, main_quest_id = {0}",limit.MainQuestID));
				continue;
			}

			bool isAllCleared = true;
			// The event is skipped when every quest in it has a nonzero n_PRE_QUEST that is not
			// cleared, or when it has no quests. Skipped ids are not stored, so a later entry with
			// the same id is checked again.
			foreach(var q in quest.List)
			{
				if(q.n_PRE_QUEST != 0 && GameSystem.Service.QuestInfo[q.n_PRE_QUEST].IsCleared == false)
				{
					continue;
				}
				isAllCleared = false;
				break;
			}

			if(isAllCleared) continue;

			data = new QuestItemData();
			data.IsMainQuest = true;
			data.EventID = limit.EventID;
			data.ID = limit.MainQuestID;
			data.EndTime = limit.EndTime;
			data.Name = ConstData.Tables.QuestName[quest.FirstQuestID].s_MAIN_NAME;
			datas.Add(data);
			eventDic.Add(limit.MainQuestID,data);
		}

		datas.Sort(Compare);
		Setup(datas);
	}

	static int Compare(QuestItemData lhs,QuestItemData rhs)
	{
		return lhs.EndTime.CompareTo(rhs.EndTime);
	}
}
