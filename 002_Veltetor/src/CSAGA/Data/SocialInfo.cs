/*
 * Tracks social contacts and daily purchase history. Contacts live both in the serialized List and
 * in a lookup map keyed by public ID, and the two are kept apart. Update adds only to the map, Add
 * only to the list, and DeSerialize copies the list into the map. Staleness is kept in TimeLimit
 * under this type with a limit of 300; DeSerialize marks the data fresh.
 */
using Veltetor.CSAGA;
using Veltetor.CSAGA.Internal;
using System;
using System.Collections.Generic;

namespace Veltetor.CSAGA.Data
{
    public class SocialInfo : SocialInfoObj<Fellow>
    {
        /// <summary>
        /// Article IDs with their last purchase time. This stays null until assigned elsewhere, and
        /// purchases arriving while it is null are dropped.
        /// </summary>
        internal List<PurchaseHistory> PurchaseHistoryList;
        internal DateTime PurchaseHistoryUpdateTime = DateTime.MinValue;
        internal List<string> RandomList;
        internal DateTime RandomListUpdateTime = DateTime.MinValue;

        private Dictionary<string, Fellow> map = new Dictionary<string, Fellow>();
        public SocialInfo()
        {
            // Registers this type's limit in TimeLimit; IsOverdue reads and writes the flag stored
            // there.
            this.TimeLimit.Add(this.GetType(), 300);
        }
        internal bool IsOverdue
        {
            get { return this.TimeLimit.IsOverdue(this.GetType()); }
            set { this.TimeLimit.SetIsOverdue(this.GetType(), value); }
        }
        /// <summary>
        /// Counts only List entries whose Complex bit 0 is set; contacts that exist only in the map
        /// are not counted.
        /// </summary>
        public int FollowCount
        {
            get
            {
                int r = 0;
                foreach (var item in List)
                {
                    if (item.Complex[0])
                    {
                        ++r;
                    }
                }
                return r;
            }
        }

        /// <summary>
        /// Returns article IDs bought at or after midnight of currentTime. Example: at 15:00, an
        /// entry from 08:00 that day counts and one from the day before does not.
        /// PurchaseHistoryList must be set, or the foreach throws.
        /// </summary>
        internal List<int> GetPurchaseHistory(DateTime currentTime)
        {
            List<int> r = new List<int>();
            DateTime n = currentTime.Date;
            foreach (PurchaseHistory item in this.PurchaseHistoryList)
            {
                if (item.Timestamp >= n)
                {
                    r.Add(item.ID);
                }
            }
            return r;
        }

        public Fellow this[string id]
        {
            get { return this.map.SafeGetValueNullable<string, Fellow>(id); }
        }
        /// <summary>
        /// Creates an unknown contact in the map only, then applies the snapshot data and time to
        /// it.
        /// </summary>
        internal void Update(Snapshot snapshot)
        {
            Fellow current = this[snapshot.ID];
            if (current == null)
            {
                current = new Fellow
                {
                    PublicID = snapshot.ID,
                    Complex = new ComplexI32()
                };
                this.map[snapshot.ID] = current;
            }
            current.ApplyChange(snapshot.Data, snapshot.UpdateTime);
        }

        /// <summary>
        /// Keeps one entry per article, updating its timestamp on a repeat purchase.
        /// </summary>
        internal void ApplyChange(SyncSocialPurchase purchase)
        {
            if (this.PurchaseHistoryList != null)
            {
                PurchaseHistory item = this.PurchaseHistoryList.Find((x => { return x.ID == purchase.AricleID; }));
                if (item != null)
                {
                    item.Timestamp = purchase.Timestamp;
                }
                else
                {
                    this.PurchaseHistoryList.Add(new PurchaseHistory
                    {
                        ID = purchase.AricleID,
                        Timestamp = purchase.Timestamp
                    });
                }
            }
        }

        /// <summary>
        /// Rebuilds the map from the loaded List; when public IDs repeat, the later entry wins.
        /// </summary>
        protected override void DeSerialize(IInput input)
        {
            base.DeSerialize(input);
            foreach (var item in this.List)
            {
                this.map[item.PublicID] = item;
            }
            this.IsOverdue = false;
        }

        /// <summary>
        /// Skips a contact whose public ID is already in List, and does not touch the map.
        /// </summary>
        internal void Add(Fellow fellow)
        {
            Fellow existed = this.List.Find((o) => { return o.PublicID == fellow.PublicID; });
            if (existed == null)
            {
                this.List.Add(fellow);
            }
        }
    }
}
