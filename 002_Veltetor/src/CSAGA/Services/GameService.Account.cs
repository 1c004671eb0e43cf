/*
 * The account and the player: login (creating the device's account on first use), player
 * creation, name change, account publishing and reports. A login or creation answer carries the
 * player's whole data, which replaces the local models.
 */
using System;
using System.Collections.Generic;
using Veltetor.CSAGA.Data;

namespace Veltetor.CSAGA.Services
{
    public partial class GameService
    {
        /// <summary>
        /// Local-storage key under which the device's UUID is kept, so every login after the first
        /// sends the same one.
        /// </summary>
        private const string UUIDKey = "UUID";
        /// <summary>
        /// Used only by SetupTeams, which makes sure this many teams exist and that each has this
        /// many places.
        /// </summary>
        private const int TeamCount = 5;
        private const int TeamSize = 5;

        /// <summary>
        /// Kept from Login until the login answer arrives, so OnAccountNotExists can send the same
        /// data again. It is null when no login is pending.
        /// </summary>
        private Commands.Account.LoginRequest loginRequest;

        public event LoginDelegate OnLogin;
        public event PlayerCreateDelegate OnPlayerCreate;
        public event AccountPublishDelegate OnAccountPublish;
        public event ReportDelegate OnReport;

        /// <summary>
        /// On first use the UUID comes from the provider and is saved, so later calls load it
        /// instead. A null favorite is sent as serial 0.
        /// </summary>
        public void Login(string platform, string version, string signature, Serial favorite)
        {
            string uuid = provider.LoadString(UUIDKey);
            if (string.IsNullOrEmpty(uuid))
            {
                uuid = provider.UUID;
                provider.SaveLocalData(UUIDKey, uuid);
            }
            loginRequest = new Commands.Account.LoginRequest()
            {
                UUID = uuid,
                DeviceID = provider.DeviceID,
                Platform = platform,
                Key = version,
                Profile = signature,
                Serial = favorite != null ? favorite.Value : 0,
            };
            SendCommand(loginRequest);
        }

        public void PlayerCreate(string name)
        {
            SendCommand(new Commands.Player.CreateRequest() { Name = name });
        }

        public void PlayerNameEdit(string name)
        {
            SendCommand(new Commands.Player.NameRequest() { Name = name });
        }

        public void AccountPublish()
        {
            SendCommand(new Commands.Account.PublishRequest());
        }

        public void Report(ReportType type, string text)
        {
            SendCommand(new Commands.ReportRequest() { Category = type, Value = text });
        }

        /// <summary>
        /// Binds each response type to its handler. The create and login answers carry the full
        /// player data.
        /// </summary>
        void RegisterAccountHandlers()
        {
            Register<Commands.Account.CreateResponse>(OnAccountCreateResponse);
            Register<Commands.Account.LoginResponse>(OnLoginResponse);
            Register<Commands.Account.PublishResponse>(OnPublishResponse);
            Register<Commands.Player.CreateResponse>(OnPlayerCreateResponse);
            Register<Commands.Player.NameResponse>(OnNameResponse);
            Register<Commands.ReportResponse>(OnReportResponse);
        }

        /// <summary>
        /// The server knows no account for this device yet: create it, then log in again.
        /// </summary>
        bool OnAccountNotExists()
        {
            // With no pending login there is nothing to resend, so it returns false.
            if (loginRequest == null)
            {
                return false;
            }
            // Sends the account creation and then the same login again, in that order, so the
            // login follows the create.
            SendCommand(new Commands.Account.CreateRequest()
            {
                UUID = loginRequest.UUID,
                DeviceID = loginRequest.DeviceID,
                Platform = loginRequest.Platform,
            });
            SendCommand(loginRequest);
            return true;
        }

        void OnAccountCreateResponse(Commands.Account.CreateResponse cmd)
        {
            // Stores the public ID the server assigned to the new account and saves the profile.
            Profile.PublicID = cmd.PublicID;
            Profile.Save();
        }

