// Stand-in for the game's server: rankings, friends and PVP among this server's players; faith production and tactics.
using System;
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;
using Commands = Veltetor.CSAGA.Commands;

namespace GameServer
{
    public partial class Game
    {
        private const int RankingTopCount = 10;
        private const int RankingAround = 5;
        private const int RandomPlayerCount = 10;
        private const int PVPOpponentCount = 5;

        void RegisterSocial()
        {
            Register<Commands.Ranking.InfoRequest>(RankingInfo);
            Register<Commands.Ranking.QueryRequest>(RankingQuery);
            Register<Commands.Social.QueryRequest>(SocialQuery);
            Register<Commands.Social.QueryRankRequest>(SocialQueryRank);
            Register<Commands.Social.RandomRequest>(SocialRandom);
            Register<Commands.Social.PurchaseHistoryRequest>(SocialPurchaseHistory);
            Register<Commands.Faith.InfoRequest>(FaithInfo);
            Register<Commands.Faith.ClaimRequest>(FaithClaim);
            Register<Commands.Faith.BeginProduceRequest>(FaithBeginProduce);
            Register<Commands.Faith.EndProduceRequest>(FaithEndProduce);
            Register<Commands.Tactics.EnableRequest>(TacticsEnable);
            Register<Commands.PVP.InfoRequest>(PVPInfo);
            Register<Commands.PVP.UpdateRequest>(PVPUpdate);
            Register<Commands.PVP.QueryRequest>(PVPQuery);
        }

        /// <summary>
        /// The running event of that type whose quest is mainQuestId (any quest when 0); 0 if none.
        /// </summary>
        int CurrentEvent(EventScheduleType type, int mainQuestId)
        {
            foreach (EventSchedule schedule in Tables.Instance.EventSchedule.Select(o => o.n_TYPE == type))
            {
                DateTime begin = DateTime.MinValue;
                DateTime end = DateTime.MinValue;
                if ((mainQuestId == 0 || schedule.n_QUESTID == mainQuestId)
                    && Veltetor.CSAGA.Calc.Quest.ParseSchedulePeriod(schedule, Now, ref begin, ref end)
                    && begin <= Now && Now < end)
                {
                    return schedule.n_ID;
                }
            }
            return 0;
        }

        /// <summary>
        /// When the running event of that main quest ends; the end of today when none runs.
        /// </summary>
        DateTime EventEnd(int mainQuestId)
        {
            foreach (EventSchedule schedule in Tables.Instance.EventSchedule.Select(o => o.n_QUESTID == mainQuestId))
            {
                DateTime begin = DateTime.MinValue;
                DateTime end = DateTime.MinValue;
                if (Veltetor.CSAGA.Calc.Quest.ParseSchedulePeriod(schedule, Now, ref begin, ref end) && begin <= Now && Now < end)
                {
                    return end;
                }
            }
            return Now.Date.AddDays(1);
        }

        void AddEventPoint(Account account, int eventId, int point)
        {
            if (eventId == 0 || point == 0)
            {
                return;
            }
            Ranking ranking;
            if (!account.Rankings.TryGetValue(eventId, out ranking))
            {
                ranking = new Ranking();
                account.Rankings.Add(eventId, ranking);
            }
            ranking.Point += point;
        }

        List<Account> Ranked(int eventId)
        {
            List<Account> list = new List<Account>();
            foreach (Account account in accounts.Values)
            {
                if (account.HasPlayer && account.Rankings.ContainsKey(eventId))
                {
                    list.Add(account);
                }
            }
            list.Sort(delegate(Account lhs, Account rhs) { return rhs.Rankings[eventId].Point.CompareTo(lhs.Rankings[eventId].Point); });
            return list;
        }

