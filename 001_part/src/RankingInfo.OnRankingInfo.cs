/*
 * Shows the ranking for the current event schedule. With no ranking, the point shows 0 and rank
 * and next keep their previous text. Crusade schedules also run UpdateCrusade.
 */
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;

public partial class RankingInfo
{
	void OnRankingInfo()
	{
		Ranking ranking = GameSystem.Service.RankingInfo[Context.Instance.EventScheduleID];
		cachedPoint = ranking != null ? ranking.Point : 0;
		point.text = cachedPoint.ToString();
		if(ranking != null)
		{
			rank.text = ranking.Rank.ToString();
			next.text = ranking.Next.ToString();
		}
		if(schedule != null && schedule.n_TYPE == EventScheduleType.Crusade)
		{
			UpdateCrusade();
		}
	}
}
