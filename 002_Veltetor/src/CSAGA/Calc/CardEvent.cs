/*
 * Sorts the interactive-event table into per-card lists by trigger and answers queries against
 * them. It makes a weighted random pick of the next event a card can play, given its favor and the
 * cards held. It also finds the index of an event in a card's list and runs a full eligibility
 * check that includes a prerequisite quest. Setup must run, through Calculator.Initialize, before
 * any query, since the dictionaries are static and start out null.
 */
using System;
using System.Collections.Generic;
using Veltetor.CSAGA.ConstData;

namespace Veltetor.CSAGA.Calc
{
    public class CardEvent : Calculator
    {
        /// <summary>
        /// Shared result for cards with no rows; it is handed to callers directly, so nothing may
        /// add to it.
        /// </summary>
        private static List<Interactive> empty = new List<Interactive>();
        private static Dictionary<int, List<Interactive>> common;
        private static Dictionary<int, List<Interactive>> contact;
        private static Dictionary<int, List<Interactive>> settlement;
        private static Dictionary<int, List<Interactive>> events;

        public enum Filter
        { 
            Common,
            Contact,
            Settlement,
        }

        internal static void Setup()
        {
            common = new Dictionary<int, List<Interactive>>();
            contact = new Dictionary<int, List<Interactive>>();
            settlement = new Dictionary<int, List<Interactive>>();
            events = new Dictionary<int, List<Interactive>>();
            // Each row is filed under its first card id. Common rows land in both common and
            // contact, so a contact draw also sees them, and triggers not listed here are left
            // out.
            foreach (Interactive data in Tables.Interactive.Select())
            {
                switch (data.n_TRIGGER)
                {
                    case InteractiveTrigger.Common:
                        Add(common, data);
                        Add(contact, data);
                        break;
                    case InteractiveTrigger.Choice:
                        Add(contact, data);
                        break;
                    case InteractiveTrigger.Settlement:
                        Add(settlement, data);
                        break;
                    case InteractiveTrigger.None:
                        Add(events, data);
                        break;
                }
            }
        }

        private static void Add(Dictionary<int, List<Interactive>> providerList, Interactive data)
        {
            List<Interactive> list = DictionaryUtils.SafeGetValue(providerList, data.n_CARDID[0]);
            list.Add(data);
        }

        private static List<Interactive> GetProvider(Dictionary<int, List<Interactive>> list, int cardId)
        {
            List<Interactive> provider = null;
            if (list.TryGetValue(cardId, out provider))
            {
                return provider;
            }
            return empty;
        }

        /// <summary>
        /// Lists only rows with trigger None, in table order, which GetIndex relies on for its
        /// positions.
        /// </summary>
        public static IEnumerable<Interactive> Select(int cardId)
        {
            return GetProvider(events, cardId);
        }

        public static int Next(Filter filter, int cardId, int favor, ICollection<int> cardList)
        {
            Dictionary<int, List<Interactive>> providerList = null;
            switch(filter)
            {
                case Filter.Contact:  providerList = contact; break;
                case Filter.Settlement:  providerList = settlement; break;
                case Filter.Common:  
                default: providerList = common; break;
            }

            List<Interactive> provider = GetProvider(providerList, cardId);
            // 符合条件的事件列表
            List<Interactive> choice = new List<Interactive>();
            // 权重
            int weights = 0;
            // 遍历来源数据
            foreach (Interactive data in provider)
            {
                // 判定羁绊
                if (data.n_FAVOR_MIN > 0 && favor < data.n_FAVOR_MIN ||
                    data.n_FAVOR_MAX > 0 && favor > data.n_FAVOR_MAX)
                {
                    // Reached when favor leaves the row's range; a bound of 0 means no limit, so
                    // MIN 0 and MAX 50 reject favor 70 but pass favor 10.
                    continue;
                }
                // 判断卡片
                bool allow = true;
                // Index 0 is the owning card itself, so only the extra card ids from index 1 on
                // must be among the held cards; zero slots are empty.
                for (int i = 1; i < data.n_CARDID.Length; ++i)
                {
                    int id = data.n_CARDID[i];
                    if (id == 0)
                    {
                        continue;
                    }
                    if (false == cardList.Contains(id))
                    {
                        allow = false;
                        break;
                    }
                }
                if (false == allow)
                {
                    continue;
                }
                
                // 符合条件，统计权重
                weights += data.n_RATE;
                choice.Add(data);
            }

            // Weighted pick: rates 3 and 5 give weights 8, and a roll of 4 passes the first row
            // (running total 3) and stops at the second (8 > 4).
            int random = MathUtils.Random.Next(weights);
            int known = 0;
            foreach (Interactive raw in choice)
            {
                known += raw.n_RATE;
                if (known > random)
                {
                    return raw.n_ID;
                }
            }

            // Reached when no row qualified, so 0 means no event.
            return 0;
        }

        /// <summary>
        /// Returns the zero-based position of the event in the card's Select list, or -1 when the
        /// card has no such event.
        /// </summary>
        public static int GetIndex(int cardId, int interactiveId)
        {
            int index = -1;
            foreach (Interactive data in Select(cardId))
            {
                index++;
                if (data.n_ID == interactiveId)
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Reports the first failed rule in this order: favor below the minimum, then any nonzero
        /// card id (the owner included) missing from ids, then a prerequisite quest for which
        /// questFinder returns null or which is not cleared. The favor maximum is not checked here.
        /// </summary>
        public static ErrorCode Check<T>(Interactive data, int kizuna, ICollection<int> ids, Finder<T> questFinder) where T : Internal.QuestStateObj
        {
            // 判定羁绊
            if (kizuna < data.n_FAVOR_MIN)
            {
                return ErrorCode.KizunaNotEnough;
            }
            // 判定卡牌
            foreach (int id in data.n_CARDID)
            {
                if (id == 0)
                {
                    continue;
                }
                if (false == ids.Contains(id))
                {
                    return ErrorCode.CardNotExists;
                }
            }
            // 判定副本
            if (data.n_PRE_QUEST > 0)
            {
                T record = questFinder(data.n_PRE_QUEST);
                if (record == null || false == record.IsCleared)
                {
                    return ErrorCode.QuestIllegal;
                }
            }

            return ErrorCode.Success;
        }
    }
}
