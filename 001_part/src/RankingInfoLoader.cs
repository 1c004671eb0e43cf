/*
 * Adds the quest info prefab under container, which defaults to this object. The infinity prefab
 * is used when the main quest is infinity and its limited entry has not ended; otherwise the
 * ranking prefab is used.
 */
using UnityEngine;
using Veltetor.CSAGA.Data;

public class RankingInfoLoader : MonoBehaviour
{
	public GameObject container;
	public bool auto = true;
	void Start()
	{
		if(auto) Show();
	}

	public void Show()
	{
		if(container == null)
		{
			container = this.gameObject;
		}

		LimitedQuest quest = GameSystem.Service.QuestInfo.GetLimited(Context.Instance.MainQuest.FirstQuestID);
		// A missing limited entry counts as not ended.
		bool isEnded = (quest != null && quest.EndTime < GameSystem.Service.CurrentTime);

		string prefab;

		if(Context.Instance.MainQuest.IsInfinity && !isEnded)
		{
			prefab = "GameScene/Quest/InfinityInfo";
		}
		else
		{
			prefab = "GameScene/Quest/RankingInfo";
		}

		Singleton<ResourceManager>.Instance.CreatePrefabInstance(container,prefab);
	}
}
