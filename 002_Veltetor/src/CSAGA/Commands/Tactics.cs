/*
 * Tactics group messages: an empty Info pair and an Enable pair keyed by an int ID.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Commands
{
    public static class Tactics
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class EnableRequest : CSAGACommand
        {
            public int ID;
        }
        public class EnableResponse : CSAGACommand
        {
            /// <summary>
            /// Same int ID as EnableRequest.ID.
            /// </summary>
            public int ID;
            public List<ISyncData> List;
        }
    }
}
