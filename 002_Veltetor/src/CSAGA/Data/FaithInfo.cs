/*
 * Holds the player's faith entries and tracks whether the cached list is stale. The constructor
 * registers a limit of 60 * 60 with TimeLimit under the runtime type, and IsOverdue reads and sets
 * the flag under that key. A full deserialize resets the flag, while ApplyChange merges sync
 * entries into the existing list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Veltetor.CSAGA;
using static Veltetor.CSAGA.Commands.Faith;
using Veltetor.CSAGA.Internal;
using Veltetor.CSAGA.Services;

namespace Veltetor.CSAGA.Data
{
    public class FaithInfo : FaithInfoObj<Faith>
    {
        #region Constructors

        public FaithInfo()
            : base()
        {
            TimeLimit.Add(this.GetType (), 60 * 60);
        }

        #endregion Constructors

        internal bool IsOverdue
        {
            get
            {
                return TimeLimit.IsOverdue(GetType ());
            }
            set
            {
                TimeLimit.SetIsOverdue(GetType (), value);
            }
        }

        #region Database Sync

        internal void ApplyChange(SyncFaith syncData)
        {
            // Entries are matched by Index, and an entry with no match is appended as a new Faith.
            // Serial, Result and EndTime are then overwritten in both cases, and existing entries
            // absent from the sync list are kept.
            foreach (var obj in syncData.List)
            {
                Faith info = null;
                foreach (var item in List)
                {
                    if (item.Index == obj.Index)
                    {
                        info = item;
                        break;
                    }
                }
                if (info == null)
                {
                    info = new Faith();
                    info.Index = obj.Index;
                    List.Add(info);
                }
                info.Serial = obj.Serial;
                info.Result = obj.Result;
                info.EndTime = obj.EndTime;
            }
        }

        /// <summary>
        /// A freshly read list counts as current, so the overdue flag is cleared after the base
        /// read.
        /// </summary>
        protected override void DeSerialize(IInput input)
        {
            base.DeSerialize(input);
            IsOverdue = false;
        }

        #endregion Database Sync
    }

    public class Faith : FaithObj
    {
    }
}
