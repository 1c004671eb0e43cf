/*
 * Stores infinite-challenge progress per main quest and saves it locally. It also holds the
 * server-supplied event data: seed, begin time, bonus table and daily point. Only the record
 * dictionary is serialized. The event fields come from ApplyChange(SyncInfinity), and until that
 * call Bonus returns null. Update writes one record, then saves and syncs.
 */
using System;
using System.Collections.Generic;
using Veltetor.CSAGA.Calc;

namespace Veltetor.CSAGA.Data
{
    public class InfinityInfo : LocalObject<InfinityInfo>
    {
        /// <summary>
        /// Progress value with the time it was written. The write order Current then UpdateTime
        /// must match the read order.
        /// </summary>
        class Record : ISerializable
        {
            public int Current;
            public DateTime UpdateTime = DateTime.MinValue;
            public Record()
            {
            }
            #region ISerializable Member

            public void Serialize(IOutput output)
            {
                output.Write(this.Current);
                output.Write(this.UpdateTime);
            }

            public void DeSerialize(IInput input)
            {
                this.Current = input.ReadInt32();
                this.UpdateTime = input.ReadDateTime();
            }

            #endregion
        }
        private int eventId;
        private long seed;
        private DateTime beginTime;
        private int point;
        private DateTime updateTime;
        private List<ValuePair> bonus;
        private bool isOverdue = true;
        private Dictionary<int, Record> list = new Dictionary<int, Record>();

        public InfinityInfo()
        {
        }
        internal override LocalKey LocalKey { get { return LocalKey.InfinityInfo; } }
        protected override int ServerKey { get { return (int)this.LocalKey; } }

        protected override void Serialize(IOutput output)
        {
            output.Write(this.list);
        }
        protected override void DeSerialize(IInput input)
        {
            this.list = input.ReadInt32Dictionary<Record>();
        }

        /// <summary>
        /// Returns 0 when there is no record or the record is older than the event begin, so
        /// progress from an earlier run is ignored. Example: a record written on day 1 with the
        /// event beginning on day 3 gives 0.
        /// </summary>
        public int Current(int mainQuestId, DateTime beginTime)
        {
            Record r = this.list.SafeGetValueNullable(mainQuestId);
            if (r == null || r.UpdateTime < beginTime)
            {
                return 0;
            }
            return r.Current;
        }

        public ValuePair Bonus(DateTime currentTime)
        {
            if (this.isOverdue)
            {
                return null;
            }
            return Quest.CalcInfinityBonus(this.bonus, this.beginTime, currentTime);
        }

        /// <summary>
        /// Daily value: 0 whenever the current date differs from the date of the last point update.
        /// </summary>
        public int Point(DateTime currentTime)
        {
            if (currentTime.Date != this.updateTime.Date)
            {
                return 0;
            }
            return this.point;
        }

        /// <summary>
        /// Stamps the record with the current time, so Current accepts it for any event begun
        /// before now, then saves locally and syncs.
        /// </summary>
        public void Update(int mainQuestId, int current)
        {
            Record r = this.list.SafeGetValue(mainQuestId);
            r.Current = current;
            r.UpdateTime = Global.Service.CurrentTime;
            this.Save();
            this.Sync();
        }

        internal void ApplyChange(SyncInfinity syncData)
        {
            this.eventId = syncData.EventID;
            this.seed = syncData.Seed;
            this.beginTime = syncData.BeginTime;
            this.point = syncData.Point;
            this.updateTime = syncData.UpdateTime;
            // The bonus table is derived from the seed alone. Bonus later evaluates it against the
            // begin time.
            this.bonus = Quest.CalcInfinityBonus(this.seed);
            this.isOverdue = false;
        }

        /// <summary>
        /// Within the same day the point only rises; on a new date the incoming value replaces it
        /// even if lower. Example: stored 500 with incoming 300 the same day keeps 500, and the
        /// next day gives 300. The update time is always taken.
        /// </summary>
        internal void ApplyChange(SyncInfinityPoint syncData)
        {
            if (syncData.Point > this.point || syncData.UpdateTime.Date != this.updateTime.Date)
            {
                this.point = syncData.Point;
            }
            this.updateTime = syncData.UpdateTime;
        }
    }
}
