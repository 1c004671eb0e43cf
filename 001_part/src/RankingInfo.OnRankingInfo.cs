using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;

public partial class RankingInfo
{
	void OnRankingInfo()
	{
		Ranking ranking = GameSystem.Service.RankingInfo[Context.Instance.EventScheduleID];
		cachedPoint = ranking != null ? ranking.Point : 0;
		point.text = cachedPoint.ToString();
		if(schedule != null && schedule.n_TYPE == EventScheduleType.Crusade)
		{
			UpdateCrusade();
		}
	}
}
