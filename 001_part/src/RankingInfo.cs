/*
 * Shows event ranking or crusade point info in a shared panel. Static Show and Hide count users:
 * the first Show activates or creates the single instance. When the count drops to zero, the panel
 * is hidden after a short delay and destroyed after a longer one, and each delayed step rechecks
 * the count. Awake chooses label texts by schedule type and summary mode, Start loads the banner
 * and subscribes to service events, and OnDestroy unsubscribes and clears the shared state if it
 * is the held instance.
 */
using UnityEngine;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Internal;
using Veltetor.CSAGA;

public partial class RankingInfo : MonoBehaviour
{
	/// <summary>
	/// The shared panel object, set by the create callback in Show.
	/// </summary>
	static GameObject instance;

	public UILabel point;
	public UILabel rank;
	public UILabel next;
	public SystemTextLabel rankPrefix;
	public SystemTextLabel nextPrefix;
	public SystemTextLabel btnText;
	public TextureLoader banner;

	public UILabel condition1;
	public UILabel condition2;
	public UILabel percent1;
	public UILabel percent2;

	public UILabel today;
	public bool isSummary;

	EventSchedule schedule;
	/// <summary>
	/// Total point read by the summary branch of UpdateCrusade; the shown point is this value minus
	/// the points held in running quests.
	/// </summary>
	int cachedPoint;

	void Awake()
	{
		schedule = ConstData.Tables.EventSchedule[Context.Instance.EventScheduleID];
		if(schedule != null)
		{
			if(rankPrefix != null)
			{
				// Crusade schedules use their own texts, with summary mode choosing a separate
				// set; other schedules share one text.
				if(schedule.n_TYPE == EventScheduleType.Crusade)
				{
					rankPrefix.textId = (isSummary) ? SystemTextID.M0445 : SystemTextID.M0440;
				}
				else
				{
					rankPrefix.textId = SystemTextID.M0204;
				}

				rankPrefix.ApplyChange();
			}

			if(nextPrefix != null)
			{
				if(schedule.n_TYPE == EventScheduleType.Crusade)
				{
					nextPrefix.textId = (isSummary) ? SystemTextID.M0446 : SystemTextID.M0441;
				}
				else
				{
					nextPrefix.textId = SystemTextID.M0205;
				}

				nextPrefix.ApplyChange();
			}

			if(btnText != null)
			{
				btnText.textId = (schedule.n_TYPE == EventScheduleType.Crusade) ? SystemTextID.M0442 : SystemTextID.M0202;
				btnText.ApplyChange();
			}
		}
	}

	void Start ()
	{
		if(banner != null && schedule != null)
		{
			if(schedule.n_SHOWBANNER != 0)
			{
				Setup setup = ConstData.Tables.Setup[schedule.n_SHOWBANNER];
				if(setup != null)
				{
					banner.Load(setup.s_STRING);
				}
			}
		}
		
		if(today != null)
		{
			// NGUI color markup draws the text yellow until the [-] tag.
			today.text = "[ffff00]" + ConstData.GetSystemText(SystemTextID.M0288,"[-]--");
		}

		// These handlers are removed in OnDestroy; GetRankingInfo asks the service for fresh data,
		// which is answered through OnRankingInfo.
		GameSystem.Service.PlayerInfo.OnPropertyChange += OnPropertyChange;
		GameSystem.Service.OnPurchase += OnPurchase;
		GameSystem.Service.OnRankingInfo += OnRankingInfo;
		GameSystem.Service.GetRankingInfo();
	}

	void OnPurchase(ArticleID id)
	{
		// Purchases and crusade point changes refresh the labels only outside summary mode.
		if(id == ArticleID.ChargeCrusadePoint && !isSummary)
		{
			UpdateCrusade();
		}
	}

	void OnPropertyChange (PlayerInfo sender, PropertyID id, int oldValue, int newValue)
	{
		if(id == PropertyID.CrusadePoint && !isSummary)
		{
			rank.text = GameSystem.Service.QuestInfo.Crusade.Discover.ToString();
		}
	}

	void OnDestroy()
	{
		// Only the held instance resets the static state, so destroying another copy leaves the
		// count alone.
		if(gameObject == instance)
		{
			instance = null;
			showCount = 0;
		}

		if(GameSystem.IsAvailable)
		{
			GameSystem.Service.PlayerInfo.OnPropertyChange -= OnPropertyChange;
			GameSystem.Service.OnPurchase -= OnPurchase;
			GameSystem.Service.OnRankingInfo -= OnRankingInfo;
		}
	}