        /// <summary>
        /// Each standing with the number of ranked players, the rank and the points that the player
        /// ranked just above has more.
        /// </summary>
        ICommand RankingInfo(Account account, Commands.Ranking.InfoRequest cmd)
        {
            foreach (KeyValuePair<int, Ranking> pair in account.Rankings)
            {
                List<Account> ranked = Ranked(pair.Key);
                int index = ranked.IndexOf(account);
                pair.Value.PlayerCount = ranked.Count;
                pair.Value.Rank = index + 1;
                pair.Value.Next = index > 0 ? ranked[index - 1].Rankings[pair.Key].Point - pair.Value.Point : 0;
            }
            return new Commands.Ranking.InfoResponse() { RankingInfo = account.EncodeRanking() };
        }

        /// <summary>
        /// Ranking type 0 lists the top players; any other the players around the asking one.
        /// </summary>
        ICommand RankingQuery(Account account, Commands.Ranking.QueryRequest cmd)
        {
            List<Account> ranked = Ranked(cmd.ID);
            int first = 0;
            int count = RankingTopCount;
            if (cmd.Category != 0)
            {
                first = Math.Max(0, ranked.IndexOf(account) - RankingAround);
                count = RankingAround * 2 + 1;
            }
            List<RankingPlayer> list = new List<RankingPlayer>();
            for (int i = first; i < ranked.Count && i < first + count; ++i)
            {
                RankingPlayer player = new RankingPlayer();
                player.PublicID = ranked[i].PublicID;
                player.CardID = FavoriteCard(ranked[i]).ID;
                player.Point = ranked[i].Rankings[cmd.ID].Point;
                player.Ranking = i;
                list.Add(player);
            }
            return new Commands.Ranking.QueryResponse() { ID = cmd.ID, List = list };
        }

        Card FavoriteCard(Account account)
        {
            Card card = account.Cards[account.FavoriteCard];
            return card != null ? card : account.Cards.List[0];
        }

        /// <summary>
        /// A player's snapshot: the name, the favourite card and the equipment on it.
        /// </summary>
        string EncodeSnapshot(Account account)
        {
            Snapshot snapshot = new Snapshot();
            Card card = FavoriteCard(account);
            snapshot.Name = account.Name;
            snapshot.Favorite.Obj = card;
            foreach (Veltetor.CSAGA.Data.Equipment equipment in account.Equipments.List)
            {
                if (equipment.CardSerial.Value == card.Serial.Value)
                {
                    snapshot.Equipments.Add(equipment);
                }
            }
            return snapshot.Serialize();
        }

        ICommand SocialQuery(Account account, Commands.Social.QueryRequest cmd)
        {
            Commands.Social.QueryResponse res = new Commands.Social.QueryResponse();
            res.List = new List<string>();
            res.Value = new List<string>();
            res.Timestamp = Now;
            foreach (string id in cmd.List != null ? cmd.List : new List<string>())
            {
                Account other = FindPlayer(id);
                if (other != null)
                {
                    res.List.Add(id);
                    res.Value.Add(EncodeSnapshot(other));
                }
            }
            return res;
        }

        ICommand SocialQueryRank(Account account, Commands.Social.QueryRankRequest cmd)
        {
            List<SocialPlayer> list = new List<SocialPlayer>();
            foreach (string id in cmd.List != null ? cmd.List : new List<string>())
            {
                Account other = FindPlayer(id);
                if (other != null)
                {
                    SocialPlayer player = new SocialPlayer();
                    player.PublicID = id;
                    player.Name = other.Name;
                    list.Add(player);
                }
            }
            return new Commands.Social.QueryRankResponse() { List = list };
        }

        ICommand SocialRandom(Account account, Commands.Social.RandomRequest cmd)
        {
            List<string> others = new List<string>();
            foreach (Account other in accounts.Values)
            {
                if (other != account && other.HasPlayer)
                {
                    others.Add(other.PublicID);
                }
            }
            List<string> list = new List<string>();
            while (others.Count > 0 && list.Count < RandomPlayerCount)
            {
                int index = random.Next(others.Count);
                list.Add(others[index]);
                others.RemoveAt(index);
            }
            return new Commands.Social.RandomResponse() { List = list };
        }

