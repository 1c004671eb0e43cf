/*
 * Tests the client data models: quests, contacts, trophies, equipment, cards and more, each run
 * against table files written per test. ModelWorld.Start writes an empty file for every table,
 * overwrites the ones a test passes, loads them, initializes the calculator and constructs a
 * GameService. Later reads of the service and current time go through Global.Service. Copy pushes
 * a model through its text form and RoundTrip through its binary stream form. Most tests therefore
 * check what survives serialization, and how sync entries merge into a model already loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;
using Veltetor.CSAGA.Services;
using Xunit;

namespace Game.Tests
{
    using QuestSettlement = Veltetor.CSAGA.QuestSettlement;

    static class ModelWorld
    {
        // Starts a game service on a new device, with tables read from the given (name, text)
        // pairs; every other table is empty.
        public static void Start(params string[] files)
        {
            TestLoop.Start();
            // A fresh folder per call, so one test never reads tables another wrote.
            string dir = Path.Combine(Path.GetTempPath(), "model-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Every Tables property gets an empty file, so each table exists even when a test
            // supplies no rows for it.
            foreach (PropertyInfo property in typeof(Veltetor.CSAGA.ConstData.Tables).GetProperties())
            {
                File.WriteAllText(Path.Combine(dir, property.Name + ".txt"), string.Empty);
            }
            foreach (string name in new string[] { "Scalar", "Variable", "SystemText", "ErrorText" })
            {
                File.WriteAllText(Path.Combine(dir, name + ".txt"), string.Empty);
            }
            // files holds name/text pairs. The loop steps by two, and the i + 1 bound skips an odd
            // trailing name. Each pair overwrites the empty file written above.
            for (int i = 0; i + 1 < files.Length; i += 2)
            {
                File.WriteAllText(Path.Combine(dir, files[i] + ".txt"), files[i + 1]);
            }
            Veltetor.CSAGA.ConstData.Tables.Load(dir);
            Veltetor.CSAGA.Calc.Calculator.Initialize();
            // The folder is removed right after loading, so everything must already be read out of
            // the files by the time these calls return.
            Directory.Delete(dir, true);
            new GameService(new SystemServiceProvider());
        }

        public static int Day(DateTime time)
        {
            // Packs a date as (years since 2000) × 10000 + month × 100 + day, the form the
            // EventSchedule rows below use for n_START_DAY. For example, 12 years past 2000, month
            // 3, day 7 gives 120307.
            return (time.Year - 2000) * 10000 + time.Month * 100 + time.Day;
        }

        public static T Copy<T>(T source) where T : SerializableObject, new()
        {
            T result = new T();
            // The assert makes a failed text read fail the calling test at this point, instead of
            // returning an empty model.
            Assert.True(result.DeSerialize(source.Serialize()));
            return result;
        }

        /// <summary>
        /// Unlike Copy, this ignores what DeSerialize reports and simply returns the object that
        /// was read.
        /// </summary>
        public static T RoundTrip<T>(T source) where T : ISerializable, new()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The output stream is closed before ms.ToArray(), so the bytes are read only
                // after all writes are done.
                using (OutputStream output = new OutputStream(ms))
                {
                    source.Serialize(output);
                }
                using (InputStream input = new InputStream(ms.ToArray()))
                {
                    T result = new T();
                    result.DeSerialize(input);
                    return result;
                }
            }
        }
    }

    public class QuestInfoTests
    {
        /// <summary>
        /// Design rows: 101–401 are type 3 with main quests 100–400, and 301 alone has n_COUNT 0.
        /// 500 and 501 are type 2 under main quest 50.
        /// </summary>
        const string Designs = "n_ID\tn_QUEST_TYPE\tn_MAIN_QUEST\tn_COUNT\n101\t3\t100\t10\n201\t3\t200\t10\n301\t3\t300\t0\n302\t3\t300\t10\n401\t3\t400\t10\n500\t2\t50\t10\n501\t2\t50\t10\n";

        /// <summary>
        /// Returns a QuestInfo that has gone through DeSerialize rather than only the constructor.
        /// </summary>
        static QuestInfo Loaded()
        {
            return ModelWorld.Copy(new QuestInfo());
        }

        [Fact]
        public void SchedulesKeepPointEventsThreeDaysPastTheirEnd()
        {
            DateTime now = DateTime.Now;
            int past = ModelWorld.Day(now.AddDays(-5));
            // Events 1 and 2 start five days back with the same duration and differ only in
            // n_POINT (10 vs 0). Event 3 runs longer, and event 4 starts two days ahead.
            string schedules = "n_ID\tn_TYPE\tn_QUESTID\tn_START_DAY\tn_START_TIME\tn_DURATION\tn_POINT\n"
                + "1\t1\t100\t" + past + "\t0\t4320\t10\n"
                + "2\t1\t200\t" + past + "\t0\t4320\t0\n"
                + "3\t1\t300\t" + past + "\t0\t14400\t0\n"
                + "4\t1\t400\t" + ModelWorld.Day(now.AddDays(2)) + "\t0\t60\t0\n";
            ModelWorld.Start("QuestDesign", Designs, "EventSchedule", schedules);
            QuestInfo info = Loaded();

            List<int> ids = new List<int>();
            foreach (LimitedQuest item in info.SelectLimited())
            {
                ids.Add(item.QuestID);
            }
            // 101 stays because its event has points, while 201 drops out. Both quests of the
            // still-running event 3 are listed, and the not-yet-started 401 is absent.
            Assert.Equal(new List<int> { 101, 301, 302 }, ids);
            // 301 is the design row with n_COUNT 0, and it reports IsInfinity.
            Assert.True(info.GetLimited(301).IsInfinity);
            Assert.Null(info.GetLimited(201));

            // A synced scheduled entry makes the next read rebuild and carry its play count.
            info.ApplyChange(new List<LimitedQuestObj> { new LimitedQuestObj { QuestID = 302, EndTime = now.AddDays(1), PlayCount = 4 } });
            Assert.Equal(4, info.GetLimited(302).PlayCount);
        }

        [Fact]
        public void LimitedQuestsPastTheirEndAreLeftOut()
        {
            DateTime now = DateTime.Now;
            ModelWorld.Start("QuestDesign", Designs);
            QuestInfo info = new QuestInfo();
            info.ApplyChange(new SyncLimitedQuest
            {
                List = new List<LimitedQuestObj>
                {
                    new LimitedQuestObj { QuestID = 500, EndTime = now.AddHours(1), PlayCount = 2 },
                    new LimitedQuestObj { QuestID = 501, EndTime = now.AddHours(-1) },
                    new LimitedQuestObj { QuestID = 999, EndTime = now.AddHours(1) },
                }
            });
            // 500 ends in an hour, keeps its synced PlayCount and takes MainQuestID 50 from its
            // design row.
            LimitedQuest quest = info.GetLimited(500);
            Assert.Equal(2, quest.PlayCount);
            Assert.Equal(50, quest.MainQuestID);
            Assert.False(quest.IsOverdue);
            // 501 ended an hour ago and is left out. 999 has no design row, so the one open quest
            // is 500.
            Assert.Null(info.GetLimited(501));
            List<LimitedQuest> open = new List<LimitedQuest>(info.SelectLimited());
            Assert.Single(open);
        }

        [Fact]
        public void RescueCounterRefillsOverTimeAndResetsAtTheEventStart()
        {
            DateTime now = DateTime.Now;
            DateTime begin = now.Date.AddDays(-1);
            // Rescue scalars: max 5, initial 2, scale 10 and add 60. The type-3 event starts at
            // begin, one day back.
            ModelWorld.Start(
                "Scalar", "s_NAME\ts_VALUE\nHelpMax\t5\nHelpInital\t2\nHelpScale\t10\nHelpAdd\t60\n",
                "EventSchedule", "n_ID\tn_TYPE\tn_QUESTID\tn_START_DAY\tn_START_TIME\tn_DURATION\n1\t3\t0\t" + ModelWorld.Day(begin) + "\t0\t4320\n");
            QuestInfo info = Loaded();

            // The raw count 20 divided by scale 10 gives 2. Ninety minutes at one per 60 adds 1,
            // for 3. The next point is due at minute 120, about 30 minutes from now.
            info.ApplyChange(new SyncRescue { Count = 20, UpdateTime = now.AddMinutes(-90) });
            Rescue rescue = info.Rescue;
            Assert.Equal(5, rescue.Max);
            Assert.Equal(3, rescue.Count);
            Assert.InRange((rescue.NextUpdateTime - now).TotalMinutes, 29, 31);

            // The update time is before the event start, so the counter resets: time moves to
            // begin and the raw count to initial 2 × scale 10 = 20. The day since begin then
            // refills it to the cap of 5.
            info.ApplyChange(new SyncRescue { Count = 0, UpdateTime = begin.AddDays(-1) });
            Assert.Equal(5, info.Rescue.Count);
            Assert.Equal(begin, info.RescueUpdateTime);
            Assert.Equal(20, info.RescueCount);
        }

        [Fact]
        public void QuestEndClearsTheQuestAndNamesTheTriggeredQuest()
        {
            ModelWorld.Start();
            QuestInfo info = new QuestInfo();
            info.Current = new QuestInstance { QuestID = 7 };
            QuestSettlement settlement = new QuestSettlement { IsSucc = true };
            settlement.SyncLimitedQuest = new SyncLimitedQuest
            {
                List = new List<LimitedQuestObj> { new LimitedQuestObj { QuestID = 7 }, new LimitedQuestObj { QuestID = 9 } }
            };
            // Quest 7 is the one just played. The other listed quest, 9, is named as the triggered
            // quest.
            info.OnQuestEnd(settlement);
            Assert.Same(settlement, info.Settlement);
            Assert.Equal(9, settlement.TriggerQuestID);
            Assert.True(info[7].IsCleared);
            // Reading info[8] works for a quest never played and reports it as not cleared.
            Assert.False(info[8].IsCleared);

            info.Current = new QuestInstance { QuestID = 8 };
            // A failed settlement does not clear quest 8, and the list then holds entries for both
            // 7 and 8.
            info.OnQuestEnd(new QuestSettlement { IsSucc = false });
            Assert.False(info[8].IsCleared);
            Assert.Equal(2, info.List.Count);
        }

        [Fact]
        public void ChallengeFlagsAccumulateAndRoundTripThroughItsText()
        {
            ModelWorld.Start();
            QuestInfo info = new QuestInfo();
            info.ApplyChange(new SyncQuest { QuestID = 7, Complex = 2 });
            // Complex 2 and then 8 accumulate to bits 1 and 3 rather than the second replacing the
            // first.
            info.ApplyChange(new SyncQuest { QuestID = 7, Complex = 8 });
            info.ApplyChange(new SyncRescue { Count = 13, UpdateTime = new DateTime(2026, 1, 2, 3, 4, 5) });
            QuestInfo copy = ModelWorld.Copy(info);
            Assert.Equal(13, copy.RescueCount);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), copy.RescueUpdateTime);
            QuestState state = copy[7];
            // With bits 1 and 3 set, these asserts match IsChallegeFinish(n) reading bit n + 1 and
            // the indexer reading bit n directly.
            Assert.True(state.IsChallegeFinish(0));
            Assert.False(state.IsChallegeFinish(1));
            Assert.True(state.IsChallegeFinish(2));
            Assert.True(state[3]);
        }
    }

    public class SocialInfoTests
    {
        [Fact]
        public void ContactsInTheListAndTheMapStayApart()
        {
            ModelWorld.Start("Card", "n_ID\tn_RARE\n1\t3\n");
            SocialInfo source = new SocialInfo();
            // A Complex of 1 marks a follow and 1 << 16 a fan, so the source has one follow (A)
            // and one fan (B).
            source.List.Add(new Fellow { PublicID = "A", Complex = new ComplexI32 { Value = 1 } });
            source.List.Add(new Fellow { PublicID = "B", Complex = new ComplexI32 { Value = 1 << 16 } });
            SocialInfo info = new SocialInfo();
            // A SocialInfo is overdue until it has been loaded.
            Assert.True(info.IsOverdue);
            Assert.True(info.DeSerialize(source.Serialize()));
            Assert.False(info.IsOverdue);
            Assert.Equal("A", info["A"].PublicID);
            Assert.Equal(1, info.FollowCount);

            // Adding C twice raises FollowCount only once, to 2. C is still not found through the
            // string indexer, which reads contacts apart from this list.
            info.Add(new Fellow { PublicID = "C", Complex = new ComplexI32 { Value = 1 } });
            info.Add(new Fellow { PublicID = "C", Complex = new ComplexI32 { Value = 1 } });
            Assert.Equal(2, info.FollowCount);
            Assert.Null(info["C"]);

            Snapshot payload = new Snapshot();
            payload.Name = "Dora";
            payload.Favorite.Obj = new Card { Serial = Serial.Create(55), ID = 1 };
            payload.Equipments.Add(new EquipmentObj { ID = 900, Slot = 1, Hp = 10 });
            // The snapshot's Data is a whole serialized Snapshot, and Update unpacks it into
            // contact D. This does not change FollowCount.
            info.Update(new Snapshot { ID = "D", Data = payload.Serialize(), UpdateTime = DateTime.Now });
            Fellow fellow = info["D"];
            Assert.Equal("Dora", fellow.Name);
            // The unpacked favorite card points back to its fellow and is marked external. It
            // takes rare 3 from the Card table and carries the slot-1 equipment. That equipment
            // records serial 55 as its card.
            Assert.Same(fellow, fellow.Card.Owner);
            Assert.True(fellow.Card.Serial.IsExternal);
            Assert.Equal(3, fellow.Card.Rare);
            Assert.Equal(10, fellow.Card.GetEquipment(1).Hp);
            Assert.Equal(55, fellow.Equipments[0].CardSerial.Value);
            Assert.Equal(2, info.FollowCount);
        }

        [Fact]
        public void PurchaseHistoryListsTodaysArticles()
        {
            ModelWorld.Start();
            DateTime today = DateTime.Now.Date;
            SocialInfo info = new SocialInfo();
            // This first purchase is logged before the list is replaced, so it does not appear
            // among the three entries checked below.
            info.ApplyChange(new SyncSocialPurchase { AricleID = 1, Timestamp = today });

            info.PurchaseHistoryList = new List<PurchaseHistory>
            {
                new PurchaseHistory { ID = 1, Timestamp = today.AddHours(-1) },
                new PurchaseHistory { ID = 2, Timestamp = today.AddDays(-2) },
            };
            info.ApplyChange(new SyncSocialPurchase { AricleID = 3, Timestamp = today.AddMinutes(1) });
            // Article 2 already has an entry from two days back. Syncing it again updates that
            // entry instead of adding one, so the count is 3, not 4.
            info.ApplyChange(new SyncSocialPurchase { AricleID = 2, Timestamp = today.AddMinutes(2) });
            Assert.Equal(3, info.PurchaseHistoryList.Count);
            // Only entries stamped today (2 and 3) are returned; article 1's entry falls in the
            // previous day.
            Assert.Equal(new List<int> { 2, 3 }, info.GetPurchaseHistory(today.AddHours(10)));
        }
    }

    public class FellowTests
    {
        [Fact]
        public void RelationComesFromTwoBitsAndPointsCountOncePerDay()
        {
            // Follow points are 20 for FP_FOLLOW and 5 for FP_NORMAL.
            ModelWorld.Start("Variable", "s_NAME\tf_VALUE\nFP_FOLLOW\t20\nFP_NORMAL\t5\n");
            string id = Guid.NewGuid().ToString("N");
            // Both bits set (1 and 1 << 16) give CrossFollow. The high bit alone gives Fans, the
            // low bit alone gives Follow, and neither gives None.
            Fellow mutual = new Fellow { PublicID = id, Complex = new ComplexI32 { Value = 1 | 1 << 16 } };
            Fellow fan = new Fellow { PublicID = "fan", Complex = new ComplexI32 { Value = 1 << 16 } };
            Assert.Equal(Relation.CrossFollow, mutual.Relation);
            Assert.Equal(Relation.Fans, fan.Relation);
            Assert.Equal(Relation.Follow, new Fellow { Complex = new ComplexI32 { Value = 1 } }.Relation);
            Assert.Equal(Relation.None, new Fellow().Relation);
            Assert.Equal(20, mutual.Point);
            Assert.Equal(5, fan.Point);

            DateTime now = Global.Service.CurrentTime;
            FellowCache cache = LocalObject<FellowCache>.Instance;
            // Once the id is in the day's cache, a second add is refused and the mutual contact's
            // Point drops to 0. The entry is not seen on the next day.
            Assert.True(cache.Add(id, now));
            Assert.False(cache.Add(id, now));
            Assert.Equal(0, mutual.Point);
            Assert.False(cache.Contains(id, now.AddDays(1)));
        }

        [Fact]
        public void FellowTurnsOverdueAfterThreeMinutes()
        {
            ModelWorld.Start();
            Fellow fellow = new Fellow();
            Assert.True(fellow.IsOverdue);
            fellow.UpdateTime = Global.Service.CurrentTime.AddMinutes(-2);
            // After 2 minutes the contact is still fresh; after 4 it is overdue.
            Assert.False(fellow.IsOverdue);
            fellow.UpdateTime = Global.Service.CurrentTime.AddMinutes(-4);
            Assert.True(fellow.IsOverdue);

            TacticsInfo tactics = new TacticsInfo();
            tactics.ApplyChange(new SyncTactics { TacticsID = 3 });
            Assert.Equal(new List<int> { 3 }, tactics.List);
        }
    }

    public class InfinityInfoTests
    {
        [Fact]
        public void RecordsOlderThanTheEventCountAsZero()
        {
            ModelWorld.Start();
            DateTime now = Global.Service.CurrentTime;
            InfinityInfo info = new InfinityInfo();
            info.Update(10, 7);
            // The record for event 10 counts when the event began before it was written and reads
            // 0 when the event begins later. Other event ids also read 0.
            Assert.Equal(7, info.Current(10, now.AddDays(-1)));
            Assert.Equal(0, info.Current(10, now.AddHours(1)));
            Assert.Equal(0, info.Current(11, now.AddDays(-1)));
            // A new InfinityInfo still reads 7, so the record outlives the instance that wrote it.
            Assert.Equal(7, new InfinityInfo().Current(10, now.AddDays(-1)));
        }

        [Fact]
        public void PointOnlyRisesWithinADay()
        {
            ModelWorld.Start();
            DateTime now = DateTime.Now.Date.AddHours(12);
            InfinityInfo info = new InfinityInfo();
            Assert.Null(info.Bonus(now));
            info.ApplyChange(new SyncInfinity { EventID = 1, Seed = 5, BeginTime = now.Date, Point = 500, UpdateTime = now });
            Assert.NotNull(info.Bonus(now));
            // A lower point later the same day does not replace 500. On the next day 300 holds,
            // and asking about the earlier day then gives 0.
            info.ApplyChange(new SyncInfinityPoint { Point = 300, UpdateTime = now.AddHours(1) });
            Assert.Equal(500, info.Point(now));
            info.ApplyChange(new SyncInfinityPoint { Point = 300, UpdateTime = now.AddDays(1) });
            Assert.Equal(300, info.Point(now.AddDays(1)));
            Assert.Equal(0, info.Point(now));
        }
    }

    public class TrophyInfoTests
    {
        [Fact]
        public void LoadingAdvancesGroupsAndSplitsOffTheDailies()
        {
            // Trophy groups by n_IDSET: 10 has three steps and 20 has two. 30 has legacy type 2,
            // 40 type 3 and 50 type 5.
            ModelWorld.Start("Trophy", "n_ID\tn_IDSET\tn_LEGACY_TYPE\n1001\t10\t1\n1002\t10\t1\n1003\t10\t1\n2001\t20\t1\n2002\t20\t1\n3001\t30\t2\n4001\t40\t3\n5001\t50\t5\n");
            TrophyInfo source = new TrophyInfo();
            source.List.Add(10, new Trophy { Current = 1001, Progress = 3 });
            source.List.Add(20, new Trophy { Current = 2002 });
            source.List.Add(30, new Trophy { Current = 3001, Progress = 4, UpdateTime = DateTime.Now.AddDays(-1) });
            source.List.Add(40, new Trophy { Progress = 2 });
            TrophyInfo info = new TrophyInfo();
            Assert.True(info.DeSerialize(source.Serialize()));

            // Group 10 moves from 1001 to 1002 and keeps progress 3. Group 20, at its last step
            // 2002, is gone. Group 50 appears at 5001 without being in the source, while 30 and 40
            // move out of List.
            Assert.Equal(new List<int> { 10, 50 }, new List<int>(info.List.Keys));
            Assert.Equal(1002, info.List[10].Current);
            Assert.Equal(3, info.List[10].Progress);
            Assert.Equal(5001, info.List[50].Current);
            // The type-2 group becomes the daily entry with its progress reset from 4 to 0; its
            // stored update time is a day back. The type-3 group becomes the daily counter and
            // keeps progress 2.
            Assert.Equal(30, info.Daily[0].Group);
            Assert.Equal(0, info.Daily[0].Progress);
            Assert.Equal(40, info.DailyCounter.Group);
            Assert.Equal(2, info.DailyCounter.Progress);
        }
    }

    public class FaithInfoTests
    {
        [Fact]
        public void SyncMergesByIndex()
        {
            ModelWorld.Start();
            DateTime claim = new DateTime(2026, 5, 6, 7, 8, 9);
            FaithInfo source = new FaithInfo();
            source.ClaimTime = claim;
            source.List.Add(new Faith { Index = 0, Serial = 1 });
            source.List.Add(new Faith { Index = 1, Serial = 2 });
            FaithInfo info = new FaithInfo();
            Assert.True(info.DeSerialize(source.Serialize()));
            Assert.Equal(claim, info.ClaimTime);

            info.ApplyChange(new SyncFaith
            {
                List = new List<FaithObj>
                {
                    new FaithObj { Index = 0, Serial = 5, Result = 9, EndTime = claim },
                    new FaithObj { Index = 3, Serial = 6 },
                }
            });
            // Index 0 is updated in place and index 3 is added, while index 1 is untouched: three
            // entries.
            Assert.Equal(3, info.List.Count);
            Faith first = info.List.Find(o => o.Index == 0);
            Assert.Equal(5, first.Serial);
            Assert.Equal(9, first.Result);
            Assert.Equal(2, info.List.Find(o => o.Index == 1).Serial);
            Assert.Equal(6, info.List.Find(o => o.Index == 3).Serial);
        }
    }

    public class GalleryInfoTests
    {
        [Fact]
        public void SyncRequestGoesOnlyWithNewCards()
        {
            GameServer.Server server = TestServer.Start();
            ModelWorld.Start();
            int sent = 0;
            // Counts each time the service reports busy, and the tests use that as the number of
            // requests sent.
            Global.Service.OnBusy += delegate(bool busy) { sent += busy ? 1 : 0; };
            GalleryInfo gallery = new GalleryInfo();
            // With no new cards, TriggerEvent sends nothing.
            gallery.TriggerEvent();
            Assert.Equal(0, sent);

            gallery.Add(3);
            gallery.Add(5);
            // The repeated 3 is kept once, and a single request goes out for both cards. The new
            // GalleryInfo below reads 3 and 5, so the list persists beyond this instance.
            gallery.Add(3);
            gallery.TriggerEvent();
            server.Stop();
            Assert.Equal(1, sent);
            Assert.False(gallery.HasNewData);
            Assert.Equal(new List<int> { 3, 5 }, new GalleryInfo().List);
        }
    }

    public class EquipmentInfoTests
    {
        [Fact]
        public void SyncAddsThenDeletesThenUpdates()
        {
            ModelWorld.Start();
            EquipmentInfo info = new EquipmentInfo();
            info.List.Add(new Equipment { Serial = 3, ID = 900 });
            info.ApplyChange(new SyncEquipment
            {
                AddList = new List<EquipmentObj> { new EquipmentObj { Serial = 5, ID = 901, Hp = 10 } },
                DeleteList = new List<long> { 3, 99 },
                UpdateList = new List<EquipmentDiff> { EquipmentDiff.Create(5, PropertyID.Hp, 10, 15), EquipmentDiff.Create(3, PropertyID.Hp, 0, 1) },
            });
            // Serial 5 is added and 3 deleted, and the missing 99 is ignored. The update for 3
            // comes after the delete and does not bring it back, while 5's Hp goes from 10 to 15.
            Assert.Single(info.List);
            Assert.Null(info[3]);
            Assert.Equal(15, info[5].Hp);
            Assert.Equal(901, info[5].ID);
        }

        [Fact]
        public void DiffRoundTripsAndMovesTheItem()
        {
            EquipmentDiff diff = EquipmentDiff.Create(5, PropertyID.Atk, 1, 4);
            diff.CardSerial = new Int64ValuePair { OriginValue = 0, NewValue = 77 };
            EquipmentDiff copy = ModelWorld.RoundTrip(diff);
            Assert.Equal(5, copy.Serial);
            Assert.Equal(77, copy.CardSerial.NewValue);
            // A diff with no card serial reads back with a null CardSerial.
            Assert.Null(ModelWorld.RoundTrip(EquipmentDiff.Create(5, PropertyID.Atk, 1, 4)).CardSerial);

            Equipment item = new Equipment { Serial = 5, Atk = 1 };
            // Applying the diff sets Atk to the new value 4 and the card serial to 77.
            item.ApplyChange(copy);
            Assert.Equal(4, item.Atk);
            Assert.Equal(77, item.CardSerial.Value);
        }
    }

    public class GiftInfoTests
    {
        [Fact]
        public void RemoveTakesTheFirstGiftWithTheSerial()
        {
            ModelWorld.Start();
            GiftInfo source = new GiftInfo();
            foreach (long serial in new long[] { 1, 2, 2 })
            {
                source.List.Add(new Gift { Serial = serial, Type = DropType.Gem, Value1 = 10 });
            }
            GiftInfo info = new GiftInfo();
            Assert.True(info.DeSerialize(source.Serialize()));
            // Of the two gifts with serial 2, only one is removed. Removing the absent serial 9
            // changes nothing.
            info.Remove(2);
            info.Remove(9);
            Assert.Equal(2, info.List.Count);
            Assert.Equal(DropType.Gem, info.List[1].Type);
        }
    }

    public class CooperateMissionTests
    {
        [Fact]
        public void RoundTripKeepsFieldOrderAndClaimState()
        {
            DateTime begin = new DateTime(2026, 3, 4, 5, 6, 7);
            CooperateMission mission = new CooperateMission
            {
                Serial = 4,
                Subjects = new List<MissionSubejct> { new MissionSubejct { ID = 1, Progress = 2 }, new MissionSubejct { ID = 3 } },
                State = new MissionState { IsClaimed = true },
                BeginTime = begin,
                Progress = 5,
                Point = 60,
            };
            CooperateMission copy = ModelWorld.RoundTrip(mission);
            Assert.Equal(4, copy.Serial);
            Assert.Equal(2, copy.Subjects[0].Progress);
            Assert.Equal(3, copy.Subjects[1].ID);
            Assert.True(copy.State.IsClaimed);
            Assert.Equal(begin, copy.BeginTime);
            Assert.Equal(5, copy.Progress);
            Assert.Equal(60, copy.Point);
        }
    }

    public class QuestInstanceTests
    {
        [Fact]
        public void PointAndDiscoverStayOnTheClient()
        {
            QuestInstance quest = new QuestInstance { Serial = 8, QuestID = 101, Events = new List<int> { 1, 2 }, Drop = 3, LuckDrop = 4, Point = 50, Discover = 6 };
            // Rounds comes from the two events. LuckDrop survives the round trip, while Point and
            // Discover read back as 0.
            QuestInstance copy = ModelWorld.RoundTrip(quest);
            Assert.Equal(2, copy.Rounds);
            Assert.Equal(4, copy.LuckDrop);
            Assert.Equal(0, copy.Point);
            Assert.Equal(0, copy.Discover);
        }
    }

    public class CardTests
    {
        /// <summary>
        /// Level rows: exp thresholds 0, 100, 300 and 600; stat rates 100, 150, 200 and 250; level
        /// caps 3, 4, 5 and 6.
        /// </summary>
        const string Balance = "n_ID\tn_EXP\tn_RATE\tn_LV_MAX\n1\t0\t100\t3\n2\t100\t150\t4\n3\t300\t200\t5\n4\t600\t250\t6\n";

        [Fact]
        public void CalcFollowsTheBalanceRowsAndTheLuckPlus()
        {
            ModelWorld.Start(
                "Card", "n_ID\tn_RARE\tn_HP\tn_ATK\tn_REV\n1\t1\t100\t50\t20\n",
                "CardBalance", Balance,
                "Player", "n_ID\tn_HP_PLUS\tn_ATK_PLUS\tn_REV_PLUS\n2\t30\t10\t5\n");
            Card card = CardUtils.GenerateDummy(1, 2, 150);
            CardProperty p = card.Calc();
            // Exp 150 lies between the thresholds 100 and 300, so the level is 2 and Next is 300.
            // ExpProgress is (150 − 100) / (300 − 100) = 0.25. HP and ATK scale by rate 150: 100 →
            // 150 and 50 → 75. LVMax 4 matches row 2's cap.
            Assert.Equal(2, p.LV);
            Assert.Equal(4, p.LVMax);
            Assert.Equal(300, p.Next);
            Assert.Equal(0.25f, p.ExpProgress);
            Assert.Equal(150, p.HP);
            Assert.Equal(75, p.Atk);

            p = card.Calc(150, 2, 2);
            // Player row 2's n_HP_PLUS of 30 is added on top of 150, giving 180.
            Assert.Equal(180, p.HP);
            Assert.Equal(30, p.HPPlus);

            p = card.Calc(1000, 1, 0);
            // Exp 1000 is past every threshold, but the level stops at 3, row 1's cap, with
            // ExpProgress 1.
            Assert.Equal(3, p.LV);
            Assert.Equal(1f, p.ExpProgress);
            Assert.Equal(300, CardUtils.CalcExp(1, 3));
            Assert.False(card.IsFormal);
            Assert.Empty(card.SelectEquipment());
        }

        [Fact]
        public void AppendAddsEquipmentAndKeepsWhatItAdded()
        {
            CardProperty p = new CardProperty { HP = 100, Atk = 50, Rev = 20, Charge = 100 };
            // The null entry is skipped. HP, ATK and Rev add their item values and record the
            // added amounts. Charge adds 15, and ChargeDiff keeps each item's charge as a list.
            p.Append(new List<Equipment> { new Equipment { Hp = 10, Atk = 5 }, null, new Equipment { Rev = 3, Chg = 15 } });
            Assert.Equal(110, p.HP);
            Assert.Equal(10, p.HPDiff);
            Assert.Equal(55, p.Atk);
            Assert.Equal(3, p.RevDiff);
            Assert.Equal(115, p.Charge);
            Assert.Equal(new List<int> { 15 }, p.ChargeDiff);
        }
    }

    public class CrusadeTests
    {
        [Fact]
        public void PointsRefillOverTimeUpToTheMax()
        {
            // Crusade scalars: max 5, initial 1, scale 10 and add 60.
            ModelWorld.Start("Scalar", "s_NAME\ts_VALUE\nCrusadeMax\t5\nCrusadeInital\t1\nCrusadeScale\t10\nCrusadeAdd\t60\n");
            DateTime begin = new DateTime(2026, 1, 1, 0, 0, 0);
            Crusade crusade = new Crusade { BeginTime = begin, Count = 30, UpdateTime = begin.AddHours(1) };
            // Raw 30 divided by scale 10 gives 3. Thirty minutes since the update adds no point,
            // and the next is due 30 minutes (1800 s) away.
            Assert.Equal(3, crusade.CalcPoint(begin.AddMinutes(90)));
            Assert.Equal(1800, crusade.PointRemainSeconds(begin.AddMinutes(90)));
            // After nine more hours the points hit the cap of 5, so no wait remains.
            Assert.Equal(5, crusade.CalcPoint(begin.AddHours(10)));
            Assert.Equal(0, crusade.PointRemainSeconds(begin.AddHours(10)));

            Crusade fresh = new Crusade { BeginTime = begin, UpdateTime = begin.AddDays(-1) };
            // An update time before BeginTime resets the points to the initial 1.
            Assert.Equal(1, fresh.CalcPoint(begin));

            DateTime now = Global.Service.CurrentTime;
            crusade.QuestList.Add(new SharedQuest { Serial = 1, EndTime = now.AddHours(-1) });
            crusade.QuestList.Add(new SharedQuest { Serial = 2, EndTime = now.AddHours(1) });
            // The quest that ended an hour ago is left out, leaving only serial 2.
            List<SharedQuest> open = new List<SharedQuest>(crusade.SelectQuest());
            Assert.Single(open);
            Assert.Equal(2, open[0].Serial);
        }
    }
}
