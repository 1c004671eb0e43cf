/*
 * Gift group messages as CSAGACommand subclasses, where only the Claim pair has fields.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Commands
{
    public static class Gift
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class ClaimRequest : CSAGACommand
        {
            public long Serial;
        }
        public class ClaimResponse : CSAGACommand
        {
            /// <summary>
            /// Same long Serial as ClaimRequest. Value holds Reward entries alongside the ISyncData
            /// list.
            /// </summary>
            public long Serial;
            public string PurchaseInfo;
            public List<ISyncData> List;
            public List<Reward> Value;
        }
    }
}
