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
        public class EventRequest : CSAGACommand { }
        public class EventResponse : CSAGACommand { }
        public class AwakenRequest : CSAGACommand { }
        public class AwakenResponse : CSAGACommand { }
        public class LockRequest : CSAGACommand { }
        public class LockResponse : CSAGACommand { }
        public class HeaderRequest : CSAGACommand { }
        public class HeaderResponse : CSAGACommand { }
        public class LuckRequest : CSAGACommand { }
        public class LuckResponse : CSAGACommand { }
    }
}
