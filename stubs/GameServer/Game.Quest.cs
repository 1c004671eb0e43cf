// Stand-in for the game's server: quests, generated at their begin with the project's quest rules and settled at their end.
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
        private const int ExpPerQuestLevel = 10;
        private const int CrystalPerQuestLevel = 5;
        private const int KizunaPerQuest = 10;
        private const int LimitedQuestDays = 1;
        private const int PVPWinPoint = 10;

        void RegisterQuest()
        {
            Register<Commands.Quest.BeginRequest>(BeginQuest);
            Register<Commands.Quest.EndRequest>(EndQuest);
            Register<Commands.Quest.QueryCrusadeRequest>(QueryCrusade);
        }

        QuestInstance Generate(Account account, int questId, int luck)
        {
            QuestDesign design = Tables.Instance.QuestDesign[questId];
            if (design == null)
            {
                throw new GameError(ErrorCode.QuestNotExists);
            }
            if (design.n_PRE_QUEST != 0 && !account.IsCleared(design.n_PRE_QUEST))
            {
                throw new GameError(ErrorCode.QuestIllegal);
            }
            QuestInstance quest = Veltetor.CSAGA.Calc.Quest.Generate(questId, luck);
            if (quest == null)
            {
                throw new GameError(ErrorCode.QuestNotExists);
            }
            quest.Serial = NextSerial();
            account.CurrentQuest = quest;
            account.CurrentMembers = new List<long>();
            account.CurrentTicket = 0;
            account.CurrentRescue = false;
            return quest;
        }

        /// <summary>
        /// The team must be the player's own cards; the leader's luck decides the chance of the
        /// luck drop. A shared quest costs a crusade point and is refused without one; a begin with
        /// the rescue flag takes a rescue point while one is left.
        /// </summary>
        ICommand BeginQuest(Account account, Commands.Quest.BeginRequest cmd)
        {
            List<Card> members = new List<Card>();
            foreach (long serial in cmd.List != null ? cmd.List : new List<long>())
            {
                if (serial != 0)
                {
                    members.Add(FindCard(account, serial));
                }
            }
            if (members.Count == 0)
            {
                throw new GameError(ErrorCode.CardIllegal);
            }
            if (cmd.Ticket != 0 && FindOpponent(account, cmd.Ticket) == null)
            {
                throw new GameError(ErrorCode.PVPQuestInvalid);
            }
            Tables tables = Tables.Instance;
            QuestDesign design = tables.QuestDesign[cmd.ID];
            if (design != null && design.n_COUNT > 0 && GetLimited(account, design).PlayCount >= design.n_COUNT / 10)
            {
                throw new GameError(ErrorCode.QuestExhausted);
            }
            int crusade = CrusadeCount(account);
            if (cmd.Serial != 0 && crusade < tables.CrusadeScale)
            {
                throw new GameError(ErrorCode.QuestPointNotEnough);
            }
            PlayerData luck = tables.Player[members[0].Luck];
            QuestInstance quest = Generate(account, cmd.ID, luck != null ? luck.n_LUCK_DROP : 0);
            foreach (Card card in members)
            {
                account.CurrentMembers.Add(card.Serial.Value);
            }
            account.CurrentTicket = cmd.Ticket;
            List<ISyncData> syncs = new List<ISyncData>();
            if (cmd.Serial != 0)
            {
                account.Crusade.Count = crusade - tables.CrusadeScale;
                account.Crusade.UpdateTime = Now;
                syncs.Add(SyncOf(account.Crusade));
            }
            int rescue = RescueCount(account);
            account.CurrentRescue = cmd.Flag && rescue >= tables.HelpScale;
            if (account.CurrentRescue)
            {
                account.RescueCount = rescue - tables.HelpScale;
                account.RescueUpdateTime = Now;
                syncs.Add(SyncRescueOf(account));
            }
            return new Commands.Quest.BeginResponse() { QuestInfo = quest, List = syncs };
        }

        /// <summary>
        /// The crusade points in scaled units, refilled since the running crusade event began.
        /// </summary>
        int CrusadeCount(Account account)
        {
            DateTime begin = DateTime.MinValue;
            DateTime end = DateTime.MinValue;
            EventSchedule schedule = Tables.Instance.EventSchedule[CurrentEvent(EventScheduleType.Crusade, 0)];
            if (schedule != null)
            {
                Veltetor.CSAGA.Calc.Quest.ParseSchedulePeriod(schedule, Now, ref begin, ref end);
            }
            return Veltetor.CSAGA.Calc.Quest.CalcCrusadeCount(account.Crusade.Count, account.Crusade.UpdateTime, begin, Now);
        }

        /// <summary>
        /// The rescue points in scaled units as the client's QuestInfo.Rescue counts them: the rescue
        /// event with the latest end among those begun resets them at its begin, then they refill;
        /// 0 when no rescue event has begun.
        /// </summary>
        int RescueCount(Account account)
        {
            Tables tables = Tables.Instance;
            int count = 0;
            DateTime last = DateTime.MinValue;
            foreach (EventSchedule item in tables.EventSchedule.Select(o => o.n_TYPE == EventScheduleType.Rescue && o.n_START_DAY > 0))
            {
                DateTime begin = Veltetor.CSAGA.Calc.Quest.ParseBeginTime(item.n_START_DAY, item.n_START_TIME);
                if (Now < begin || last > begin.AddMinutes(item.n_DURATION))
                {
                    continue;
                }
                last = begin.AddMinutes(item.n_DURATION);
                if (account.RescueUpdateTime < begin)
                {
                    account.RescueUpdateTime = begin;
                    account.RescueCount = tables.HelpInital * tables.HelpScale;
                }
                int add = (int)Math.Floor(Now.Subtract(account.RescueUpdateTime).TotalMinutes / tables.HelpAdd * tables.HelpScale);
                count = Math.Min(account.RescueCount + add, tables.HelpMax * tables.HelpScale);
            }
            return count;
        }

        /// <summary>
        /// A cleared quest gives the player exp and crystals and each member card exp and kizuna
        /// by the quest's level, its drops, its challenge flags, a chance of a triggered quest and
        /// its event points; every play counts toward a play limit.
        /// </summary>
        ICommand EndQuest(Account account, Commands.Quest.EndRequest cmd)
        {
            QuestInstance quest = account.CurrentQuest;
            if (quest == null || quest.Serial != cmd.Serial)
            {
                throw new GameError(ErrorCode.QuestNotMatch);
            }
            account.CurrentQuest = null;
            QuestDesign design = Tables.Instance.QuestDesign[quest.QuestID];
            Changes changes = new Changes(account);
            List<int> drops = new List<int>();
            int point = 0;
            if (design.n_COUNT > 0)
            {
                LimitedQuestObj played = GetLimited(account, design);
                ++played.PlayCount;
                changes.Add(SyncOf(played));
            }
            if (cmd.IsSucc)
            {
                QuestState state = account.GetQuest(quest.QuestID);
                if (state == null)
                {
                    state = new QuestState();
                    state.QuestID = quest.QuestID;
                    state.Complex = new ComplexI32();
                    account.Quests.Add(state);
                }
                state.IsCleared = true;
                state.LastPlayTime = Now;
                state.Complex.Value |= 1 | ChallengeFlags(quest.QuestID, cmd.List);
                SyncQuest sync = new SyncQuest();
                sync.QuestID = quest.QuestID;
                sync.Complex = state.Complex.Value;
                changes.Add(sync);

                int exp = design.n_LEVEL * ExpPerQuestLevel;
                changes.AddProperty(PropertyID.Exp, exp);
                changes.AddProperty(PropertyID.Crystal, design.n_LEVEL * CrystalPerQuestLevel);
                foreach (long serial in account.CurrentMembers)
                {
                    Card card = account.Cards[serial];
                    if (card != null)
                    {
                        changes.SetCard(card, PropertyID.Exp, card.Exp + exp);
                        changes.SetCard(card, PropertyID.Kizuna, card.Kizuna + KizunaPerQuest);
                    }
                }
                foreach (int drop in new int[] { quest.Drop, quest.LuckDrop })
                {
                    if (drop != 0)
                    {
                        drops.Add(drop);
                        GrantDrop(account, changes, drop);
                    }
                }
                int limited = Veltetor.CSAGA.Calc.Quest.TriggerLimited(quest.QuestID);
                if (limited != 0)
                {
                    LimitedQuestObj obj = new LimitedQuestObj();
                    obj.QuestID = limited;
                    obj.EndTime = Now.AddDays(LimitedQuestDays);
                    account.Limited[limited] = obj;
                    changes.Add(SyncOf(obj));
                }
                account.Crusade.Discover += quest.Discover;
                point = design.n_POINT;
                if (account.DailyPointDate != Now.Date)
                {
                    account.DailyPointDate = Now.Date;
                    account.DailyPoint = 0;
                }
                account.DailyPoint += point;
                AddEventPoint(account, CurrentEvent(EventScheduleType.Quest, design.n_MAIN_QUEST), point);
                DiscoverCrusade(account, quest);
                if (account.CurrentTicket != 0)
                {
                    WinPVP(account, account.CurrentTicket);
                }
            }
            else if (account.CurrentTicket != 0)
            {
                LosePVP(account, account.CurrentTicket);
            }
            account.Tickets.Remove(account.CurrentTicket);
            Commands.Quest.EndResponse res = new Commands.Quest.EndResponse();
            res.IsSucc = cmd.IsSucc;
            res.Value = drops;
            res.List = changes.ToList();
            res.PurchaseInfo = account.EncodePurchase();
            res.Value1 = point;
            res.Value2 = quest.Discover;
            res.Value3 = account.DailyPoint;
            res.Category = account.CurrentRescue ? (cmd.IsSucc ? RescueState.Succ : RescueState.Fail) : RescueState.None;
            return res;
        }

        /// <summary>
        /// The play record of a quest with a play limit: a triggered quest keeps its own; an event
        /// quest's record lasts as long as its event runs today.
        /// </summary>
        LimitedQuestObj GetLimited(Account account, QuestDesign design)
        {
            LimitedQuestObj obj;
            if (!account.Limited.TryGetValue(design.n_ID, out obj) || obj.EndTime <= Now)
            {
                obj = new LimitedQuestObj();
                obj.QuestID = design.n_ID;
                obj.EndTime = EventEnd(design.n_MAIN_QUEST);
                account.Limited[design.n_ID] = obj;
            }
            return obj;
        }

        static SyncLimitedQuest SyncOf(LimitedQuestObj obj)
        {
            SyncLimitedQuest sync = new SyncLimitedQuest();
            sync.List = new List<LimitedQuestObj>();
            sync.List.Add(obj);
            return sync;
        }

        static SyncCrusade SyncOf(Crusade crusade)
        {
            SyncCrusade sync = new SyncCrusade();
            sync.Count = crusade.Count;
            sync.UpdateTime = crusade.UpdateTime;
            return sync;
        }

        static SyncRescue SyncRescueOf(Account account)
        {
            SyncRescue sync = new SyncRescue();
            sync.Count = account.RescueCount;
            sync.UpdateTime = account.RescueUpdateTime;
            return sync;
        }

        /// <summary>
        /// Challenge i of a quest (in table order) is bit i + 1; the client reports each met
        /// challenge as its length, its ID and the values that met it.
        /// </summary>
        int ChallengeFlags(int questId, List<int> values)
        {
            List<int> met = new List<int>();
            for (int i = 0; values != null && i < values.Count; i += values[i] + 1)
            {
                if (values[i] > 0 && i + 1 < values.Count)
                {
                    met.Add(values[i + 1]);
                }
            }
            int flags = 0;
            int index = 0;
            foreach (Challenge challenge in Tables.Instance.Challenge.Select(o => o.n_STAGEID == questId))
            {
                if (met.Contains(challenge.n_ID))
                {
                    flags |= 1 << (index + 1);
                }
                ++index;
            }
            return flags;
        }

        ICommand QueryCrusade(Account account, Commands.Quest.QueryCrusadeRequest cmd)
        {
            account.Crusade.QuestList = SharedCrusades(account);
            return new Commands.Quest.QueryCrusadeResponse() { Crusade = account.Crusade.Serialize() };
        }
    }
}
