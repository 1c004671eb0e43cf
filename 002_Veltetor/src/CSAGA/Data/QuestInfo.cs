/*
 * Keeps the player's quest progress list and the limited and scheduled event quests, and works out
 * the rescue counter, the PVP entry and the crusade candidates from the event schedule table when
 * they are read. Server data arrives through the ApplyChange overloads. Limited-quest sync entries
 * are split by quest type into the limited and schedule dictionaries. A schedule change clears the
 * timestamp so that the next ReCalcSchedule rebuilds. ReCalcSchedule walks the whole event table,
 * keeps its result for up to 30 seconds within one date, and refills Crusade.Candidates as a side
 * effect. DeSerialize must run before Rescue is read, because it builds the rescue schedule list
 * that Rescue iterates.
 */
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Internal;
using System;
using System.Collections.Generic;

namespace Veltetor.CSAGA.Data
{
    public class QuestInfo : QuestInfoObj<QuestState>
    {
        /// <summary>
        /// Quests of type Limited from server sync, keyed by quest ID. Expired entries stay in the
        /// dictionary; SelectLimited filters them out by EndTime.
        /// </summary>
        private Dictionary<int, LimitedQuest> limited = new Dictionary<int, LimitedQuest>();
        /// <summary>
        /// Server-synced scheduled-quest entries. ReCalcSchedule reads them only to carry PlayCount
        /// into its rebuilt entries.
        /// </summary>
        private Dictionary<int, LimitedQuest> schedule = new Dictionary<int, LimitedQuest>();
        /// <summary>
        /// Last ReCalcSchedule result, returned unchanged while the timestamp is fresh.
        /// </summary>
        private Dictionary<int, LimitedQuest> cachedSchedule = new Dictionary<int, LimitedQuest>();
        /// <summary>
        /// Rescue-type schedule rows with a positive start day; stays null until DeSerialize fills
        /// it.
        /// </summary>
        private List<EventSchedule> rescueSchedules;
        /// <summary>
        /// Time of the last schedule rebuild. ApplyChange sets it to MinValue so that the next read
        /// rebuilds.
        /// </summary>
        private DateTime timestamp;
        public QuestInfo()
        {
        }

        /// <summary>
        /// 現在プレイ中のクエスト。
        /// </summary>
        public QuestInstance Current { get; internal set; }

        /// <summary>
        /// 通信が復帰したときにクエスト開始についての通信が未完了だった場合、その結果を取得するためのキャッシュ情報。
        /// </summary>
        internal List<Serial> CachedQuestMemberList { get; set; }

