// Stand-in for the game's server: one device's account and the player's whole state, kept in memory.
using System;
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;

namespace GameServer
{
    /// <summary>
    /// Holds one account's whole player state in memory and turns parts of it into strings through
    /// Wire, whose Encode runs the caller's write steps inside Serialize; EncodePlayer gives an
    /// empty string until HasPlayer is set, and the indexer reads 0 for any property never stored.
    /// </summary>
    public class Account
    {
        public string UUID;
        public string PublicID;
        public string Token;
        public string TransferID;

        public bool HasPlayer;
        public string Name = string.Empty;
        public Dictionary<int, int> Properties = new Dictionary<int, int>();
        public CardInfo Cards = new CardInfo();
        public ItemInfo Items = new ItemInfo();
        public EquipmentInfo Equipments = new EquipmentInfo();
        public List<QuestState> Quests = new List<QuestState>();
        public Dictionary<int, LimitedQuestObj> Limited = new Dictionary<int, LimitedQuestObj>();
        public Dictionary<int, int> Purchases = new Dictionary<int, int>();
        public int Gem;
        public GiftInfo Gifts = new GiftInfo();
        public RandomShopInfo RandomShop = new RandomShopInfo();
        public TacticsInfo Tactics = new TacticsInfo();
        public FaithInfo Faith = new FaithInfo();
        public PVPInfo PVP = new PVPInfo();
        public Dictionary<int, Ranking> Rankings = new Dictionary<int, Ranking>();
        public Dictionary<int, DateTime> SocialPurchases = new Dictionary<int, DateTime>();
        public long FavoriteCard;
        public QuestInstance CurrentQuest;
        public List<long> CurrentMembers = new List<long>();
        public long CurrentTicket;
        public bool CurrentRescue;
        public Dictionary<long, string> Tickets = new Dictionary<long, string>();
        public int DailyPoint;
        public DateTime DailyPointDate;
        public Crusade Crusade = new Crusade();
        public int RescueCount;
        public DateTime RescueUpdateTime = DateTime.MinValue;

        public int this[PropertyID id]
        {
            get
            {
                int value = 0;
                Properties.TryGetValue((int)id, out value);
                return value;
            }
            set { Properties[(int)id] = value; }
        }

        public QuestState GetQuest(int questId)
        {
            return Quests.Find(o => o.QuestID == questId);
        }

        public bool IsCleared(int questId)
        {
            QuestState state = GetQuest(questId);
            return state != null && state.IsCleared;
        }

        public int ItemCount(int itemId)
        {
            return Items.Count(itemId);
        }

        public string EncodePlayer()
        {
            if (!HasPlayer)
            {
                return string.Empty;
            }
            return Wire.Encode(delegate(IOutput output)
            {
                output.Write(Name);
                output.Write(Properties);
            });
        }

        public string EncodePurchase()
        {
            return Wire.Encode(delegate(IOutput output)
            {
                output.Write(Purchases);
                output.Write(Gem);
            });
        }

        public string EncodeRanking()
        {
            return Wire.Encode(delegate(IOutput output)
            {
                output.Write(Rankings);
            });
        }

        public string EncodeQuest()
        {
            QuestInfo info = new QuestInfo();
            info.List.AddRange(Quests);
            info.RescueCount = RescueCount;
            info.RescueUpdateTime = RescueUpdateTime;
            return info.Serialize();
        }
    }

    /// <summary>
    /// Writes data in the form the client's model reads it from a string.
    /// </summary>
    public class Wire : SerializableObject
    {
        private Action<IOutput> writer;

        public static string Encode(Action<IOutput> writer)
        {
            Wire wire = new Wire();
            wire.writer = writer;
            return wire.Serialize();
        }

        protected override void Serialize(IOutput output)
        {
            writer(output);
        }

        protected override void DeSerialize(IInput input)
        {
        }
    }
}
