/*
 * Precomputes quest designs from the tables and uses them to roll new quest runs: one weighted
 * event per round, a drop and an optional luck drop. It also holds the fixed per-turn story events
 * of quests, crusade regeneration and the schedule-window parsing shared with Gacha. The
 * endless-tower bonus is here too, its type and group pairs shuffled per seed and rotated by day.
 * Setup must run after Drop.Setup, because it copies drop pools from Drop.Get, and before any
 * other call, since the static maps start out null.
 */
using System;
using System.Collections.Generic;
using ConstData = Veltetor.CSAGA.ConstData;

namespace Veltetor.CSAGA.Calc
{
    public class Quest : Calculator
    {
        /// <summary>
        /// Same cumulative-weight pick as Drop.DropGroup, over quest events.
        /// </summary>
        private class QuestEventGroup
        {
            private int weights;
            private List<ConstData.QuestEvent> list = new List<ConstData.QuestEvent>();

            public QuestEventGroup() { }

            public void Add(ConstData.QuestEvent ev)
            {
                weights += ev.n_VALUE;
                list.Add(ev);
            }

            public ConstData.QuestEvent Select()
            {
                int random = MathUtils.Random.Next(weights);
                int known = 0;
                foreach (ConstData.QuestEvent raw in list)
                {
                    known += raw.n_VALUE;
                    if (random < known)
                    {
                        return raw;
                    }
                }
                if (list.Count == 0)
                {
                    return null;
                }
                return list[list.Count - 1];
            }
        }

        private class QuestDesign
        {
            /// <summary>
            /// Keyed by round index 0 to Rounds - 1; each group holds the events whose step mask
            /// includes that round.
            /// </summary>
            public Dictionary<int, QuestEventGroup> Groups;
            public Drop.DropGroup DropGroup;
            public ConstData.QuestDesign Rawdata;

            public QuestDesign() { }

            public int ID
            {
                get
                {
                    return Rawdata.n_ID;
                }
            }

            public int Rounds
            {
                get
                {
                    return Rawdata.n_STEP;
                }
            }

            public ConstData.QuestEvent SelectEvent(int round)
            {
                QuestEventGroup group = null;
                if (Groups.TryGetValue(round, out group))
                {
                    return group.Select();
                }
                return null;
            }

            public int CalcDrop()
            {
                if (DropGroup == null) return 0;
                ConstData.Drop drop = DropGroup.Next();
                if (drop == null) return 0;
                return drop.n_ID;
            }

            public int TriggerLimited()
            {
                // n_SPSTAGE_RATE is a percent chance; without a special stage id nothing triggers
                // and 0 is returned.
                if (Rawdata.n_SPSTAGE_ID > 0 && MathUtils.Random.Next(100) < Rawdata.n_SPSTAGE_RATE)
                {
                    return Rawdata.n_SPSTAGE_ID;
                }
                return 0;
            }
        }

        private static Dictionary<int, QuestDesign> quests;
        private static Dictionary<int, Dictionary<int, ConstData.Interactive>> events;
        private static List<ValuePair> infinityBonusProvider;

        public Quest() { }

        /// <summary>
        /// Returns null for an unknown quest. Rounds with no candidate event store 0. luck is a
        /// percent chance for a second, independent draw from the same drop pool, and Discover
        /// stays 0 for Crusade quests.
        /// </summary>
        public static QuestInstance Generate(int questId, int luck)
        {
            QuestDesign design = null;
            if (false == quests.TryGetValue(questId, out design))
            {
                return null;
            }
            QuestInstance instance = new QuestInstance();
            instance.QuestID = questId;
            instance.Point = design.Rawdata.n_POINT;
            if (design.Rawdata.n_QUEST_TYPE != QuestType.Crusade)
            {
                instance.Discover = design.Rawdata.n_DISCOVER;
            }
            instance.Events = new List<int>(design.Rounds);
            for (int i = 0; i < design.Rounds; i++)
            {
                ConstData.QuestEvent ev = design.SelectEvent(i);
                instance.Events.Add(ev != null ? ev.n_ID : 0);
            }
            instance.Drop = design.CalcDrop();
            // 触发幸运
            if (luck > 0 && MathUtils.Random.Next(100) < luck)
            {
                instance.LuckDrop = design.CalcDrop();
            }
            return instance;
        }

