/*
 * Gacha draw message pair: DrawRequest sends an int ID, and DrawResponse holds a PurchaseInfo
 * string and an ISyncData list.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Commands
{
    public static class Gacha
    {
        public class DrawRequest : CSAGACommand
        {
            public int ID;
        }
        public class DrawResponse : CSAGACommand
        {
            public string PurchaseInfo;
            public List<ISyncData> List;
        }
    }
}