        ICommand SocialPurchaseHistory(Account account, Commands.Social.PurchaseHistoryRequest cmd)
        {
            List<ISyncData> list = new List<ISyncData>();
            foreach (KeyValuePair<int, DateTime> pair in account.SocialPurchases)
            {
                SyncSocialPurchase sync = new SyncSocialPurchase();
                sync.AricleID = pair.Key;
                sync.Timestamp = pair.Value;
                list.Add(sync);
            }
            return new Commands.Social.PurchaseHistoryResponse() { List = list };
        }

        ICommand FaithInfo(Account account, Commands.Faith.InfoRequest cmd)
        {
            return new Commands.Faith.InfoResponse() { FaithInfo = account.Faith.Serialize() };
        }

        /// <summary>
        /// The faith materials grown since the last claim (the project's faith rule) go to the
        /// player, one count of each material.
        /// </summary>
        ICommand FaithClaim(Account account, Commands.Faith.ClaimRequest cmd)
        {
            int count = (int)Veltetor.CSAGA.Calc.Faith.MaterialCount(account.Faith.ClaimTime, Now, 0);
            if (count <= 0)
            {
                throw new GameError(ErrorCode.FaithEmpty);
            }
            Changes changes = new Changes(account);
            foreach (int id in Tables.Instance.FaithItemIDs)
            {
                changes.AddItem(id, count);
            }
            account.Faith.ClaimTime = Now;
            return new Commands.Faith.ClaimResponse() { Timestamp = Now, List = changes.ToList() };
        }

        /// <summary>
        /// A slot the player's rank has opened produces from the given material counts, not all 0;
        /// the first result row the counts fit (else row 1) sets the time, and its drop group the
        /// product.
        /// </summary>
        ICommand FaithBeginProduce(Account account, Commands.Faith.BeginProduceRequest cmd)
        {
            Tables tables = Tables.Instance;
            if (cmd.Index < 0 || cmd.Index >= tables.FaithThresholds.Count || PlayerLV(account) < tables.FaithThresholds[cmd.Index])
            {
                throw new GameError(ErrorCode.IllegalOpertaion);
            }
            Veltetor.CSAGA.Data.Faith faith = account.Faith.List.Find(o => o.Index == cmd.Index);
            if (faith != null && faith.Serial != 0)
            {
                throw new GameError(ErrorCode.IllegalOpertaion);
            }
            List<int> counts = cmd.List != null ? cmd.List : new List<int>();
            int total = 0;
            for (int i = 0; i < counts.Count && i < tables.FaithItemIDs.Count; ++i)
            {
                if (counts[i] > tables.FaithMax)
                {
                    throw new GameError(ErrorCode.IllegalOpertaion);
                }
                if (account.ItemCount(tables.FaithItemIDs[i]) < counts[i])
                {
                    throw new GameError(ErrorCode.ItemNotEnough);
                }
                total += counts[i];
            }
            if (total <= 0)
            {
                throw new GameError(ErrorCode.IllegalOpertaion);
            }
            Changes changes = new Changes(account);
            for (int i = 0; i < counts.Count && i < tables.FaithItemIDs.Count; ++i)
            {
                Pay(account, changes, DropType.Item, counts[i], tables.FaithItemIDs[i]);
            }
            FaithResult result = tables.FaithResult.SelectFirst(delegate(FaithResult o)
            {
                for (int i = 0; i < 4; i++)
                {
                    int count = i < counts.Count ? counts[i] : 0;
                    if ((o.n_ITEMMIN[i] > 0 && count < o.n_ITEMMIN[i]) || (o.n_ITEMMAX[i] > 0 && count > o.n_ITEMMAX[i]))
                    {
                        return false;
                    }
                }
                return true;
            });
            if (result == null)
            {
                result = tables.FaithResult[1];
            }
            if (faith == null)
            {
                faith = new Veltetor.CSAGA.Data.Faith();
                faith.Index = cmd.Index;
                account.Faith.List.Add(faith);
            }
            faith.Serial = NextSerial();
            faith.Result = Veltetor.CSAGA.Calc.Drop.Next(result.n_ID);
            faith.EndTime = Now.AddSeconds(result.n_TIME);
            changes.Add(SyncOf(faith));
            return new Commands.Faith.BeginProduceResponse() { List = changes.ToList() };
        }