        void OnLoginResponse(Commands.Account.LoginResponse cmd)
        {
            // Clearing the pending request means a later account-not-found answer no longer
            // triggers a retry.
            loginRequest = null;
            session = cmd.Token;
            // The clock offset is server time minus the time the request was sent. For example,
            // 12:00:05 against 12:00:00 gives 5 seconds. The local variable shares the field's
            // name, so the field is reached through this.
            double timeDiff = (cmd.ServerTime - sentTime).TotalSeconds;
            this.timeDiff = timeDiff;
            // Saves only when the server's public ID differs from the stored one.
            if (Profile.PublicID != cmd.PublicID)
            {
                Profile.PublicID = cmd.PublicID;
                Profile.Save();
            }
            ApplyInfo(PlayerInfo, cmd.PlayerInfo);
            ApplyInfo(CardInfo, cmd.CardInfo);
            ApplyInfo(ItemInfo, cmd.ItemInfo);
            ApplyInfo(QuestInfo, cmd.QuestInfo);
            ApplyInfo(EquipmentInfo, cmd.EquipmentInfo);
            ApplyInfo(PurchaseInfo, cmd.PurchaseInfo);
            ApplyInfo(GiftInfo, cmd.GiftInfo);
            ApplyInfo(RandomShopInfo, cmd.RandomShopInfo);
            ApplyInfo(TacticsInfo, cmd.TacticsInfo);
            ApplyInfo(SocialInfo, cmd.SocialInfo);
            // The sync list is applied after the ten info models are replaced, so its changes land
            // on the new data.
            ApplySync(cmd.List);
            // Runs after CardInfo is applied, because it picks cards from CardInfo.
            SetupTeams();
            if (OnLogin != null)
            {
                OnLogin(timeDiff);
            }
        }

        /// <summary>
        /// Applies seven of the models a login applies. The random shop is fetched with a separate
        /// request, and tactics and social info are not set here.
        /// </summary>
        void OnPlayerCreateResponse(Commands.Player.CreateResponse cmd)
        {
            ApplyInfo(PlayerInfo, cmd.PlayerInfo);
            ApplyInfo(CardInfo, cmd.CardInfo);
            ApplyInfo(ItemInfo, cmd.ItemInfo);
            ApplyInfo(QuestInfo, cmd.QuestInfo);
            ApplyInfo(EquipmentInfo, cmd.EquipmentInfo);
            ApplyInfo(PurchaseInfo, cmd.PurchaseInfo);
            ApplyInfo(GiftInfo, cmd.GiftInfo);
            SendCommand(new Commands.RandomShop.InfoRequest());
            SetupTeams();
            if (OnPlayerCreate != null)
            {
                OnPlayerCreate();
            }
        }

        /// <summary>
        /// Every player has the same number of teams; a team left empty is filled with the first
        /// cards, so that a new player can start a quest at once.
        /// </summary>
        void SetupTeams()
        {
            // Without player data there is nothing to set up, so teams are left as they are.
            if (!PlayerInfo.IsAvailable)
            {
                return;
            }
            TeamInfo.Setup(TeamCount, TeamSize);
            Team team = TeamInfo[0];
            // True when every place is empty or points to a card that CardInfo no longer holds. A
            // team with no places at all also passes.
            if (team.Members.TrueForAll(o => o.IsEmpty || CardInfo[o] == null))
            {
                List<Serial> members = new List<Serial>();
                // Takes the first TeamSize cards in CardInfo order. With 3 cards, 3 serials are
                // picked and Update fills the other 2 places with Serial.Empty.
                foreach (Card card in CardInfo.List)
                {
                    if (members.Count < TeamSize)
                    {
                        members.Add(card.Serial);
                    }
                }
                TeamInfo.Update(0, members);
                // Update marked the teams as changed, so this call saves them and syncs them.
                TeamInfo.ApplyChange();
            }
        }

        void OnNameResponse(Commands.Player.NameResponse cmd)
        {
            // The new name is set from the server's answer, not from the name that was requested.
            PlayerInfo.Name = cmd.Name;
        }

        void OnPublishResponse(Commands.Account.PublishResponse cmd)
        {
            if (OnAccountPublish != null)
            {
                OnAccountPublish(cmd.TransferID);
            }
        }

        void OnReportResponse(Commands.ReportResponse cmd)
        {
            if (OnReport != null)
            {
                OnReport(cmd.Category);
            }
        }
    }
}