        public static int TriggerLimited(int questId)
        {
            QuestDesign design = null;
            if (false == quests.TryGetValue(questId, out design))
            {
                return 0;
            }
            return design.TriggerLimited();
        }

        public static int GetEvent(int questId, int round)
        {
            // Looks up the fixed quest-trigger event for this quest and round, giving 0 when
            // either is missing.
            Dictionary<int, ConstData.Interactive> map = DictionaryUtils.SafeGetValueNullable(events, questId);
            if (map == null)
            {
                return 0;
            }
            ConstData.Interactive ev = DictionaryUtils.SafeGetValueNullable(map, round);
            return ev != null ? ev.n_ID : 0;
        }

        /// <summary>
        /// Yields the quest's fixed events in the map's enumeration order, and nothing when the
        /// quest has none.
        /// </summary>
        public static IEnumerable<ConstData.Interactive> SelectEvents(int questId)
        {
            Dictionary<int, ConstData.Interactive> list = DictionaryUtils.SafeGetValueNullable(events, questId);
            if( list == null )
            {
                yield break;
            }
            foreach( var item in list)
            {
                yield return item.Value;
            }
        }

        /// <summary>
        /// Counts are kept multiplied by CrusadeScale, so partial regeneration shows as a fraction.
        /// An update from before the period begin resets to the initial amount, counted from begin.
        /// Example with CrusadeAdd 30 and scale 10: 45 minutes add floor(45 / 30 * 10) = 15, i.e.
        /// 1.5 units; the total is capped at CrusadeMax * scale.
        /// </summary>
        public static int CalcCrusadeCount(int count, DateTime updateTime, DateTime beginTime, DateTime currentTime)
        {
            int adjustCount = count;
            if (updateTime < beginTime)
            {
                adjustCount = Tables.CrusadeInital * Tables.CrusadeScale;
                updateTime = beginTime;
            }
            double elapsedMinutes = currentTime.Subtract(updateTime).TotalMinutes;
            int addCount = (int)Math.Floor(elapsedMinutes / (float)Tables.CrusadeAdd * Tables.CrusadeScale);
            return Math.Min(adjustCount + addCount, Tables.CrusadeMax * Tables.CrusadeScale);
        }

        internal static void Setup()
        {
            quests = new Dictionary<int, QuestDesign>(Tables.QuestDesign.Count);
            foreach (ConstData.QuestDesign data in Tables.QuestDesign.Select())
            {
                QuestDesign quest = new QuestDesign();
                quest.Rawdata = data;
                quest.Groups = new Dictionary<int, QuestEventGroup>();
                quest.DropGroup = Drop.Get(data.n_DROP);
                // Round i takes events from the design's event group whose n_EVENT_STEP has bit i
                // set: a step of 5 puts an event in rounds 0 and 2.
                for (int i = 0; i < quest.Rounds; i++)
                {
                    QuestEventGroup group = new QuestEventGroup();
                    int mask = (int)Math.Pow(2, i);
                    // The whole event table is scanned once per round of each quest.
                    foreach (ConstData.QuestEvent ev in Tables.QuestEvent.Select())
                    {
                        if (ev.n_GROUP != data.n_EVENT || (ev.n_EVENT_STEP & mask) == 0)
                        { 
                            continue;
                        }
                        group.Add(ev);
                    }
                    quest.Groups.Add(i, group);
                }
                // A duplicate design id makes Dictionary.Add throw.
                quests.Add(quest.ID, quest);
            }
            events = new Dictionary<int, Dictionary<int, ConstData.Interactive>>();
            foreach (ConstData.Interactive data in Tables.Interactive.Select(
                new Filter<ConstData.Interactive>(o => { return o.n_TRIGGER == InteractiveTrigger.Quest; })))
            {
                // Fixed events are keyed by quest then turn; a later row for the same turn
                // replaces the earlier one.
                Dictionary<int, ConstData.Interactive> map = DictionaryUtils.SafeGetValue(events, data.n_QUEST);
                map[data.n_TURN] = data;
            }
            // 重算无尽塔奖励
            infinityBonusProvider = new List<ValuePair>(20);
            // Builds the 20 pairs of a type flag 2^i (1 to 16) and a group flag 2^j (1 to 8) that
            // the tower bonus rotates through.
            for (int i = 0; i < 5; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    infinityBonusProvider.Add(ValuePair.Create((int)Math.Pow(2, i), (int)Math.Pow(2, j)));
                }
            }
        }

