/*
 * Renders ranking rows inside a View. RankingItemData wraps one RankingPlayer with the event's
 * Ranking data, a color-tagged display name and a PVP flag. RankingListItemRenderer draws each row
 * with the card unit, name, points and rank. RankingListView is driven by
 * Context.Instance.RankingTag: it checks the cached Ranking, picks an appendix text and sends a
 * RankingQuery. It then names each returned player from the profile or the social list, and
 * fetches any missing names with SocialQueryRanking before it sets up the item list.
 */
using System.Collections.Generic;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;
using UnityEngine;

public class RankingListItemRenderer : ItemRenderer<RankingItemData>
{
    public UnitLoader unit;
    public UILabel playerName;
    public UILabel ranking;
    public UILabel point;
    public GameObject rankingObj;
    protected override void ApplyChange(RankingItemData data)
    {
        // The card unit is set up first and refreshed with ApplyChange before the text fields are
        // filled.
        unit.CardID = data.Origin.CardID;
        unit.ApplyChange();
        playerName.text = data.PlayerName;
        // The player's own row gets an outlined name.
        if (data.Origin.PublicID == GameSystem.Service.Profile.PublicID)
        {
            playerName.effectStyle = UILabel.Effect.Outline;
        }
        else
        {
            playerName.effectStyle = UILabel.Effect.None;
        }
        point.text = ConstData.GetSystemText(SystemTextID.GUI_RANKING_COUNT) + " " + data.Point;
        // In the MyRanking tag the rank block is hidden. Otherwise the rank is shown one higher
        // than stored, so a Ranking of 0 displays as 1.
        if (Context.Instance.RankingTag == RankingListView.TAG.MyRanking)
        {
            rankingObj.SetActive(false);
        }
        else
        {
            ranking.text = string.Format("{0}\n{1}", ConstData.GetSystemText(SystemTextID.GUI_RANKING_SELF), data.Origin.Ranking + 1);
        }
    }
}

public class RankingItemData
{
    public Ranking EventData;
    public RankingPlayer Origin;
    public string PlayerName;
    public bool IsPVP;
    /// <summary>
    /// PVP points are shown with 1000 added, so a stored 250 reads as 1250; non-PVP points are
    /// shown unchanged.
    /// </summary>
    public int Point
    {
        get
        {
            return IsPVP ? Origin.Point + 1000 : Origin.Point;
        }
    }
}

public class RankingListView : View
{
    /// <summary>
    /// Selects which list the view and renderer show; the value is read from
    /// Context.Instance.RankingTag.
    /// </summary>
    public enum TAG
    {
        Top10,
        MyRanking
    }

    public ItemList itemList;

    Ranking data;
    List<RankingItemData> list;
    bool isPVP;
    protected override void Initialize()
    {
        data = GameSystem.Service.RankingInfo[Context.Instance.EventScheduleID];
        // This check runs before the schedule lookup. With no data, or fewer players than
        // RankingPlayerLimit, loading ends and an error box sends Back when it is closed.
        if (data == null || data.PlayerCount < ConstData.Tables.RankingPlayerLimit)
        {
            InitializeComplete();
            MessageBox.Show(SystemTextID.ERR_RANKING_NOT_IN_CHART).callback = delegate (int index)
            {
                Message.Send(MessageID.Back);
            };
            return;
        }

        var schedule = ConstData.Tables.EventSchedule[Context.Instance.EventScheduleID];
        isPVP = schedule != null && schedule.n_TYPE == EventScheduleType.PVP;
        // The query sends 0 for the top list and -1 for MyRanking.
        int rankingType = 0;
        if (Context.Instance.RankingTag == TAG.MyRanking)
        {
            appendixTextID = SystemTextID.GUI_RANKING_SELF;
            // For MyRanking, a non-PVP event with zero points skips the query and finishes with no
            // rows.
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
            // In the top tag, zero points on a non-PVP event clear the appendix text; otherwise
            // the top-10 text is shown.
            if (!isPVP && data.Point == 0)
            {
                appendixTextID = SystemTextID.None;
            }
            else
            {
                appendixTextID = SystemTextID.GUI_RANKING_TOP10;
            }
        }
        // The handler is subscribed before the query is sent, so the reply reaches OnRankingQuery,
        // which unsubscribes itself on its first call.
        GameSystem.Service.OnRankingQuery += OnRankingQuery;
        GameSystem.Service.RankingQuery(Context.Instance.EventScheduleID, rankingType);
    }

    protected override void OnDestroy()
    {
        // Unsubscribing here covers a view that is closed while a query or name lookup is still
        // pending.
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnRankingQuery -= OnRankingQuery;
            GameSystem.Service.OnRankingPlayer -= OnRankingPlayer;
        }
        base.OnDestroy();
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
            // The player's own name is tagged yellow and known fellows are tagged black, using
            // NGUI color markup.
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
        // When every name is already known, the list is shown at once; otherwise the missing IDs
        // are queried and setup waits for OnRankingPlayer.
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
            // Rows that already have a name are skipped, so only those collected as missing are
            // filled in here.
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
                // A player still unknown after the lookup is shown as "???".
                itr.PlayerName = "[000000]???";
            }
        }

        itemList.Setup(list);
        InitializeComplete();
    }
}
