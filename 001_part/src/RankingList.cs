/*
 * A ranking stage for the current event schedule that shows either the top list or the player's
 * own ranking, chosen by Context.Instance.StageID. Initialize checks the cached Ranking data, sets
 * the title and next-button text, then sends a RankingQuery. OnRankingQuery builds one item per
 * returned player and names it from the player's own profile or the social list. Players with no
 * known name are fetched with SocialQueryRanking, and OnRankingPlayer fills those names in before
 * the item list is set up. Every path that ends in Initialize or in these callbacks calls
 * InitializeComplete, so loading finishes even when no query is sent.
 */
using System.Collections.Generic;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;

public class RankingList : Stage
{
    public ItemList itemList;

    Ranking data;
    List<RankingItemData> list;
    bool isPVP;

    protected override void Initialize()
    {
        var schedule = ConstData.Tables.EventSchedule[Context.Instance.EventScheduleID];
        // A missing schedule counts as non-PVP.
        isPVP = schedule != null && schedule.n_TYPE == EventScheduleType.PVP;
        if (Context.Instance.StageID == StageID.RankingSelf)
        {
            titleTextID = SystemTextID.GUI_RANKING_TOP10;
            nextButtonText = ConstData.GetSystemText(SystemTextID.GUI_RANKING_SELF);
        }
        else
        {
            titleTextID = SystemTextID.GUI_RANKING_TITLE;
            nextButtonText = ConstData.GetSystemText(SystemTextID.GUI_RANKING_TOP10);
        }
        data = GameSystem.Service.RankingInfo[Context.Instance.EventScheduleID];
        // If there is no data, or fewer players than RankingPlayerLimit, loading ends at once and
        // an error box is shown that goes back when closed.
        if (data == null || data.PlayerCount < ConstData.Tables.RankingPlayerLimit)
        {
            InitializeComplete();
            MessageBox.Show(SystemTextID.ERR_RANKING_NOT_IN_CHART).callback = delegate (int index)
            {
                OnBack();
            };
            return;
        }

        // The query sends 0 on the top stage and -1 on the self stage.
        int rankingType = 0;
        if (Context.Instance.StageID == StageID.RankingSelf)
        {
            // With zero points in a non-PVP event, the self query is skipped and loading ends with
            // no items.
            if (isPVP || data.Point > 0)
            {
                rankingType = -1;
            }
            else
            {
                InitializeComplete();
                return;
            }
        }
        else
        {
            if (!isPVP && data.Point == 0)
            {
                // On the top stage, the same zero-point, non-PVP case disables the button that
                // leads to the self list.
                disableNextButton = true;
            }
        }

        // The handler is subscribed before the query is sent. Each handler unsubscribes itself on
        // its first call, and OnDestroy removes both in case the stage closes before a reply
        // comes.
        GameSystem.Service.OnRankingQuery += OnRankingQuery;
        GameSystem.Service.RankingQuery(Context.Instance.EventScheduleID, rankingType);
    }
    protected override void OnStart()
    {
        base.OnStart();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnRankingQuery -= OnRankingQuery;
            GameSystem.Service.OnRankingPlayer -= OnRankingPlayer;
        }
    }
    protected override void OnNext()
    {
        // Next goes from the top-10 stage to the self stage; from the self stage it goes back.
        if (Context.Instance.StageID == StageID.RankingTop10)
        {
            Message.Send(MessageID.SwitchStage, StageID.RankingSelf);
        }
        else
        {
            OnBack();
        }
    }
    void OnRankingQuery(int eventId, List<RankingPlayer> players)
    {
        GameSystem.Service.OnRankingQuery -= OnRankingQuery;

        list = new List<RankingItemData>();
        List<string> missed = new List<string>();
        foreach (var itr in players)
        {
            RankingItemData d = new RankingItemData
            {
                Origin = itr,
                EventData = data,
                IsPVP = isPVP
            };
            // Names carry NGUI color tags: yellow for the player, black for everyone else.
            if (itr.PublicID == GameSystem.Service.Profile.PublicID)
            {
                d.PlayerName = "[ffff00]" + GameSystem.Service.PlayerInfo.Name;
            }
            else
            {
                Fellow fellow = GameSystem.Service.SocialInfo[itr.PublicID];
                if (fellow == null)
                {
                    // These rows keep PlayerName unset until OnRankingPlayer fills them in.
                    missed.Add(itr.PublicID);
                }
                else
                {
                    d.PlayerName = "[000000]" + fellow.Name;
                }
            }
            list.Add(d);
        }
        // If every name was already known, the list is set up now; otherwise the list waits for
        // OnRankingPlayer.
        if (missed.Count == 0)
        {
            itemList.Setup(list);
            InitializeComplete();
        }
        else
        {
            GameSystem.Service.OnRankingPlayer += OnRankingPlayer;
            GameSystem.Service.SocialQueryRanking(missed);
        }
    }
    void OnRankingPlayer()
    {
        GameSystem.Service.OnRankingPlayer -= OnRankingPlayer;
        foreach (RankingItemData itr in list)
        {
            // Rows that already have a name are kept. Unnamed rows take the name from RankingInfo,
            // or fall back to "???" if none is found.
            if (!string.IsNullOrEmpty(itr.PlayerName))
            {
                continue;
            }

            SocialPlayer player = GameSystem.Service.RankingInfo.GetPlayer(itr.Origin.PublicID);
            if (player != null)
            {
                itr.PlayerName = "[000000]" + player.Name;
            }
            else
            {
                itr.PlayerName = "[000000]???";
            }
        }

        itemList.Setup(list);
        InitializeComplete();
    }
}
