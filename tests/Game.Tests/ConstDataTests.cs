/*
 * Checks the Calc rules against the shipped design tables without a server or UI: gacha schedule,
 * weighted drops, equipment rolls, faith materials, quest generation and bonuses, co-mission
 * triggers and card events. Each test first calls Load, which reads the tables and initialises the
 * calculator, and most tests then compare results with fixed values of the shipped data. The quest
 * test edits a loaded table and calls Initialize again so generation uses the edit. It then calls
 * Load to reread the files before its later asserts. The aliases at the top give short names to
 * types from the ConstData, Data and Internal namespaces and to Calc's Quest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Calc;
using Xunit;
using CalcQuest = Veltetor.CSAGA.Calc.Quest;
using EventSchedule = Veltetor.CSAGA.ConstData.EventSchedule;
using Interactive = Veltetor.CSAGA.ConstData.Interactive;
using MissionSubejct = Veltetor.CSAGA.Data.MissionSubejct;
using QuestEvent = Veltetor.CSAGA.ConstData.QuestEvent;
using QuestStateObj = Veltetor.CSAGA.Internal.QuestStateObj;
using Tables = Veltetor.CSAGA.ConstData.Tables;

namespace Game.Tests
{
    // The design rules (Calc) on the shipped design data.
    public class ConstDataTests
    {
        /// <summary>
        /// Returns the loaded tables so tests can read rows to compare against.
        /// </summary>
        private static Tables Load()
        {
            Tables tables = Tables.Load(Path.Combine(UnityEngine.Application.streamingAssetsPath, "ConstData"));
            Calculator.Initialize();
            return tables;
        }

        [Fact]
        public void GachaIdFollowsTheSchedulePeriod()
        {
            Tables tables = Load();
            GachaSchedule schedule = Gacha.GetGachaSchdule();
            DateTime open = new DateTime(2030, 6, 1);
            DateTime before = new DateTime(2019, 6, 1);
            EventSchedule regular = tables.EventSchedule[6];

            // Within the period, gacha 1 takes the weekly ID of schedule row 6; before it, gacha 1
            // takes the gacha list's own ID. Gacha 3 gives its ID only within the period and 0
            // before it.
            Assert.Equal(regular.n_WEEKLY, schedule.GetGachaID(1, open));
            Assert.Equal(tables.GachaList[1].n_GACHAID, schedule.GetGachaID(1, before));
            Assert.Equal(tables.GachaList[3].n_GACHAID, schedule.GetGachaID(3, open));
            Assert.Equal(0, schedule.GetGachaID(3, before));
            // The activity ends row 7's duration, in minutes, after begin time 200101 as parsed
            // with offset 0.
            Assert.Equal(CalcQuest.ParseBeginTime(200101, 0).AddMinutes(tables.EventSchedule[7].n_DURATION), schedule.ActivityEndTime);
        }

        [Fact]
        public void DropIsPickedByWeightAndPacksCardValue()
        {
            Tables tables = Load();
            HashSet<int> seen = new HashSet<int>();
            // 300 random weighted draws from group 1 must each stay in group 1 and together hit
            // all four of its entries.
            for (int i = 0; i < 300; i++)
            {
                int id = Drop.Next(1);
                Assert.Equal(1, tables.Drop[id].n_GROUP);
                seen.Add(id);
            }
            Assert.Equal(4, seen.Count);
            // An unknown group, 999, gives 0.
            Assert.Equal(0, Drop.Next(999));

            // Drop 4 becomes a card gift whose Value1 packs 2 × 1000 + 4 × 100 + 1 = 2401 and
            // whose Value2 is 5; drop 2 becomes an item gift with Value1 2.
            Veltetor.CSAGA.Data.Gift card = Drop.ToGift(4);
            Assert.Equal(DropType.Card, card.Type);
            Assert.Equal(2 * 1000 + 4 * 100 + 1, card.Value1);
            Assert.Equal(5, card.Value2);
            Veltetor.CSAGA.Data.Gift item = Drop.ToGift(2);
            Assert.Equal(DropType.Item, item.Type);
            Assert.Equal(2, item.Value1);
        }

        [Fact]
        public void EquipmentRollStaysWithinItsRanges()
        {
            Tables tables = Load();
            Veltetor.CSAGA.ConstData.Item sword = tables.Item[101];
            // 50 rolls of item 101: HP, Atk and Rev stay within their ranges, Chg is 0 or in
            // range, and Counter, when rolled, is in range with a counter type of 1 or 4.
            for (int i = 0; i < 50; i++)
            {
                Veltetor.CSAGA.Data.Equipment equip = Equipment.Generate<Veltetor.CSAGA.Data.Equipment>(101);
                Assert.InRange(equip[PropertyID.Hp], sword.n_HP_MIN, sword.n_HP_MAX);
                Assert.InRange(equip[PropertyID.Atk], sword.n_ATK_MIN, sword.n_ATK_MAX);
                Assert.InRange(equip[PropertyID.Rev], sword.n_REV_MIN, sword.n_REV_MAX);
                Assert.True(equip[PropertyID.Chg] == 0 || equip[PropertyID.Chg] >= sword.n_CHG_MIN && equip[PropertyID.Chg] <= sword.n_CHG_MAX);
                if (equip[PropertyID.Counter] != 0)
                {
                    Assert.InRange(equip[PropertyID.Counter], sword.n_COUNTER_MIN, sword.n_COUNTER_MAX);
                    Assert.Contains(equip[PropertyID.CounterType], new int[] { 1, 4 });
                }
            }
            // A single roll of item 102 must have Chg from 2 to 4 and no counter.
            Veltetor.CSAGA.Data.Equipment ring = Equipment.Generate<Veltetor.CSAGA.Data.Equipment>(102);
            Assert.InRange(ring[PropertyID.Chg], 2, 4);
            Assert.Equal(0, ring[PropertyID.Counter]);
        }

        [Fact]
        public void FaithMaterialCountIsCappedAndBonused()
        {
            Load();
            DateTime claim = new DateTime(2030, 1, 1, 8, 0, 0);
            // 150 minutes give 2.5, one per hour; a 0.5 bonus multiplies that by 1.5 to give 3.75;
            // 20 hours would give 20 but stop at the cap of 8.
            Assert.Equal(2.5f, Faith.MaterialCount(claim, claim.AddMinutes(150), 0f));
            Assert.Equal(3.75f, Faith.MaterialCount(claim, claim.AddMinutes(150), 0.5f));
            Assert.Equal(8f, Faith.MaterialCount(claim, claim.AddHours(20), 0f));
        }

        [Fact]
        public void QuestIsGeneratedFromItsDesign()
        {
            Tables tables = Load();
            // Quest 2001 with 100 points yields three rounds. Each round's event is from group 1
            // and has that round's bit set in n_EVENT_STEP, e.g. round 2 needs bit value 4.
            QuestInstance quest = CalcQuest.Generate(2001, 100);
            Assert.Equal(3, quest.Events.Count);
            for (int round = 0; round < quest.Events.Count; round++)
            {
                QuestEvent ev = tables.QuestEvent[quest.Events[round]];
                Assert.Equal(1, ev.n_GROUP);
                Assert.NotEqual(0, ev.n_EVENT_STEP & (1 << round));
            }
            // Both drops come from group 1 and the points are kept. Discover is 3 here but 0 for
            // quest 2301, and an unknown quest ID gives null.
            Assert.Equal(1, tables.Drop[quest.Drop].n_GROUP);
            Assert.Equal(1, tables.Drop[quest.LuckDrop].n_GROUP);
            Assert.Equal(100, quest.Point);
            Assert.Equal(3, quest.Discover);
            Assert.Equal(0, CalcQuest.Generate(2301, 0).Discover);
            Assert.Null(CalcQuest.Generate(99999, 0));
            // A round that no event of the quest's group is marked for gets no event.
            tables.QuestDesign[2001].n_STEP = 4;
            // Initialize runs again so generation uses the edited step count of 4.
            Calculator.Initialize();
            Assert.Equal(0, CalcQuest.Generate(2001, 0).Events[3]);
            // Rereads the files so the edit does not carry into the asserts below.
            Load();
            Assert.Equal(7, CalcQuest.GetEvent(1001, 0));

            // The 20260101 argument yields 20 value pairs; begin and end times 44 hours apart pick
            // the very instance at index 2, as Assert.Same checks.
            List<ValuePair> provider = CalcQuest.CalcInfinityBonus(20260101L);
            Assert.Equal(20, provider.Count);
            DateTime begin = new DateTime(2030, 1, 1, 10, 0, 0);
            ValuePair bonus = CalcQuest.CalcInfinityBonus(provider, begin, begin.AddDays(1).AddHours(20));
            Assert.Same(provider[2], bonus);
            // Pair (1, 1) against single IDs: 1 gives 1.44, 5 gives 1.2 and 2 gives 1, each
            // checked to three decimals.
            ValuePair fireFighter = ValuePair.Create(1, 1);
            Assert.Equal(1.44f, CalcQuest.CalcInfinityBonus(new int[] { 1 }, fireFighter), 3);
            Assert.Equal(1.2f, CalcQuest.CalcInfinityBonus(new int[] { 5 }, fireFighter), 3);
            Assert.Equal(1f, CalcQuest.CalcInfinityBonus(new int[] { 2 }, fireFighter), 3);
        }

        [Fact]
        public void CoMissionProgressFollowsItsSubjects()
        {
            Load();
            List<MissionSubejct> subjects = new List<MissionSubejct>();
            // Mission 100 gets subjects 1 to 5 at indexes 0 to 4, plus a second subject with ID 1
            // at index 5 and progress 10.
            for (int id = 1; id <= 5; id++)
            {
                subjects.Add(new MissionSubejct { ID = id, MissionID = 100, Index = id - 1 });
            }
            subjects.Add(new MissionSubejct { ID = 1, Progress = 10, MissionID = 100, Index = 5 });

            // Quest 1001 with {1, 2, 0, 0, 0} triggers subjects 1, 2 and 5 in that order; quest
            // 1002 triggers one subject with ID 1 for {3, 1, …} and none for {2, 3, …}.
            Assert.Equal(new int[] { 1, 2, 5 }, SubjectIDs(CoMission.TriggerQuest(subjects, 1001, new List<int> { 1, 2, 0, 0, 0 })));
            Assert.Equal(new int[] { 1 }, SubjectIDs(CoMission.TriggerQuest(subjects, 1002, new List<int> { 3, 1, 0, 0, 0 })));
            Assert.Empty(SubjectIDs(CoMission.TriggerQuest(subjects, 1002, new List<int> { 2, 3, 0, 0, 0 })));

            // Gift call (1, 1, 2) gives one sync with count 2, serial 100 (the mission ID) and
            // index 2; with 2 as its first value it triggers nothing. Talk with 1 triggers subject
            // 4, and with 2 nothing.
            List<SyncMission> gifts = new List<SyncMission>(CoMission.TriggerGift(subjects, 1, 1, 2));
            Assert.Single(gifts);
            Assert.Equal(2, gifts[0].Count);
            Assert.Equal(100, gifts[0].Serial);
            Assert.Equal(2, gifts[0].Index);
            Assert.Empty(SubjectIDs(CoMission.TriggerGift(subjects, 2, 1, 2)));
            Assert.Equal(new int[] { 4 }, SubjectIDs(CoMission.TriggerTalk(subjects, 1)));
            Assert.Empty(SubjectIDs(CoMission.TriggerTalk(subjects, 2)));
        }

        /// <summary>
        /// Collects SubjectID in the order the enumeration yields them, which the array asserts
        /// compare exactly; an empty input gives an empty array.
        /// </summary>
        private static int[] SubjectIDs(IEnumerable<SyncMission> missions)
        {
            List<int> ids = new List<int>();
            foreach (SyncMission mission in missions)
            {
                ids.Add(mission.SubjectID);
            }
            return ids.ToArray();
        }

        [Fact]
        public void CardEventIsSelectedAndChecked()
        {
            Tables tables = Load();
            List<int> owners = new List<int>();
            // Select(1) yields rows 5 and 6 in that order; GetIndex(1, 6) is 1, matching 6's place
            // in that selection, and 1 is not in it, so it gives -1.
            foreach (Interactive row in CardEvent.Select(1))
            {
                owners.Add(row.n_ID);
            }
            Assert.Equal(new int[] { 5, 6 }, owners.ToArray());
            Assert.Equal(1, CardEvent.GetIndex(1, 6));
            Assert.Equal(-1, CardEvent.GetIndex(1, 1));
            // Next picks 1 for the common filter with 50 and list {1}, 4 for the settlement
            // filter, and 0 for the common filter on 3.
            Assert.Equal(1, CardEvent.Next(CardEvent.Filter.Common, 1, 50, new List<int> { 1 }));
            Assert.Equal(4, CardEvent.Next(CardEvent.Filter.Settlement, 1, 0, new List<int>()));
            Assert.Equal(0, CardEvent.Next(CardEvent.Filter.Common, 3, 0, new List<int>()));

            // Row 5 is checked against Kizuna, the held card list and the quest state found by ID.
            // Each refusal below changes one input from the passing case: Kizuna 100 instead of
            // 300, card list {2} instead of {1}, or no quest state.
            Interactive memory = tables.Interactive[5];
            QuestStateObj cleared = new QuestStateObj { QuestID = 1001, IsCleared = true };
            Finder<QuestStateObj> found = delegate (int id) { return id == 1001 ? cleared : null; };
            Finder<QuestStateObj> none = delegate (int id) { return null; };
            Assert.Equal(ErrorCode.KizunaNotEnough, CardEvent.Check(memory, 100, new List<int> { 1 }, found));
            Assert.Equal(ErrorCode.CardNotExists, CardEvent.Check(memory, 300, new List<int> { 2 }, found));
            Assert.Equal(ErrorCode.QuestIllegal, CardEvent.Check(memory, 300, new List<int> { 1 }, none));
            Assert.Equal(ErrorCode.Success, CardEvent.Check(memory, 300, new List<int> { 1 }, found));
        }
    }
}
