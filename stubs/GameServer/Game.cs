// Stand-in for the game's server: decodes each request, runs it on the player's state and the tables, encodes the answer.
using System;
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Commands = Veltetor.CSAGA.Commands;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;

namespace GameServer
{
    public class GameError : Exception
    {
        public ErrorCode Code;
        public ErrorLevel Level;

        public GameError(ErrorCode code)
            : this(code, ErrorLevel.Warning)
        {
        }

        public GameError(ErrorCode code, ErrorLevel level)
            : base(code.ToString())
        {
            Code = code;
            Level = level;
        }
    }

    public partial class Game
    {
        private const int StartCardCount = 5;
        private const int StartGem = 100;
        private const int StartTalkPoint = 10;

        private Serializer serializer = new Serializer();
        private Dictionary<Type, Func<Account, ICommand, ICommand>> handlers = new Dictionary<Type, Func<Account, ICommand, ICommand>>();
        private Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        private Random random = new Random();
        private long serial;

        public Game(string dataPath)
        {
            Tables.Load(dataPath);
            Veltetor.CSAGA.Calc.Calculator.Initialize();
            RegisterAccount();
            RegisterCard();
            RegisterQuest();
            RegisterShop();
            RegisterSocial();
        }

        public DateTime Now
        {
            get { return DateTime.Now; }
        }

        public byte[] Handle(string session, byte[] body)
        {
            lock (this)
            {
                ICommand answer;
                try
                {
                    answer = Handle(session, serializer.DeSerialize(body));
                }
                catch (GameError e)
                {
                    answer = new Commands.RegularError() { Status = e.Code, Value = e.Message, Category = e.Level };
                }
                catch (Exception e)
                {
                    answer = new Commands.InvalidOperation() { Value = e.Message };
                }
                return serializer.Serialize(answer);
            }
        }

        ICommand Handle(string session, ICommand request)
        {
            if (request is Commands.Account.CreateRequest)
            {
                return Create((Commands.Account.CreateRequest)request);
            }
            if (request is Commands.Account.LoginRequest)
            {
                return Login((Commands.Account.LoginRequest)request);
            }
            Account account;
            if (string.IsNullOrEmpty(session) || !sessions.TryGetValue(session, out account))
            {
                throw new GameError(ErrorCode.NotLoginYet, ErrorLevel.Error);
            }
            Func<Account, ICommand, ICommand> handler;
            if (!handlers.TryGetValue(request.GetType(), out handler))
            {
                throw new GameError(ErrorCode.NotImplemented, ErrorLevel.Error);
            }
            if (!account.HasPlayer && !(request is Commands.Player.CreateRequest))
            {
                throw new GameError(ErrorCode.PlayerIllegal, ErrorLevel.Error);
            }
            return handler(account, request);
        }

        void Register<T>(Func<Account, T, ICommand> handler) where T : ICommand
        {
            handlers[typeof(T)] = delegate(Account account, ICommand cmd) { return handler(account, (T)cmd); };
        }

        public long NextSerial()
        {
            return ++serial;
        }

        public Account FindPlayer(string publicId)
        {
            foreach (Account account in accounts.Values)
            {
                if (account.HasPlayer && account.PublicID == publicId)
                {
                    return account;
                }
            }
            return null;
        }

