/*
 * Social group messages as CSAGACommand subclasses. QueryRank and Query both send a list of
 * strings. QueryRankResponse holds SocialPlayer entries, while QueryResponse holds two string
 * lists and a DateTime. RandomResponse holds a string list and PurchaseHistoryResponse an
 * ISyncData list. The Info, Add and Remove pairs carry no fields.
 */
using System;
using System.Collections.Generic;
using Veltetor.CSAGA.Data;

namespace Veltetor.CSAGA.Commands
{
    public static class Social
    {
        public class QueryRankRequest : CSAGACommand
        {
            public List<string> List;
        }
        public class QueryRankResponse : CSAGACommand
        {
            public List<SocialPlayer> List;
        }
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class QueryRequest : CSAGACommand
        {
            public List<string> List;
        }
        public class QueryResponse : CSAGACommand
        {
            /// <summary>
            /// List and Value are separate string lists with no length rule between them.
            /// </summary>
            public List<string> List;
            public List<string> Value;
            public DateTime Timestamp;
        }
        public class RandomRequest : CSAGACommand { }
        public class RandomResponse : CSAGACommand
        {
            public List<string> List;
        }
        public class AddRequest : CSAGACommand { }
        public class AddResponse : CSAGACommand { }
        public class RemoveRequest : CSAGACommand { }
        public class RemoveResponse : CSAGACommand { }
        public class PurchaseHistoryRequest : CSAGACommand { }
        public class PurchaseHistoryResponse : CSAGACommand
        {
            public List<ISyncData> List;
        }
    }
}