        /// <summary>
        /// Accepts only Quest, Crusade and PVP rows. When it returns false, beginTime and endTime
        /// keep the caller's values.
        /// </summary>
        public static bool ParseSchedulePeriod(ConstData.EventSchedule schedule, DateTime currentTime, ref DateTime beginTime, ref DateTime endTime)
        {
            if (schedule.n_TYPE != EventScheduleType.Quest &&
                schedule.n_TYPE != EventScheduleType.Crusade &&
                schedule.n_TYPE != EventScheduleType.PVP)
            {
                return false;
            }

            // 有固定活动周
            if (schedule.n_WEEKLY > 0)
            {
                // Weekly flags run from Monday at index 0 to Sunday at index 6; on an active day
                // the window starts today at n_START_TIME.
                ComplexI32 weekly = new ComplexI32 { Value = schedule.n_WEEKLY };
                DayOfWeek dow = currentTime.DayOfWeek;
                if (dow == DayOfWeek.Sunday)
                {
                    if (false == weekly[6]) return false;
                }
                else if (false == weekly[(int)dow - 1])
                {
                    return false;
                }
                beginTime = ParseBeginTime(currentTime.Year, currentTime.Month, currentTime.Day, schedule.n_START_TIME);
            }
            // 有固定上架周
            else if (schedule.n_START_DAY > 0)
            {
                beginTime = ParseBeginTime(schedule.n_START_DAY, schedule.n_START_TIME);
            }
            else
            { // 活动出错!
                return false;
            }
            endTime = beginTime.AddMinutes(schedule.n_DURATION);
            return true;
        }

        /// <summary>
        /// date is read as YYMMDD in the years from 2000 and time as HHMM, so a time of 1930 means
        /// 19:30; a date of 0 gives DateTime.MinValue.
        /// </summary>
        public static DateTime ParseBeginTime(int date, int time)
        {
            if (date == 0)
            {
                return DateTime.MinValue;
            }
            int year = date / 10000 + 2000, month = (date % 10000) / 100, day = (date % 100);
            return ParseBeginTime(year, month, day, time);
        }

        private static DateTime ParseBeginTime(int year, int month, int day, int time)
        {
            int hour = time / 100, minute = time % 100;
            return new DateTime(year, month, day, hour, minute, 0);
        }

        /// <summary>
        /// Returns a new shuffled copy of the pairs; each position i is swapped with the index
        /// taken from chaining MathUtils.Seed.Next from the seed, modulo the count.
        /// </summary>
        public static List<ValuePair> CalcInfinityBonus(long seed)
        {
            List<ValuePair> provider = new List<ValuePair>(infinityBonusProvider);
            int value = MathUtils.Seed.Next((int)seed);
            for (int i = 0; i < provider.Count; ++i)
            {
                value = MathUtils.Seed.Next(value);
                int index = value % provider.Count;
                ValuePair swap = provider[i];
                provider[i] = provider[index];
                provider[index] = swap;
            }
            return provider;
        }

        public static ValuePair CalcInfinityBonus(List<ValuePair> provider, DateTime beginTime, DateTime currentTime)
        {
            // Whole days between the two dates pick the pair, wrapping: day 23 with 20 pairs gives
            // index 3.
            int index = (int)(currentTime.Date.Subtract(beginTime.Date).TotalDays);
            return provider[index % provider.Count];
        }

        /// <summary>
        /// Each bonus applies once however many cards match it, and cards missing from the table
        /// are skipped; with TowerBonus 20, a team matching both gives 1.2 * 1.2 = 1.44.
        /// </summary>
        public static float CalcInfinityBonus(IEnumerable<int> cards, ValuePair bonus)
        {
            float typeAdd = 1.0f, groupAdd = 1.0f;
            foreach (int card in cards)
            {
                var data = Tables.Card[card];
                if (data == null)
                {
                    continue;
                }
                if (data.n_TYPE == bonus.Value1)
                {
                    typeAdd = 1.0f + Tables.TowerBonus * 0.01f;
                }
                if (data.n_GROUP == bonus.Value2)
                {
                    groupAdd = 1.0f + Tables.TowerBonus * 0.01f;
                }
            }
            return typeAdd * groupAdd;
        }
    }
}
