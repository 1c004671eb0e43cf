using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA;

public class PointRewardItemRenderer : ItemRenderer<RewardData>
{
    public Icon icon;
    public UILabel progress;
    public UISprite getSprite;

    protected override void ApplyChange(RewardData data)
    {
        int point = data.TrophyConstObj.n_EFFECT[0];
        progress.text = ConstData.GetSystemText(SystemTextID.COMMAND_NEED_POINT) + point.ToString();
        Drop drop = ConstData.Tables.Drop[data.TrophyConstObj.n_BONUS_LINK];
        if (drop != null)
        {
            icon.IconType = drop.n_DROP_TYPE;
            icon.IconID = drop.n_DROP_ID;
            icon.Count = drop.n_COUNT;
            icon.Rare = drop.n_RARE;
            icon.Luck = drop.n_LUCK + 1;
            icon.ApplyChange();
        }
        Ranking rank = GameSystem.Service.RankingInfo[Context.Instance.EventScheduleID];
        NGUITools.SetActive(getSprite.gameObject, rank != null && point <= rank.Point);
    }
}
