// Stand-in for the game's server: accounts (one per device), login, player creation and name.
using System;
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;
using Commands = Veltetor.CSAGA.Commands;

namespace GameServer
{
    public partial class Game
    {
        /// <summary>
        /// Handles account and player commands for the in-memory Game: Create stores a new account
        /// under its device UUID with a random nine-digit public ID not yet in use, Login replaces
        /// the session token and sends the full player state once a player exists, and CreatePlayer
        /// may run only once per account. RegisterAccount binds only the handlers that take an
        /// Account, so Create and Login are not bound here, and Restore and GallerySync answer with
        /// empty responses.
        /// </summary>
        void RegisterAccount()
        {
            Register<Commands.Account.PublishRequest>(Publish);
            Register<Commands.Player.CreateRequest>(CreatePlayer);
            Register<Commands.Player.NameRequest>(Rename);
            Register<Commands.ReportRequest>(Report);
            Register<Commands.RestoreRequest>(Restore);
            Register<Commands.Gallery.SyncRequest>(GallerySync);
        }

        ICommand Create(Commands.Account.CreateRequest cmd)
        {
            if (string.IsNullOrEmpty(cmd.UUID))
            {
                throw new GameError(ErrorCode.AccountInvalid, ErrorLevel.Error);
            }
            if (accounts.ContainsKey(cmd.UUID))
            {
                throw new GameError(ErrorCode.AccountExists, ErrorLevel.Error);
            }
            Account account = new Account();
            account.UUID = cmd.UUID;
            do
            {
                account.PublicID = random.Next(100000000, 999999999).ToString();
            }
            while (FindPlayer(account.PublicID) != null);
            accounts.Add(account.UUID, account);
            return new Commands.Account.CreateResponse() { PublicID = account.PublicID };
        }

        ICommand Login(Commands.Account.LoginRequest cmd)
        {
            Account account;
            if (string.IsNullOrEmpty(cmd.UUID) || !accounts.TryGetValue(cmd.UUID, out account))
            {
                throw new GameError(ErrorCode.AccountNotExists, ErrorLevel.Notify);
            }
            if (account.Token != null)
            {
                sessions.Remove(account.Token);
            }
            account.Token = Guid.NewGuid().ToString("N");
            sessions.Add(account.Token, account);
            if (account.HasPlayer && cmd.Serial != 0 && account.Cards[cmd.Serial] != null)
            {
                account.FavoriteCard = cmd.Serial;
            }
            Commands.Account.LoginResponse res = new Commands.Account.LoginResponse();
            res.Token = account.Token;
            res.PublicID = account.PublicID;
            res.ServerTime = Now;
            if (account.HasPlayer)
            {
                res.PlayerInfo = account.EncodePlayer();
                res.CardInfo = account.Cards.Serialize();
                res.ItemInfo = account.Items.Serialize();
                res.QuestInfo = account.EncodeQuest();
                res.EquipmentInfo = account.Equipments.Serialize();
                res.PurchaseInfo = account.EncodePurchase();
                res.GiftInfo = account.Gifts.Serialize();
                res.RandomShopInfo = account.RandomShop.Serialize();
                res.TacticsInfo = account.Tactics.Serialize();
                res.List = new List<ISyncData>();
                foreach (LimitedQuestObj limited in account.Limited.Values)
                {
                    if (limited.EndTime > Now)
                    {
                        res.List.Add(SyncOf(limited));
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// A new player starts with the first cards of the card table at their base rarity, some
        /// gems and talk points, and a welcome gift of each currency in the first drop group.
        /// </summary>
        ICommand CreatePlayer(Account account, Commands.Player.CreateRequest cmd)
        {
            if (account.HasPlayer)
            {
                throw new GameError(ErrorCode.PlayerIllegal, ErrorLevel.Error);
            }
            if (string.IsNullOrEmpty(cmd.Name))
            {
                throw new GameError(ErrorCode.PlayerIllegal);
            }
            account.HasPlayer = true;
            account.Name = cmd.Name;
            account.Gem = StartGem;
            account.Faith.ClaimTime = Now;
            account[PropertyID.TalkPoint] = StartTalkPoint;
            foreach (CardData data in Tables.Instance.Card.Select())
            {
                if (account.Cards.List.Count < StartCardCount)
                {
                    account.Cards.List.Add(CreateCard(data.n_ID, data.n_RARE, 0));
                }
            }
            foreach (Veltetor.CSAGA.ConstData.Drop drop in Tables.Instance.Drop.Select())
            {
                if (drop.n_GROUP == 1 && drop.n_DROP_TYPE != DropType.Card)
                {
                    Gift gift = Veltetor.CSAGA.Calc.Drop.ToGift(drop);
                    gift.Serial = NextSerial();
                    account.Gifts.List.Add(gift);
                }
            }
            RefreshRandomShop(account);
            Commands.Player.CreateResponse res = new Commands.Player.CreateResponse();
            res.PlayerInfo = account.EncodePlayer();
            res.CardInfo = account.Cards.Serialize();
            res.ItemInfo = account.Items.Serialize();
            res.QuestInfo = account.EncodeQuest();
            res.EquipmentInfo = account.Equipments.Serialize();
            res.PurchaseInfo = account.EncodePurchase();
            res.GiftInfo = account.Gifts.Serialize();
            return res;
        }

        ICommand Rename(Account account, Commands.Player.NameRequest cmd)
        {
            if (string.IsNullOrEmpty(cmd.Name))
            {
                throw new GameError(ErrorCode.PlayerIllegal);
            }
            account.Name = cmd.Name;
            return new Commands.Player.NameResponse() { Name = account.Name };
        }

        /// <summary>
        /// Publishing gives the account a new transfer code, with which it can be moved.
        /// </summary>
        ICommand Publish(Account account, Commands.Account.PublishRequest cmd)
        {
            account.TransferID = account.PublicID + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            return new Commands.Account.PublishResponse() { TransferID = account.TransferID };
        }

        ICommand Report(Account account, Commands.ReportRequest cmd)
        {
            Console.Error.WriteLine("Report from " + account.PublicID + " (" + cmd.Category + "): " + cmd.Value);
            return new Commands.ReportResponse() { Category = cmd.Category };
        }

        ICommand Restore(Account account, Commands.RestoreRequest cmd)
        {
            return new Commands.RestoreResponse();
        }

        ICommand GallerySync(Account account, Commands.Gallery.SyncRequest cmd)
        {
            return new Commands.Gallery.SyncResponse();
        }
    }
}
