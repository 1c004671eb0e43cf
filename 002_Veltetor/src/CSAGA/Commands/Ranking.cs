/*
 * Ranking group messages: an Info pair whose response holds a RankingInfo string, and a Query pair
 * whose response holds RankingPlayer entries.
 */
using System.Collections.Generic;
using Veltetor.CSAGA.Data;

namespace Veltetor.CSAGA.Commands
{
    public static class Ranking
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand
        {
            public string RankingInfo;
        }
        public class QueryRequest : CSAGACommand
        {
            public int ID;
            public int Category;
        }
        public class QueryResponse : CSAGACommand
        {
            /// <summary>
            /// Same int ID as QueryRequest.ID; the request's Category is not repeated.
            /// </summary>
            public int ID;
            public List<RankingPlayer> List;
        }
    }
}
