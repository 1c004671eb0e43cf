/*
 * Turns game actions (clearing a quest, giving a gift, talking to a card) into progress increments
 * for co-missions. Each Trigger method filters the player's mission subjects by type and remaining
 * progress through Select, pairing each with its table row. It then tests the row's conditions and
 * lazily yields one SyncMission per matching subject. In every condition a table value of 0 acts
 * as a wildcard, through Check and CheckBigger. Because the methods use yield, nothing is
 * evaluated until the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;

namespace Veltetor.CSAGA.Calc
{
    public class CoMission : Calculator
    {
        /// <summary>
        /// Pairs a player's mission entry with its table row so the checks need not look the row up
        /// again.
        /// </summary>
        private class MissionSubject
        {
            public MissionSubejct Origin;
            public ConstData.CoMission Data;
        }

        public CoMission() { }

        public static void Setup()
        { }

        public static IEnumerable<SyncMission> TriggerQuest(IEnumerable<MissionSubejct> subjects, int questId, List<int> ids)
        {
            CSAGA.ConstData.QuestDesign questData = Calculator.Tables.QuestDesign[questId];
            foreach ( MissionSubject subject in 
                Select(subjects, MissionType.Quest1, MissionType.Quest2 ) )
            {
                // The quest's level must reach the row's first condition and its id must equal the
                // second, each unless that condition is 0.
                if( false == CheckBigger( subject.Data.n_CONDITION[0], questData.n_LEVEL ) )
                {
                    continue;
                }
                if( false == Check( subject.Data.n_CONDITION[1], questId ) )
                {
                    continue;
                }

                // Quest1 is met if either of the first two fielded cards passes CheckCard, so ids
                // needs at least two entries.
                if (subject.Data.n_TYPE == MissionType.Quest1)
                {
                    // 只有条件1有效
                    if (false == CheckCard(subject.Data, ids[0]) && false == CheckCard(subject.Data, ids[1]))
                    {
                        continue;
                    }
                }
                else if (subject.Data.n_TYPE == MissionType.Quest2)
                {
                    //条件1,2都有效
                    // 实际个数2个 则全为有效的ID 1个 则只有1个有效的ID
                    List<int> match = new List<int>();
                    int expect = 0;
                    // With both targets set, match collects distinct fielded ids that equal one of
                    // them and pass the type and group filters, so both target cards must be on
                    // the team; 0 slots never match since both targets are nonzero.
                    if (subject.Data.n_ID_[0] > 0 && subject.Data.n_ID_[1] > 0) 
                    {
                        // 满足两个
                        expect = 2;
                        foreach (int id in ids) 
                        {
                            if (match.Contains(id)) continue;
                            if (CheckCard(subject.Data, id)) 
                            {
                                match.Add(id);
                            }
                        }
                    }
                    else
                    {
                        //满足一个
                        expect = 0;
                        // Counts slots up to the first nonzero card whose type or group misses the
                        // filter; stopping early leaves expect below ids.Count, so one such card
                        // anywhere fails the mission.
                        foreach (int id in ids)
                        {
                            // 上场卡片在任务卡片列表之外 则注定任务未完成 跳过
                            if (id != 0 && false == CheckCard(subject.Data, id, false))
                            {
                                break;
                            }
                            expect++;
                        }
                        // 数量不符合任务要求 直接循环下一条任务
                        if (expect < ids.Count)
                        {
                            continue;
                        }

                        expect = 1;
                        // Then at least one nonzero card must also match the single target id, or
                        // any id when that target is 0.
                        foreach (int id in ids)
                        {
                            if (id == 0 || false == CheckCard(subject.Data, id))
                            {
                                continue;
                            }
                            match.Add(id);
                            break;
                        }
                    }

                    if( match.Count < expect )
                    {
                        continue;
                    }
                }

                yield return new SyncMission()
                {
                    Serial = subject.Origin.MissionID,
                    Index = subject.Origin.Index,
                    SubjectID = subject.Origin.ID,
                    Count = 1,
                };
            }
        }

        public static IEnumerable<SyncMission> TriggerGift(IEnumerable<MissionSubejct> subjects, int cardId, int giftId, int count)
        {
            foreach (MissionSubject subject in
                Select(subjects, MissionType.Gift))
            {
                if (false == CheckCard(subject.Data, cardId))
                {
                    continue;
                }
                // The gift's n_EFFECT_Y must match the first condition; the yielded Count is the
                // number of gifts given.
                ConstData.Item item = Calculator.Tables.Item[giftId];
                if( false == Check( subject.Data.n_CONDITION[0], item.n_EFFECT_Y ) )
                {
                    continue;
                }
                yield return new SyncMission()
                {
                    Serial = subject.Origin.MissionID,
                    Index = subject.Origin.Index,
                    SubjectID = subject.Origin.ID,
                    Count = count,
                };
            }
        }

        public static IEnumerable<SyncMission> TriggerTalk(IEnumerable<MissionSubejct> subjects, int cardId)
        {
            foreach (MissionSubject subject in
                Select(subjects, MissionType.Talk))
            {
                if (false == CheckCard(subject.Data, cardId))
                {
                    continue;
                }
                yield return new SyncMission()
                {
                    Serial = subject.Origin.MissionID,
                    Index = subject.Origin.Index,
                    SubjectID = subject.Origin.ID,
                    Count = 1,
                };
            }
        }

        private static bool CheckCard(ConstData.CoMission data, int cardId)
        {
            return CheckCard(data, cardId, true);
        }

        /// <summary>
        /// Type and group filters apply only to real cards (id above 0). With force false the id
        /// targets are skipped. Otherwise the card must equal the first target id, or, for Quest2
        /// with a second target, either one.
        /// </summary>
        private static bool CheckCard(ConstData.CoMission data, int cardId, bool force)
        {
            if (cardId > 0)
            {
                CardData card = Calculator.Tables.Card[cardId];
                // 物理: 类型 队伍
                if (false == Check(data.n_TYPE_[0], card.n_TYPE) ||
                    false == Check(data.n_TYPE_[1], card.n_GROUP))
                {
                    return false;
                }
            }
            if (false == force)
            {
                return true;
            }
            if (data.n_TYPE != MissionType.Quest2 || data.n_ID_[1] == 0)
            {
                return Check(data.n_ID_[0], cardId);
            }
            // 组合: 卡片1 || 卡片2
            return Check(data.n_ID_[0], cardId) || Check(data.n_ID_[1], cardId);
        }

        private static bool Check(int source, int target)
        {
            // 0 means any value: Check(0, 7) and Check(7, 7) pass, Check(7, 8) fails.
            return source == 0 || source == target;
        }

        private static bool CheckBigger(int source, int target)
        {
            // Passes when target is at least source or source is 0: CheckBigger(5, 5) and
            // CheckBigger(5, 9) pass, CheckBigger(5, 4) fails.
            return source == 0 || false == (target < source);
        }

        private static IEnumerable<MissionSubject> Select(IEnumerable<MissionSubejct> subjects, params MissionType[] filters)
        {
            List<MissionType> types = new List<MissionType>(filters);
            foreach (MissionSubejct subject in subjects)
            {
                // Subjects whose progress already reached a positive n_MAX are dropped, as are
                // rows whose type is not in filters.
                ConstData.CoMission data = Tables.CoMission[subject.ID];
                //进度已达上限
                if (data.n_MAX > 0 && subject.Progress >= data.n_MAX)
                {
                    continue;
                }
                //类型错误
                if (false == types.Contains(data.n_TYPE))
                {
                    continue;
                }
                yield return new MissionSubject()
                {
                    Origin = subject,
                    Data = data,
                };
            }
        }
    }
}