        ICommand FaithEndProduce(Account account, Commands.Faith.EndProduceRequest cmd)
        {
            Veltetor.CSAGA.Data.Faith faith = account.Faith.List.Find(o => o.Serial == cmd.Serial && o.Serial != 0);
            if (faith == null || faith.EndTime > Now)
            {
                throw new GameError(ErrorCode.IllegalOpertaion);
            }
            Changes changes = new Changes(account);
            int drop = faith.Result;
            GrantDrop(account, changes, drop);
            faith.Serial = 0;
            faith.Result = 0;
            faith.EndTime = DateTime.MinValue;
            changes.Add(SyncOf(faith));
            return new Commands.Faith.EndProduceResponse() { ID = drop, List = changes.ToList() };
        }

        static SyncFaith SyncOf(FaithObj faith)
        {
            SyncFaith sync = new SyncFaith();
            sync.List = new List<FaithObj>();
            sync.List.Add(faith);
            return sync;
        }

        static int PlayerLV(Account account)
        {
            PlayerInfo player = new PlayerInfo();
            player.DeSerialize(account.EncodePlayer());
            return player.LV;
        }

        /// <summary>
        /// A tactic is learned at the rank its row asks, for its materials.
        /// </summary>
        ICommand TacticsEnable(Account account, Commands.Tactics.EnableRequest cmd)
        {
            Veltetor.CSAGA.ConstData.Tactics tactics = Tables.Instance.Tactics[cmd.ID];
            if (tactics == null || account.Tactics.List.Contains(cmd.ID) || PlayerLV(account) < tactics.n_RANK)
            {
                throw new GameError(ErrorCode.TacticsIllegal);
            }
            for (int i = 0; i < tactics.n_MATERIAL.Length; ++i)
            {
                if (tactics.n_MATERIAL[i] > 0 && account.ItemCount(tactics.n_MATERIAL[i]) < tactics.n_COUNT[i])
                {
                    throw new GameError(ErrorCode.ItemNotEnough);
                }
            }
            Changes changes = new Changes(account);
            for (int i = 0; i < tactics.n_MATERIAL.Length; ++i)
            {
                if (tactics.n_MATERIAL[i] > 0)
                {
                    Pay(account, changes, DropType.Item, tactics.n_COUNT[i], tactics.n_MATERIAL[i]);
                }
            }
            Grant(account, changes, DropType.Tactics, 1, cmd.ID);
            return new Commands.Tactics.EnableResponse() { ID = cmd.ID, List = changes.ToList() };
        }

        ICommand PVPInfo(Account account, Commands.PVP.InfoRequest cmd)
        {
            account.PVP.EventID = CurrentEvent(EventScheduleType.PVP, 0);
            return new Commands.PVP.InfoResponse() { PVPInfo = account.PVP.Serialize() };
        }

        /// <summary>
        /// The defence waves must be the player's own cards; the last wave's card is the boss. A
        /// wave's skills are its card's, in pairs; a wave that picks none takes the first of each pair.
        /// </summary>
        ICommand PVPUpdate(Account account, Commands.PVP.UpdateRequest cmd)
        {
            if (cmd.List == null || cmd.List.Count == 0)
            {
                throw new GameError(ErrorCode.PVPQuestInvalid);
            }
            foreach (PVPWave wave in cmd.List)
            {
                if (wave.Card == null)
                {
                    throw new GameError(ErrorCode.PVPQuestInvalid);
                }
                Card card = FindCard(account, wave.Card.Serial.Value);
                wave.Card = card;
                wave.Luck = card.Luck;
                wave.Skills = new List<int>(card.Data.n_SKILL);
                if (wave.Selections.Count != wave.Skills.Count / 2)
                {
                    wave.Selections = new List<int>();
                    for (int i = 0; i + 1 < wave.Skills.Count; i += 2)
                    {
                        wave.Selections.Add(i);
                    }
                }
                wave.Equipments = account.Equipments.List.FindAll(o => o.CardSerial.Value == card.Serial.Value);
            }
            account.PVP.Waves = cmd.List;
            account.PVP.Boss = cmd.List[cmd.List.Count - 1].Card;
            account.PVP.EventID = CurrentEvent(EventScheduleType.PVP, 0);
            return new Commands.PVP.UpdateResponse() { PVPInfo = account.PVP.Serialize() };
        }

