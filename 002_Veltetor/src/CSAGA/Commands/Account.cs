/*
 * Message types for the Account group. Each nested class derives from CSAGACommand and holds only
 * public fields with no logic, so building, sending and reading them is done by the code that uses
 * these types. Every request here has a response with the same prefix. Classes with empty bodies
 * add no fields of their own. LoginResponse bundles an info string for each of several areas
 * together with a List of ISyncData entries.
 */
using System;
using System.Collections.Generic;

namespace Veltetor.CSAGA.Commands
{
    public static class Account
    {
        public class CreateRequest : CSAGACommand
        {
            public string UUID;
            public string DeviceID;
            public string Platform;
        }
        public class CreateResponse : CSAGACommand
        {
            public string PublicID;
        }
        public class LoginRequest : CSAGACommand
        {
            public string UUID;
            public string DeviceID;
            public string Platform;
            public string Key;
            public string Profile;
            public long Serial;
        }
        /// <summary>
        /// Repeats CreateRequest's UUID, DeviceID and Platform fields and adds Key, Profile and a
        /// long Serial.
        /// </summary>
        public class LoginResponse : CSAGACommand
        {
            public string Token;
            public string PublicID;
            public DateTime ServerTime;
            public string PlayerInfo;
            public string CardInfo;
            public string ItemInfo;
            public string QuestInfo;
            public string EquipmentInfo;
            public string PurchaseInfo;
            public string GiftInfo;
            public string RandomShopInfo;
            public string TacticsInfo;
            public string SocialInfo;
            /// <summary>
            /// Many responses in the other command groups carry the same kind of ISyncData list
            /// field.
            /// </summary>
            public List<ISyncData> List;
        }
        public class InitRequest : CSAGACommand { }
        public class InitResponse : CSAGACommand { }
        public class PublishRequest : CSAGACommand { }
        public class PublishResponse : CSAGACommand
        {
            public string TransferID;
        }
        public class TransferBeginRequest : CSAGACommand { }
        public class TransferBeginResponse : CSAGACommand { }
        public class TransferEndRequest : CSAGACommand { }
        public class TransferEndResponse : CSAGACommand { }
    }
}
