/*
 * RandomShop group messages: Info and Purchase request/response pairs. Both responses hold a
 * RandomShopInfo string with an ISyncData list, and that string field also appears on
 * Account.LoginResponse.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Commands
{
    public static class RandomShop
    {
        public class InfoRequest : CSAGACommand
        {
            public bool Flag;
        }
        public class InfoResponse : CSAGACommand
        {
            public string RandomShopInfo;
            public List<ISyncData> List;
        }
        public class PurchaseRequest : CSAGACommand
        {
            public int Index;
            public int ID;
        }
        public class PurchaseResponse : CSAGACommand
        {
            /// <summary>
            /// Same int ID as PurchaseRequest.ID.
            /// </summary>
            public int ID;
            public string RandomShopInfo;
            public string PurchaseInfo;
            public List<ISyncData> List;
        }
    }
}
