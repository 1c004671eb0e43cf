/*
 * The crusade state: crusade points (held in scaled units since UpdateTime, refilled over time from
 * the crusade event's begin), discover points, the shared quests and those already played. The
 * candidates and the begin time come from the event schedule (QuestInfo).
 */
using System;
using System.Collections.Generic;
using Veltetor.CSAGA.ConstData;

namespace Veltetor.CSAGA.Data
{
    public class Crusade : SerializableObject
    {
        public List<int> Candidates = new List<int>();
        public DateTime BeginTime = DateTime.MinValue;
        public int Count;
        public DateTime UpdateTime = DateTime.MinValue;
        public int Discover;
        public List<SharedQuest> QuestList = new List<SharedQuest>();
        public List<long> PlayList = new List<long>();

        public Crusade()
        {
        }

        /// <summary>
        /// Whole crusade points at that time.
        /// </summary>
        public int CalcPoint(DateTime currentTime)
        {
            return Calc.Quest.CalcCrusadeCount(Count, UpdateTime, BeginTime, currentTime) / Global.Tables.CrusadeScale;
        }

        /// <summary>
        /// Seconds until the next whole point; 0 when the points are full. Example: CrusadeAdd 60,
        /// CrusadeScale 10, 3 points stored and 30 minutes passed (3.5 points) gives 30 minutes.
        /// </summary>
        public int PointRemainSeconds(DateTime currentTime)
        {
            Tables tables = Global.Tables;
            int count = Calc.Quest.CalcCrusadeCount(Count, UpdateTime, BeginTime, currentTime);
            if (count >= tables.CrusadeMax * tables.CrusadeScale)
            {
                return 0;
            }
            DateTime baseTime = UpdateTime < BeginTime ? BeginTime : UpdateTime;
            double elapsed = currentTime.Subtract(baseTime).TotalMinutes;
            int units = (int)Math.Floor(elapsed / tables.CrusadeAdd * tables.CrusadeScale);
            int target = units + tables.CrusadeScale - count % tables.CrusadeScale;
            double minutes = (double)target * tables.CrusadeAdd / tables.CrusadeScale - elapsed;
            return (int)Math.Ceiling(minutes * 60);
        }

        /// <summary>
        /// The shared quests that have not ended yet.
        /// </summary>
        public IEnumerable<SharedQuest> SelectQuest()
        {
            DateTime currentTime = Global.Service.CurrentTime;
            foreach (SharedQuest item in QuestList)
            {
                if (item.EndTime > currentTime)
                {
                    yield return item;
                }
            }
        }

        protected override void Serialize(IOutput output)
        {
            output.Write(Count);
            output.Write(UpdateTime);
            output.Write(Discover);
            output.Write(QuestList);
            output.Write(PlayList);
        }

        protected override void DeSerialize(IInput input)
        {
            Count = input.ReadInt32();
            UpdateTime = input.ReadDateTime();
            Discover = input.ReadInt32();
            QuestList = input.ReadList<SharedQuest>();
            PlayList = input.ReadInt64List();
        }
    }
}