        /// <summary>
        /// Hands a reward to the player: a card (count*1000 + rare*100 + luck, card ID), items or
        /// a piece of equipment (count, item ID), or an amount of a currency.
        /// </summary>
        public void Grant(Account account, Changes changes, DropType type, int value1, int value2)
        {
            switch (type)
            {
                case DropType.Card:
                    for (int i = 0; i < Math.Max(1, value1 / 1000); ++i)
                    {
                        changes.AddCard(CreateCard(value2, value1 / 100 % 10, value1 % 100));
                    }
                    break;
                case DropType.Item:
                    Veltetor.CSAGA.ConstData.Item item = Tables.Instance.Item[value2];
                    if (item != null && item.n_TYPE == ItemType.Equipment)
                    {
                        for (int i = 0; i < value1; ++i)
                        {
                            Equipment equipment = Veltetor.CSAGA.Calc.Equipment.Generate<Equipment>(value2);
                            equipment.Serial = NextSerial();
                            changes.AddEquipment(equipment);
                        }
                    }
                    else
                    {
                        changes.AddItem(value2, value1);
                    }
                    break;
                case DropType.Gem:
                    changes.AddGem(value1);
                    break;
                case DropType.Coin:
                    changes.AddProperty(PropertyID.Coin, value1);
                    break;
                case DropType.Crystal:
                    changes.AddProperty(PropertyID.Crystal, value1);
                    break;
                case DropType.TalkPoint:
                    changes.AddProperty(PropertyID.TalkPoint, value1);
                    break;
                case DropType.FriendPoint:
                    changes.AddProperty(PropertyID.FP, value1);
                    break;
                case DropType.QuestCount:
                    changes.AddProperty(PropertyID.QuestCount, value1);
                    break;
                case DropType.Tactics:
                    if (!account.Tactics.List.Contains(value2))
                    {
                        account.Tactics.List.Add(value2);
                        SyncTactics tactics = new SyncTactics();
                        tactics.TacticsID = value2;
                        changes.Add(tactics);
                    }
                    break;
            }
        }

        public void GrantDrop(Account account, Changes changes, int dropId)
        {
            Veltetor.CSAGA.ConstData.Drop drop = Tables.Instance.Drop[dropId];
            if (drop != null)
            {
                Gift gift = Veltetor.CSAGA.Calc.Drop.ToGift(drop);
                Grant(account, changes, gift.Type, gift.Value1, gift.Value2);
            }
        }

        public Card CreateCard(int cardId, int rare, int luck)
        {
            Card card = new Card();
            card.Serial = Serial.Create(NextSerial());
            card.ID = cardId;
            card.Rare = rare;
            card.Luck = luck;
            card.FixRare();
            return card;
        }

        /// <summary>
        /// Takes a price in the given currency, or fails with the currency's error.
        /// </summary>
        public void Pay(Account account, Changes changes, DropType type, int cost, int itemId)
        {
            if (cost <= 0)
            {
                return;
            }
            switch (type)
            {
                case DropType.Gem:
                    if (account.Gem < cost)
                    {
                        throw new GameError(ErrorCode.GemNotEnough);
                    }
                    account.Gem -= cost;
                    break;
                case DropType.Coin:
                    PayProperty(account, changes, PropertyID.Coin, cost, ErrorCode.CoinNotEnough);
                    break;
                case DropType.Crystal:
                    PayProperty(account, changes, PropertyID.Crystal, cost, ErrorCode.CrystalNotEnough);
                    break;
                case DropType.FriendPoint:
                    PayProperty(account, changes, PropertyID.FP, cost, ErrorCode.FPNotEnough);
                    break;
                case DropType.TalkPoint:
                    PayProperty(account, changes, PropertyID.TalkPoint, cost, ErrorCode.ArticleNotAvailable);
                    break;
                case DropType.QuestCount:
                    PayProperty(account, changes, PropertyID.QuestCount, cost, ErrorCode.ArticleNotAvailable);
                    break;
                case DropType.Item:
                    if (account.ItemCount(itemId) < cost)
                    {
                        throw new GameError(ErrorCode.ItemNotEnough);
                    }
                    changes.AddItem(itemId, -cost);
                    break;
                default:
                    throw new GameError(ErrorCode.ArticleNotAvailable);
            }
        }

        void PayProperty(Account account, Changes changes, PropertyID id, int cost, ErrorCode error)
        {
            if (account[id] < cost)
            {
                throw new GameError(error);
            }
            changes.AddProperty(id, -cost);
        }

        public void CheckCardSpace(Account account, int count)
        {
            int capacity = Tables.Instance.CardSpaceCalc.Count(Purchased(account, ArticleID.CardSpace));
            if (account.Cards.List.Count + count > capacity)
            {
                throw new GameError(ErrorCode.ArticleOverflow);
            }
        }

        public int Purchased(Account account, ArticleID id)
        {
            int count = 0;
            account.Purchases.TryGetValue((int)id, out count);
            return count;
        }

        public Card FindCard(Account account, long serial)
        {
            Card card = account.Cards[serial];
            if (card == null)
            {
                throw new GameError(ErrorCode.CardNotExists);
            }
            return card;
        }
    }
}
