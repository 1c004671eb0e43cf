/*
 * What the player shares with others (rankings, friends, PVP) and the slower systems (faith
 * production, tactics). Queries about other players are answered from the players on the server.
 */
using System;
using System.Collections.Generic;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Services
{
    public partial class GameService
    {
        /// <summary>
        /// The number of defence waves PVPInit fills, one card each; with fewer cards than this it
        /// sends nothing.
        /// </summary>
        private const int PVPWaveCount = 5;

        public event Callback OnRankingInfo;
        public event RankingQueryDelegate OnRankingQuery;
        public event Callback OnRankingPlayer;
        public event Callback OnSocialQuery;
        public event SocialRandomQueryDelegate OnSocialRandomQuery;
        public event SocialUpdateDelegate OnSocialUpdate;
        public event SocialPurchaseHistoryDelegate OnSocialPurchaseHistory;
        public event Callback OnFaithInfo;
        public event Callback OnFaithUpdate;
        public event FaithEndProduceDelegate OnFaithEndProduce;
        public event FaithClaimDelegate OnFaithClaim;
        public event TacticsEnableDelegate OnTacticsEnable;
        public event Callback OnPVPInfo;
        public event Callback OnPVPQuery;
        public event Callback OnPVPUpdate;
        public event Callback OnPVPRerollSkill;

        public void GetRankingInfo()
        {
            SendCommand(new Commands.Ranking.InfoRequest());
        }

        public void RankingQuery(int eventId, int rankingType)
        {
            SendCommand(new Commands.Ranking.QueryRequest() { ID = eventId, Category = rankingType });
        }

        public void SocialQuery(List<string> ids)
        {
            SendCommand(new Commands.Social.QueryRequest() { List = ids });
        }

        public void SocialQueryRanking(List<string> ids)
        {
            SendCommand(new Commands.Social.QueryRankRequest() { List = ids });
        }

        public void SocialRandomQuery()
        {
            SendCommand(new Commands.Social.RandomRequest());
        }

        public void GetSocialPurchaseHistory()
        {
            SendCommand(new Commands.Social.PurchaseHistoryRequest());
        }

        public void GetFaithInfo()
        {
            SendCommand(new Commands.Faith.InfoRequest());
        }

        public void FaithClaim()
        {
            SendCommand(new Commands.Faith.ClaimRequest());
        }

        public void FaithBeginProduce(int index, List<int> counts)
        {
            SendCommand(new Commands.Faith.BeginProduceRequest() { Index = index, List = counts });
        }

        public void FaithEndProduce(long serial)
        {
            SendCommand(new Commands.Faith.EndProduceRequest() { Serial = serial });
        }

        public void TacticsEnable(int tacticsId)
        {
            SendCommand(new Commands.Tactics.EnableRequest() { ID = tacticsId });
        }

        public void GetPVPInfo()
        {
            SendCommand(new Commands.PVP.InfoRequest());
        }

        /// <summary>
        /// A player without defence waves gets them from the current team (then the first cards);
        /// false when there are too few cards to fill them.
        /// </summary>
        public bool PVPInit()
        {
            // Team members come first, in team order, skipping serials that have no local card.
            List<Card> cards = new List<Card>();
            if (TeamInfo.Current != null)
            {
                foreach (Serial serial in TeamInfo.Current.Members)
                {
                    Card card = CardInfo[serial];
                    if (card != null)
                    {
                        cards.Add(card);
                    }
                }
            }
            // The rest are filled from the card list in its order without repeating a card,
            // stopping at the wave count: a team of 3 and a list of 10 cards gives the 3 team
            // cards plus the first 2 others. A team larger than the wave count keeps all its
            // members here, and only the first ones are used.
            foreach (Card card in CardInfo.List)
            {
                if (cards.Count < PVPWaveCount && !cards.Contains(card))
                {
                    cards.Add(card);
                }
            }
            // Returns false without sending when fewer cards than the wave count were gathered.
            if (cards.Count < PVPWaveCount)
            {
                return false;
            }
            // Each wave gets only its card; the update request then sends all the waves.
            List<PVPWave> waves = new List<PVPWave>(PVPWaveCount);
            for (int i = 0; i < PVPWaveCount; ++i)
            {
                PVPWave wave = new PVPWave();
                wave.Card = cards[i];
                waves.Add(wave);
            }
            PVPUpdate(waves);
            return true;
        }

        public void PVPUpdate(List<PVPWave> waves)
        {
            SendCommand(new Commands.PVP.UpdateRequest() { List = waves });
        }

        /// <summary>
        /// The two overloads send the same query, one with the refresh flag and one with a ticket.
        /// </summary>
        public void PVPQuery(bool isRefresh)
        {
            SendCommand(new Commands.PVP.QueryRequest() { Flag = isRefresh });
        }

        public void PVPQuery(long ticket)
        {
            SendCommand(new Commands.PVP.QueryRequest() { Ticket = ticket });
        }

        void RegisterSocialHandlers()
        {
            Register<Commands.Ranking.InfoResponse>(OnRankingInfoResponse);
            Register<Commands.Ranking.QueryResponse>(OnRankingQueryResponse);
            Register<Commands.Social.QueryResponse>(OnSocialQueryResponse);
            Register<Commands.Social.QueryRankResponse>(OnSocialQueryRankResponse);
            Register<Commands.Social.RandomResponse>(OnSocialRandomResponse);
            Register<Commands.Social.PurchaseHistoryResponse>(OnSocialPurchaseHistoryResponse);
            Register<Commands.Faith.InfoResponse>(OnFaithInfoResponse);
            Register<Commands.Faith.ClaimResponse>(OnFaithClaimResponse);
            Register<Commands.Faith.BeginProduceResponse>(OnFaithBeginProduceResponse);
            Register<Commands.Faith.EndProduceResponse>(OnFaithEndProduceResponse);
            Register<Commands.Tactics.EnableResponse>(OnTacticsEnableResponse);
            Register<Commands.PVP.InfoResponse>(OnPVPInfoResponse);
            Register<Commands.PVP.UpdateResponse>(OnPVPUpdateResponse);
            Register<Commands.PVP.QueryResponse>(OnPVPQueryResponse);
        }

        /// <summary>
        /// Each info answer replaces its model's contents through ApplyInfo, then raises its event
        /// with no arguments.
        /// </summary>
        void OnRankingInfoResponse(Commands.Ranking.InfoResponse cmd)
        {
            ApplyInfo(RankingInfo, cmd.RankingInfo);
            if (OnRankingInfo != null)
            {
                OnRankingInfo();
            }
        }

        void OnRankingQueryResponse(Commands.Ranking.QueryResponse cmd)
        {
            if (OnRankingQuery != null)
            {
                // A null list reaches the handler as an empty list, together with the queried
                // event ID.
                OnRankingQuery(cmd.ID, cmd.List != null ? cmd.List : new List<RankingPlayer>());
            }
        }

        void OnSocialQueryResponse(Commands.Social.QueryResponse cmd)
        {
            // List holds player IDs and Value their data at the same index, so Value must be at
            // least as long as List; every snapshot gets the answer's single timestamp.
            // OnSocialUpdate is raised per player, then OnSocialQuery once, even when the list is
            // null.
            for (int i = 0; cmd.List != null && i < cmd.List.Count; ++i)
            {
                Snapshot snapshot = new Snapshot();
                snapshot.ID = cmd.List[i];
                snapshot.Data = cmd.Value[i];
                snapshot.UpdateTime = cmd.Timestamp;
                SocialInfo.Update(snapshot);
                if (OnSocialUpdate != null)
                {
                    OnSocialUpdate(snapshot.ID);
                }
            }
            if (OnSocialQuery != null)
            {
                OnSocialQuery();
            }
        }

        void OnSocialQueryRankResponse(Commands.Social.QueryRankResponse cmd)
        {
            if (cmd.List != null)
            {
                foreach (SocialPlayer player in cmd.List)
                {
                    // Keyed by public ID, so a player queried again replaces the earlier entry.
                    RankingInfo.Players[player.PublicID] = player;
                }
            }
            if (OnRankingPlayer != null)
            {
                OnRankingPlayer();
            }
        }

        void OnSocialRandomResponse(Commands.Social.RandomResponse cmd)
        {
            // A null list becomes empty; the list is stamped with CurrentTime, the device clock
            // offset to the server's time.
            SocialInfo.RandomList = cmd.List != null ? cmd.List : new List<string>();
            SocialInfo.RandomListUpdateTime = CurrentTime;
            if (OnSocialRandomQuery != null)
            {
                OnSocialRandomQuery(SocialInfo.RandomList);
            }
        }

        void OnSocialPurchaseHistoryResponse(Commands.Social.PurchaseHistoryResponse cmd)
        {
            // The history list is replaced with an empty one before the syncs are applied, so
            // nothing from an earlier answer stays in it; the handler gets GetPurchaseHistory's
            // result for the current time.
            SocialInfo.PurchaseHistoryList = new List<PurchaseHistory>();
            SocialInfo.PurchaseHistoryUpdateTime = CurrentTime;
            ApplySync(cmd.List);
            if (OnSocialPurchaseHistory != null)
            {
                OnSocialPurchaseHistory(SocialInfo.GetPurchaseHistory(CurrentTime));
            }
        }

        void OnFaithInfoResponse(Commands.Faith.InfoResponse cmd)
        {
            ApplyInfo(FaithInfo, cmd.FaithInfo);
            if (OnFaithInfo != null)
            {
                OnFaithInfo();
            }
        }

        /// <summary>
        /// The claim hands out faith materials; the handler gets each material's count before and
        /// after.
        /// </summary>
        void OnFaithClaimResponse(Commands.Faith.ClaimResponse cmd)
        {
            // Counts of every faith material are taken before the sync and compared after it; only
            // changed ones are reported, as (before, after): a count rising from 2 to 5 gives (2,
            // 5) under that item's ID. Items outside the tables' faith list are not reported.
            Dictionary<int, int> before = new Dictionary<int, int>();
            foreach (int id in Global.Tables.FaithItemIDs)
            {
                before[id] = ItemInfo.Count(id);
            }
            ApplySync(cmd.List);
            // The claim time comes from the answer's timestamp.
            FaithInfo.ClaimTime = cmd.Timestamp;
            Dictionary<int, ValuePair> diff = new Dictionary<int, ValuePair>();
            foreach (KeyValuePair<int, int> pair in before)
            {
                int count = ItemInfo.Count(pair.Key);
                if (count != pair.Value)
                {
                    diff[pair.Key] = ValuePair.Create(pair.Value, count);
                }
            }
            if (OnFaithClaim != null)
            {
                OnFaithClaim(diff);
            }
        }

        void OnFaithBeginProduceResponse(Commands.Faith.BeginProduceResponse cmd)
        {
            ApplySync(cmd.List);
            if (OnFaithUpdate != null)
            {
                OnFaithUpdate();
            }
        }

        void OnFaithEndProduceResponse(Commands.Faith.EndProduceResponse cmd)
        {
            // Syncs are applied first; OnFaithEndProduce, with the answer's ID, is raised before
            // the general OnFaithUpdate.
            ApplySync(cmd.List);
            if (OnFaithEndProduce != null)
            {
                OnFaithEndProduce(cmd.ID);
            }
            if (OnFaithUpdate != null)
            {
                OnFaithUpdate();
            }
        }

        void OnTacticsEnableResponse(Commands.Tactics.EnableResponse cmd)
        {
            // Syncs are applied first, so the tactics model is current when the handler gets the
            // enabled ID.
            ApplySync(cmd.List);
            if (OnTacticsEnable != null)
            {
                OnTacticsEnable(cmd.ID);
            }
        }

        void OnPVPInfoResponse(Commands.PVP.InfoResponse cmd)
        {
            ApplyInfo(PVPInfo, cmd.PVPInfo);
            if (OnPVPInfo != null)
            {
                OnPVPInfo();
            }
        }

        void OnPVPUpdateResponse(Commands.PVP.UpdateResponse cmd)
        {
            ApplyInfo(PVPInfo, cmd.PVPInfo);
            if (OnPVPUpdate != null)
            {
                OnPVPUpdate();
            }
        }

        void OnPVPQueryResponse(Commands.PVP.QueryResponse cmd)
        {
            // A null list becomes empty; the revenge target is taken from the answer's Value.
            PVPInfo.PlayerList = cmd.List != null ? cmd.List : new List<PVPPlayer>();
            PVPInfo.RevengeTarget = cmd.Value;
            if (OnPVPQuery != null)
            {
                OnPVPQuery();
            }
        }
    }
}
