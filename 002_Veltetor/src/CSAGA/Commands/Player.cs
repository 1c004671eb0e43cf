/*
 * Player group messages as CSAGACommand subclasses: Create, Init and Name request/response pairs.
 */
namespace Veltetor.CSAGA.Commands
{
    public static class Player
    {
        public class CreateRequest : CSAGACommand
        {
            public string Name;
        }
        public class CreateResponse : CSAGACommand
        {
            /// <summary>
            /// These seven info strings are a subset of Account.LoginResponse's fields, with the
            /// same names and types.
            /// </summary>
            public string PlayerInfo;
            public string CardInfo;
            public string ItemInfo;
            public string QuestInfo;
            public string EquipmentInfo;
            public string PurchaseInfo;
            public string GiftInfo;
        }
        public class InitRequest : CSAGACommand { }
        public class InitResponse : CSAGACommand { }
        public class NameRequest : CSAGACommand
        {
            public string Name;
        }
        public class NameResponse : CSAGACommand
        {
            /// <summary>
            /// Same string Name field as NameRequest.
            /// </summary>
            public string Name;
        }
    }
}
