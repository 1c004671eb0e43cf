/*
 * IAP group messages as CSAGACommand subclasses: Info, Claim and Init request/response pairs. Only
 * InfoResponse and the Claim pair have fields.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Commands
{
    public static class IAP
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand
        {
            public string IAPInfo;
        }
        public class ClaimRequest : CSAGACommand
        {
            public string ID;
            public string Key;
            public string Token;
        }
        public class ClaimResponse : CSAGACommand
        {
            /// <summary>
            /// ID and Key have the same names and string type as in ClaimRequest, while Token
            /// appears only in the request.
            /// </summary>
            public string ID;
            public string Key;
            public int Value;
            public string PurchaseInfo;
            public List<ISyncData> List;
        }
        public class InitRequest : CSAGACommand { }
        public class InitResponse : CSAGACommand { }
    }
}