        PVPPlayer Opponent(Account account, Account other)
        {
            PVPPlayer player = new PVPPlayer();
            player.Name = other.Name;
            Ranking ranking;
            player.Point = other.Rankings.TryGetValue(account.PVP.EventID, out ranking) ? ranking.Point : 0;
            player.Boss = other.PVP.Boss;
            player.Waves = other.PVP.Waves;
            player.Ticket = NextSerial();
            account.Tickets[player.Ticket] = other.PublicID;
            return player;
        }

        Account FindOpponent(Account account, long ticket)
        {
            string id;
            return account.Tickets.TryGetValue(ticket, out id) ? FindPlayer(id) : null;
        }

        /// <summary>
        /// Offers other players with defence waves as opponents; with a history ticket, the
        /// player who attacked then is offered for revenge.
        /// </summary>
        ICommand PVPQuery(Account account, Commands.PVP.QueryRequest cmd)
        {
            account.PVP.EventID = CurrentEvent(EventScheduleType.PVP, 0);
            Commands.PVP.QueryResponse res = new Commands.PVP.QueryResponse();
            res.List = new List<PVPPlayer>();
            if (cmd.Ticket != 0)
            {
                Account attacker = FindOpponent(account, cmd.Ticket);
                PVPHistoryV2 history = account.PVP.HistoryList.Find(o => o.Ticket == cmd.Ticket);
                if (attacker == null || history == null)
                {
                    throw new GameError(ErrorCode.PVPQuestInvalid);
                }
                if (history.IsRevenged)
                {
                    throw new GameError(ErrorCode.PVPRevenged);
                }
                res.Value = Opponent(account, attacker);
                return res;
            }
            List<Account> others = new List<Account>();
            foreach (Account other in accounts.Values)
            {
                if (other != account && other.HasPlayer && other.PVP.Boss != null)
                {
                    others.Add(other);
                }
            }
            while (others.Count > 0 && res.List.Count < PVPOpponentCount)
            {
                int index = random.Next(others.Count);
                res.List.Add(Opponent(account, others[index]));
                others.RemoveAt(index);
            }
            return res;
        }

        /// <summary>
        /// The attacker wins the event points and the defender loses them; the defender's history
        /// records the attack, with a ticket for revenge.
        /// </summary>
        void WinPVP(Account account, long ticket)
        {
            Account defender = FindOpponent(account, ticket);
            if (defender == null)
            {
                return;
            }
            AddEventPoint(account, CurrentEvent(EventScheduleType.PVP, 0), PVPWinPoint);
            AddEventPoint(defender, CurrentEvent(EventScheduleType.PVP, 0), -PVPWinPoint);
            PVPHistoryV2 revenged = account.PVP.HistoryList.Find(o => FindOpponent(account, o.Ticket) == defender && !o.IsRevenged);
            if (revenged != null)
            {
                revenged.IsRevenged = true;
            }
            AddHistory(defender, account, false);
        }

        void LosePVP(Account account, long ticket)
        {
            Account defender = FindOpponent(account, ticket);
            if (defender != null)
            {
                AddHistory(defender, account, true);
            }
        }

        void AddHistory(Account defender, Account attacker, bool isDefenseWin)
        {
            PVPHistoryV2 history = new PVPHistoryV2();
            history.AttackName = attacker.Name;
            history.AttackCard = FavoriteCard(attacker).ID;
            history.IsDefenseWin = isDefenseWin;
            history.Point = isDefenseWin ? 0 : -PVPWinPoint;
            history.Timestamp = Now;
            history.Ticket = NextSerial();
            defender.Tickets[history.Ticket] = attacker.PublicID;
            defender.PVP.HistoryList.Add(history);
        }
    }
}