	//遠征中状態更新
	void UpdateCrusade()
	{
		if(isSummary)
		{
			int inQuestValue = 0;
			// Sums the points held in this player's own quests as floor(n_POINT * CrusadeOwner)
			// times play count; for example, n_POINT 30 with CrusadeOwner 1.5 gives 45, and two
			// plays give 90.
			foreach(SharedQuest quest in GameSystem.Service.QuestInfo.Crusade.QuestList)
			{
				if(!quest.IsSelf)
					continue;

				QuestDesign design = ConstData.Tables.QuestDesign[quest.QuestID];
				int questPoint = Mathf.FloorToInt(design.n_POINT * ConstData.Tables.CrusadeOwner);
				inQuestValue += questPoint * quest.PlayCount;
			}

			point.text = (cachedPoint - inQuestValue).ToString();
			rank.text = inQuestValue.ToString();
			next.text = cachedPoint.ToString();
		}
		else
		{
			rank.text = GameSystem.Service.QuestInfo.Crusade.Discover.ToString();

			int total = GameSystem.Service.QuestInfo.Crusade.CalcPoint(GameSystem.Service.CurrentTime);
			int max = ConstData.Tables.CrusadeMax;

			next.text = string.Format("{0}/{1}",total,max);
		}
	}

	public static bool IsExists{ get{ return instance != null; } }

	static int showCount = 0;
	public static void Show()
	{
		// Only the first of nested Show calls acts; creation is asynchronous, so instance is set
		// when the prefab callback runs.
		if(++showCount == 1)
		{
			if(instance != null)
			{
				instance.SetActive(true);
			}
			else
			{
				Singleton<ResourceManager>.Instance.CreatePrefabInstance("GameScene/RankReward/RankingInfo",o=>instance = o);
			}
		}
	}
	public static void Hide()
	{
		// The last Hide schedules hiding after 0.2; a Show in the meantime raises the count, and
		// the delayed step then does nothing.
		if(--showCount == 0 && instance != null)
		{
			Coroutine.DelayInvoke(DelayHide,0.2f);
		}
	}
	static void DelayHide()
	{
		if(showCount == 0 && instance != null)
		{
			instance.SetActive(false);
			// The hidden panel is kept for a further delay of 3 before it is destroyed, so a quick
			// Show can reactivate it.
			Coroutine.DelayInvoke(DelayDestroy,3);
		}
	}

	static void DelayDestroy()
	{
		if(showCount == 0 && instance != null)
		{
			GameObject.Destroy(instance);
			instance = null;
		}
	}

	public void ShowReward()
	{
		// Schedules with n_RANKING above 0 open the ranking reward page; others open the point
		// reward page.
		Message.Send(MessageID.ShowQuestView,(schedule.n_RANKING > 0) ? QuestPage.RANKING_REWARD : QuestPage.POINT_REWARD);
	}

	public void ShowRanking()
	{
        // Crusade opens the submit window; other events set the list tag to Top10 before opening
        // that page.
        if (schedule.n_TYPE == EventScheduleType.Crusade)
        {
            Window window = MessageBox.ShowConfirmWindow("GameScene/Crusade/CrusadeSubmitWindow", string.Empty, null);
            window.title = ConstData.GetSystemText(SystemTextID.M0443);
        }
        else
        {
            Context.Instance.RankingTag = RankingListView.TAG.Top10;
            Message.Send(MessageID.ShowQuestView, QuestPage.RANKING_TOP10);
        }
	}

	/// <summary>
	/// Formats current over total as a percentage with one decimal, and current equal to total - 1
	/// returns 99.9 directly. A value just above a whole number is raised to that number plus 0.1:
	/// 2401 of 20000 is 12.005 and becomes 12.1 where plain rounding would show 12.0, while an
	/// exact 10.0 stays 10.0.
	/// </summary>
	public static string Format(int current, int total)
	{
		if(current == total - 1)
		{
			return "99.9";
		}
		float per = (float)current / total * 100;
		float floor = Mathf.Floor(per);
		if(floor < per && per - floor < 0.1f)
		{
			per = floor + 0.1f;
		}
		return per.ToString("F1");
	}
}
