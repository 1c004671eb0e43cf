/*
 * Purchase group messages: an empty Info pair and an Article pair keyed by ArticleID.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Commands
{
    public static class Purchase
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class ArticleRequest : CSAGACommand
        {
            public ArticleID ID;
            public int Value;
        }
        public class ArticleResponse : CSAGACommand
        {
            /// <summary>
            /// Same ArticleID as ArticleRequest.ID; the response drops the request's int Value.
            /// </summary>
            public ArticleID ID;
            public string PurchaseInfo;
            public List<ISyncData> List;
        }
    }
}
