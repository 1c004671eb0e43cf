/*
 * Message types for the Card group, each a CSAGACommand subclass holding only public fields, and
 * every request here has a response with the same prefix. Most requests with a body identify their
 * target by a long Serial. Most responses with a body return a List of ISyncData entries.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Commands
{
    public static class Card
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class EnhanceRequest : CSAGACommand { }
        public class EnhanceResponse : CSAGACommand { }
        public class SellRequest : CSAGACommand { }
        public class SellResponse : CSAGACommand { }
        public class BeginTalkRequest : CSAGACommand { }
        public class BeginTalkResponse : CSAGACommand { }
        public class EndTalkRequest : CSAGACommand { }
        public class EndTalkResponse : CSAGACommand { }
        public class GiftRequest : CSAGACommand { }
        public class GiftResponse : CSAGACommand { }
        public class EventRequest : CSAGACommand
        {
            public long Serial;
            public int ID;
        }
        public class EventResponse : CSAGACommand
        {
            /// <summary>
            /// QuestInstance is the same type that Quest.BeginResponse returns in its own QuestInfo
            /// field.
            /// </summary>
            public QuestInstance QuestInfo;
            public List<ISyncData> List;
        }
        public class AwakenRequest : CSAGACommand
        {
            public long Serial;
            public int Value;
        }
        public class AwakenResponse : CSAGACommand
        {
            public List<ISyncData> List;
        }
        public class LockRequest : CSAGACommand
        {
            /// <summary>
            /// Value1 and Value2 are independent lists of long values, and nothing here ties their
            /// lengths together.
            /// </summary>
            public List<long> Value1;
            public List<long> Value2;
        }
        public class LockResponse : CSAGACommand
        {
            public List<ISyncData> List;
        }
        public class HeaderRequest : CSAGACommand
        {
            public long Serial;
        }
        public class HeaderResponse : CSAGACommand
        {
            /// <summary>
            /// Has the same long Serial field as HeaderRequest. It is the only Card response with a
            /// body that carries no ISyncData list.
            /// </summary>
            public long Serial;
        }
        public class LuckRequest : CSAGACommand
        {
            public long Serial;
        }
        public class LuckResponse : CSAGACommand
        {
            public List<ISyncData> List;
        }
    }
}
