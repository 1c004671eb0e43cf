/*
 * Keeps the gift list under a staleness limit of 60, registered with TimeLimit under its type.
 * Reading a full list clears the overdue flag, and single gifts can be dropped by serial.
 */
using System.Collections.Generic;

using Veltetor.CSAGA;
using Veltetor.CSAGA.Services;
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
    public class GiftInfo : GiftInfoObj<Gift>
    {
        #region Constructors

        public GiftInfo()
            : base()
        {
            TimeLimit.Add(this.GetType(), 60);
        }

        #endregion Constructors

        internal bool IsOverdue
        {
            get
            {
                return TimeLimit.IsOverdue(GetType());
            }
            set
            {
                TimeLimit.SetIsOverdue(GetType(), value);
            }
        }

        /// <summary>
        /// Removes only the first gift with that serial; an unknown serial leaves the list
        /// unchanged.
        /// </summary>
        internal void Remove(long serial)
        {
            Gift gift = List.Find(o => o.Serial == serial);
            if (gift != null)
                List.Remove(gift);
        }

        protected override void DeSerialize(IInput input)
        {
            base.DeSerialize(input);
            IsOverdue = false;
        }
    }

    public class Gift : GiftObj
    {
    }
}
