/*
 * Faith group messages: Info, Claim, BeginProduce and EndProduce request/response pairs as
 * CSAGACommand subclasses. Every response except InfoResponse carries a List of ISyncData.
 * InfoResponse holds a single FaithInfo string.
 */
using System;
using System.Collections.Generic;

namespace Veltetor.CSAGA.Commands
{
    public static class Faith
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand
        {
            public string FaithInfo;
        }
        public class ClaimRequest : CSAGACommand { }
        public class ClaimResponse : CSAGACommand
        {
            /// <summary>
            /// Adds a DateTime beside its sync list, as Social.QueryResponse does with its own
            /// Timestamp.
            /// </summary>
            public DateTime Timestamp;
            public List<ISyncData> List;
        }
        public class BeginProduceRequest : CSAGACommand
        {
            public int Index;
            public List<int> List;
        }
        public class BeginProduceResponse : CSAGACommand
        {
            public List<ISyncData> List;
        }
        public class EndProduceRequest : CSAGACommand
        {
            public long Serial;
        }
        public class EndProduceResponse : CSAGACommand
        {
            public int ID;
            public List<ISyncData> List;
        }
    }
}
