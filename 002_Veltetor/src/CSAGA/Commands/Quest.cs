/*
 * Quest group messages as CSAGACommand subclasses. BeginRequest and EndRequest both carry a long
 * Serial, and both BeginResponse and EndResponse hold an ISyncData list. BeginResponse also holds
 * a QuestInstance. BeginEventRequest is the only request here without a matching response class.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Commands
{
    public static class Quest
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class BeginRequest : CSAGACommand
        {
            public int ID;
            public List<long> List;
            public bool Flag;
            public long Serial;
            public long Ticket;
        }
        public class BeginResponse : CSAGACommand
        {
            public QuestInstance QuestInfo;
            public List<ISyncData> List;
        }
        public class EndRequest : CSAGACommand
        {
            public long Serial;
            /// <summary>
            /// IsSucc also appears in EndResponse with the same bool type.
            /// </summary>
            public bool IsSucc;
            public bool Flag;
            public bool Value3;
            public List<int> List;
            public List<int> Value;
        }
        public class EndResponse : CSAGACommand
        {
            public string PurchaseInfo;
            public bool IsSucc;
            public List<int> Value;
            public List<ISyncData> List;
            public int Value1;
            public int Value2;
            public int Value3;
            /// <summary>
            /// Category holds a RescueState, a type that only this response uses among these
            /// messages.
            /// </summary>
            public RescueState Category;
        }
        public class BeginEventRequest : CSAGACommand { }
        public class OpenRequest : CSAGACommand { }
        public class OpenResponse : CSAGACommand { }
        public class QueryCrusadeRequest : CSAGACommand { }
        public class QueryCrusadeResponse : CSAGACommand
        {
            public string Crusade;
        }
    }
}