        /// <summary>
        /// 救援
        /// </summary>
        public Rescue Rescue
        {
            // Among rescue events that have started, keeps the one with the latest end time; an
            // event whose end time has passed is still considered. Counts are held in scaled units
            // (HelpScale per rescue), and every HelpAdd minutes adds one full rescue. Example:
            // HelpAdd 60, HelpScale 10, 90 minutes elapsed gives addCount 15; RescueCount 20
            // gives scaledCount 35, so Count is 3 and the next rescue comes in 60*(1-5/10) = 30
            // minutes. Returns null when no rescue event has begun.
            get
            {
                Rescue result = null;
                DateTime currentTime = Global.Service.CurrentTime;
                DateTime EventBeginTime = default(DateTime);
                DateTime EventEndTime = default(DateTime);
                foreach (EventSchedule item in rescueSchedules)
                {
                    if (item.n_START_DAY == 0) continue; //ゲスト用救援はスルー
                    EventBeginTime = Calc.Quest.ParseBeginTime(item.n_START_DAY, item.n_START_TIME);
                    EventEndTime = EventBeginTime.AddMinutes(item.n_DURATION);
                    if (currentTime < EventBeginTime) continue;//始まってなきゃ処理しない
                    if ((result != null) && (result.EndTime > EventEndTime)) { continue; } // 終了時刻の遅い方が幅を利かせる

                    //変数設定
                    result = new Rescue();
                    result.BeginTime = EventBeginTime;
                    result.EndTime = EventEndTime;
                    result.Max = Global.Tables.HelpMax;
                    // If the stored base time predates this event's start, the counter is reset to
                    // HelpInital rescues as of the event start; this getter writes that reset into
                    // the saved state.
                    if (RescueUpdateTime < EventBeginTime) //イベントが始まっていれば
                    {
                        RescueUpdateTime = EventBeginTime; //初期化日時設定
                        RescueCount = Global.Tables.HelpInital * Global.Tables.HelpScale;
                    }
                    int addCount = (int)Math.Floor(currentTime.Subtract(RescueUpdateTime).TotalMinutes / Global.Tables.HelpAdd * Global.Tables.HelpScale); //?分に*n増えるあまりの
                    int scaledCount = Math.Min(RescueCount + addCount, result.Max * Global.Tables.HelpScale); //現在値
                    result.Count = scaledCount / Global.Tables.HelpScale;
                    if (result.Count < result.Max) // 最大値ではなければ、次の回復日時を求める
                    {
                        float remainder = Global.Tables.HelpAdd * (1f - (float)(scaledCount % Global.Tables.HelpScale) / Global.Tables.HelpScale);
                        result.NextUpdateTime = currentTime.AddMinutes(remainder);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// クエスト終了時に得られる結果。
        /// </summary>
        public QuestSettlement Settlement { get; private set; }

        /// <summary>
        /// 討伐
        /// </summary>
        public Crusade Crusade { get; internal set; }

        /// <summary>
        /// PVP
        /// </summary>
        public LimitedQuest PVP
        {
            // The first PVP entry seeds the result, and a later one replaces it only if it began
            // after it and before now. ReCalcSchedule already drops entries that have not begun,
            // so this yields the PVP entry that began most recently, or null when there is none.
            get
            {
                var schedule = ReCalcSchedule();
                LimitedQuest result = null;
                foreach (var item in schedule)
                {
                    if (item.Value.IsPVP)
                    {
                        if ((result == null) || ((result.BeginTime < item.Value.BeginTime) && (item.Value.BeginTime < Global.Service.CurrentTime)))
                        {
                            result = item.Value;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 指定IDのフロア情報を取得する。
        /// </summary>
        public QuestState this[int questId]
        {
            get { return this.Get(questId); }
        }

        /// <summary>
        /// Never returns null: an unknown ID gives a fresh QuestState that is not added to List.
        /// </summary>
        public QuestState Get(int questId)
        {
            return this.Get(questId, false);
        }

        /// <summary>
        /// Dispatches on the design's quest type. Unlike SelectLimited, an expired Limited entry is
        /// still returned here. Scheduled quests come from the possibly cached rebuild.
        /// </summary>
        public LimitedQuest GetLimited(int questId)
        {
            ConstData.QuestDesign questDesign = Global.Tables.QuestDesign[questId];
            LimitedQuest limitedInfo = null;
            switch (questDesign.n_QUEST_TYPE)
            {
                case QuestType.Limited:
                    if (!limited.TryGetValue(questId, out limitedInfo))
                    {
                        return null;
                    }
                    break;

                case QuestType.Schedule:
                    var schedule = ReCalcSchedule();
                    if (!schedule.TryGetValue(questId, out limitedInfo))
                    {
                        return null;
                    }
                    break;
                default:
                    return null;
            }
            return limitedInfo;
        }

        /// <summary>
        /// A lazy iterator: unexpired limited entries come first. ReCalcSchedule runs only when
        /// enumeration reaches the scheduled part, and its entries are yielded without a further
        /// time check.
        /// </summary>
        public IEnumerable<LimitedQuest> SelectLimited()
        {
            foreach (var item in this.limited)
            {
                if (item.Value.EndTime > Global.Service.CurrentTime)
                {
                    yield return item.Value;
                }
            }
            var list = ReCalcSchedule();
            foreach (var item in list)
            {
                yield return item.Value;
            }
        }

        private Dictionary<int, LimitedQuest> ReCalcSchedule()
        {
            DateTime currentTime = Global.Service.CurrentTime;
            // The date check forces a rebuild when midnight is crossed. Example: last build at
            // 23:59:50 and now 00:00:05 means the 30 seconds have not passed, yet the build is
            // rerun.
            if (this.timestamp.AddSeconds(30) > currentTime && this.timestamp.Date == currentTime.Date)    // 30秒に1回まで
            {
                return this.cachedSchedule;
            }
            // Candidates are cleared only when the cache misses, so between rebuilds Crusade keeps
            // the previous build's list.
            if (this.Crusade == null)
            {
                this.Crusade = new Crusade();
                this.Crusade.Candidates = new List<int>();
            }
            else
            {
                this.Crusade.Candidates.Clear();
            }
            this.timestamp = currentTime;
            var result = new Dictionary<int, LimitedQuest>();
            // ParseSchedulePeriod overwrites these per row through ref; rows it rejects or that
            // have not begun are skipped.
            DateTime beginTime = currentTime;
            DateTime endTime = currentTime;
            foreach (var schedule in Global.Tables.EventSchedule.Select())
            {
                if (!Calc.Quest.ParseSchedulePeriod(schedule, currentTime, ref beginTime, ref endTime))
                {
                    continue;
                }
                if (currentTime < beginTime)
                { continue; }
                if (schedule.n_TYPE == EventScheduleType.Gacha)
                {
                    continue;
                }                // ガチャ情報はとりあえず蹴る
                // Point or ranking events stay listed for 3 days past their end, and other events
                // drop at their end. PVP rows skip this check and are kept whatever their end
                // time.
                if (schedule.n_TYPE != EventScheduleType.PVP)
                {
                    if (schedule.n_POINT > 0 || schedule.n_RANKING > 0)
                    {
                        if (currentTime > endTime.AddDays(3)) //ptイベントは、残り3日くらい余裕もたせる
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (currentTime > endTime) //通常イベントは早く終わる
                        {
                            continue;
                        }
                    }
                }    // ＰＶＰは日付情報から判定できない

                // Every quest design whose main quest is this row's quest ID becomes its own
                // entry, so one schedule row can add several quests.
                var questList = Global.Tables.QuestDesign.Select(new Filter<QuestDesign>((QuestDesign o) => { return o.n_MAIN_QUEST == schedule.n_QUESTID; }));
                foreach (var questData in questList)
                {
                    LimitedQuest info = new LimitedQuest
                    {
                        MainQuestID = schedule.n_QUESTID,
                        QuestID = questData.n_ID,
                        BeginTime = beginTime,
                        EndTime = endTime,
                        EventID = schedule.n_ID
                    };
                    if (schedule.n_TYPE != EventScheduleType.PVP)
                    {
                        if (questData.n_COUNT == 0)
                        {
                            info.IsInfinity = true;
                        }
                    }    // 無限チャレンジ

                    LimitedQuest current = null;
                    // PlayCount is carried over from the server-synced entry unless that entry is
                    // overdue; otherwise the rebuilt entry starts from its default.
                    if (this.schedule.TryGetValue(questData.n_ID, out current))
                    {
                        if (!current.IsOverdue)
                        {
                            info.PlayCount = current.PlayCount;
                        }
                    }
                    // Several PVP rows can map to the same quest. The existing entry is replaced
                    // when it has ended, or when the new one began later and has already begun.
                    // Non-PVP rows use Add, which throws if two of them give the same quest ID.
                    if (schedule.n_TYPE == EventScheduleType.PVP)
                    {
                        LimitedQuest exist = result.SafeGetValue<int, LimitedQuest>(info.QuestID);
                        if (exist != null)
                        {
                            if ((currentTime > exist.EndTime) || (currentTime > info.BeginTime && info.BeginTime > exist.BeginTime))
                            {
                                result[info.QuestID] = info;
                            }
                        }
                        else
                        {
                            result.Add(info.QuestID, info);
                        }
                    }
                    else
                    {
                        result.Add(info.QuestID, info);
                    }
                    if (schedule.n_TYPE == EventScheduleType.Crusade)
                    {
                        info.IsCrusade = true;
                        this.Crusade.Candidates.Add(info.QuestID);
                        // Crusade.BeginTime only moves forward, toward the latest begin among
                        // crusade entries; it is never lowered on a rebuild.
                        if (this.Crusade.BeginTime < beginTime)
                        {
                            this.Crusade.BeginTime = beginTime;
                        }
                    }
                    if (schedule.n_TYPE == EventScheduleType.PVP)
                    {
                        info.IsPVP = true;
                    }
                }
            }
            this.cachedSchedule = result;
            return result;
        }
        /// <summary>
        /// Current must be set. The Get overload that can return null is used so that a new state
        /// is added to List and persists, which the public Get does not do. IsCleared is only ever
        /// set, never reset. The trigger quest is the first synced limited quest whose ID differs
        /// from the current quest; it stays unset if none differs.
        /// </summary>
        internal void OnQuestEnd(QuestSettlement settlement)
        {
            this.Settlement = settlement;
            QuestState current = this.Get(this.Current.QuestID, true);
            if (current == null)
            {
                current = new QuestState
                {
                    QuestID = this.Current.QuestID
                };
                this.List.Add(current);
            }
            current.LastPlayTime = Global.Service.CurrentTime;
            if (settlement.IsSucc)
            {
                current.IsCleared = true;
            }
            if (settlement.SyncLimitedQuest != null)
            {
                foreach (Internal.LimitedQuestObj item in settlement.SyncLimitedQuest.List)
                {
                    if (item.QuestID == this.Current.QuestID) continue;
                    settlement.TriggerQuestID = item.QuestID;
                    break;
                }
            }
        }
        /// <summary>
        /// Linear search of List. With nullable true a missing quest gives null; with false it
        /// gives a new detached state.
        /// </summary>
        private QuestState Get(int questId, bool nullable)
        {
            QuestState result = this.List.Find((x) => { return x.QuestID == questId; });
            if (result == null && !nullable)
            {
                result = new QuestState
                {
                    QuestID = questId
                };
            }
            return result;
        }

        internal void ApplyChange(SyncLimitedQuest syncData)
        {
            this.ApplyChange(syncData.List);
        }

        /// <summary>
        /// Overwrites the base that the Rescue getter refills from; that getter treats RescueCount
        /// as scaled units.
        /// </summary>
        internal void ApplyChange(SyncRescue syncData)
        {
            RescueCount = syncData.Count;
            RescueUpdateTime = syncData.UpdateTime;
        }
        /// <summary>
        /// Entries with no quest design, or already expired, are skipped, which leaves any earlier
        /// entry for that quest in place. A scheduled entry resets the timestamp so that the next
        /// rebuild picks up its PlayCount.
        /// </summary>
        internal void ApplyChange(List<Internal.LimitedQuestObj> syncList)
        {
            foreach (Internal.LimitedQuestObj item in syncList)
            {
                ConstData.QuestDesign questDesgin = Global.Tables.QuestDesign[item.QuestID];
                if (questDesgin == null)
                {
                    continue;
                }
                LimitedQuest limitedInfo = new LimitedQuest
                {
                    QuestID = item.QuestID,
                    EndTime = item.EndTime,
                    PlayCount = item.PlayCount
                };
                limitedInfo.MainQuestID = questDesgin.n_MAIN_QUEST;
                if (item.EndTime < Global.Service.CurrentTime)
                {
                    continue;
                }
                if (questDesgin.n_QUEST_TYPE == QuestType.Schedule)
                {
                    this.schedule[item.QuestID] = limitedInfo;
                    this.timestamp = DateTime.MinValue;
                }
                else
                {
                    this.limited[item.QuestID] = limitedInfo;
                }
            }
        }
        internal void ApplyChange(SyncQuest syncData)
        {
            QuestState current = this.Get(syncData.QuestID, true);
            if (current == null)
            {
                current = new QuestState
                {
                    QuestID = syncData.QuestID
                };
                this.List.Add(current);
            }
            if (current.Complex == null)
            {
                current.Complex = new ComplexI32();
            }
            current.LastPlayTime = Global.Service.CurrentTime;
            // Flags are OR-merged, so bits accumulate and sync never clears them.
            current.Complex.Value |= syncData.Complex;
        }

        /// <summary>
        /// Base data is read first; then the rescue list is built and the schedule is computed
        /// once, which also creates Crusade.
        /// </summary>
        protected override void DeSerialize(IInput input)
        {
            base.DeSerialize(input);
            this.rescueSchedules = new List<EventSchedule>(Global.Tables.EventSchedule.Select(new Filter<EventSchedule>((o) => { return o.n_TYPE == EventScheduleType.Rescue && o.n_START_DAY > 0; })));
            this.ReCalcSchedule();
        }
    }
}
