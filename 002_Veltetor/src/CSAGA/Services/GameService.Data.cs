/*
 * The player's data models, and how answers change them: a whole object replaces the local copy,
 * and each sync entry goes to the model it belongs to.
 */
using System;
using System.Collections.Generic;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Services
{
    public partial class GameService
    {
        public Profile Profile { get; private set; }
        public PlayerInfo PlayerInfo { get; private set; }
        public CardInfo CardInfo { get; private set; }
        public TeamInfo TeamInfo { get; private set; }
        public QuestInfo QuestInfo { get; private set; }
        public EquipmentInfo EquipmentInfo { get; private set; }
        public ItemInfo ItemInfo { get; private set; }
        public PurchaseInfo PurchaseInfo { get; private set; }
        public GiftInfo GiftInfo { get; private set; }
        public RandomShopInfo RandomShopInfo { get; private set; }
        public RankingInfo RankingInfo { get; private set; }
        public SocialInfo SocialInfo { get; private set; }
        public TrophyInfo TrophyInfo { get; private set; }
        public IAPInfo IAPInfo { get; private set; }
        public InfinityInfo InfinityInfo { get; private set; }
        public FaithInfo FaithInfo { get; private set; }
        public TacticsInfo TacticsInfo { get; private set; }
        public PVPInfo PVPInfo { get; private set; }
        public CooperateMissionInfo CooperateMissionInfo { get; private set; }

        /// <summary>
        /// The event points earned today, as the last quest end reported them.
        /// </summary>
        public int DailyEventPoint { get; private set; }

        /// <summary>
        /// Builds one empty model per property, so every property is non-null before the first
        /// answer arrives and the handlers can apply data to it without null checks.
        /// </summary>
        void CreateModels()
        {
            Profile = new Profile();
            PlayerInfo = new PlayerInfo();
            CardInfo = new CardInfo();
            TeamInfo = new TeamInfo();
            QuestInfo = new QuestInfo();
            EquipmentInfo = new EquipmentInfo();
            ItemInfo = new ItemInfo();
            PurchaseInfo = new PurchaseInfo();
            GiftInfo = new GiftInfo();
            RandomShopInfo = new RandomShopInfo();
            RankingInfo = new RankingInfo();
            SocialInfo = new SocialInfo();
            TrophyInfo = new TrophyInfo();
            IAPInfo = new IAPInfo();
            InfinityInfo = new InfinityInfo();
            FaithInfo = new FaithInfo();
            TacticsInfo = new TacticsInfo();
            PVPInfo = new PVPInfo();
            CooperateMissionInfo = new CooperateMissionInfo();
        }

        /// <summary>
        /// A null or empty string leaves the target as it was, so an answer that leaves out a
        /// model's data keeps the local copy; otherwise DeSerialize fills the existing object in
        /// place.
        /// </summary>
        static void ApplyInfo(SerializableObject target, string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                target.DeSerialize(data);
            }
        }

        /// <summary>
        /// A null list does nothing. Each entry goes to the first branch whose type test it passes,
        /// and entries of any other type are skipped. Player, card and item changes go through the
        /// overloads below because they touch more than one model or local object.
        /// </summary>
        void ApplySync(List<ISyncData> list)
        {
            if (list == null)
            {
                return;
            }
            foreach (ISyncData data in list)
            {
                if (data is SyncPlayer)
                {
                    ApplyChange((SyncPlayer)data);
                }
                else if (data is SyncCard)
                {
                    ApplyChange((SyncCard)data);
                }
                else if (data is SyncItem)
                {
                    ApplyChange((SyncItem)data);
                }
                else if (data is SyncEquipment)
                {
                    EquipmentInfo.ApplyChange((SyncEquipment)data);
                }
                else if (data is SyncLimitedQuest)
                {
                    QuestInfo.ApplyChange((SyncLimitedQuest)data);
                }
                else if (data is SyncRescue)
                {
                    QuestInfo.ApplyChange((SyncRescue)data);
                }
                else if (data is SyncCrusade)
                {
                    // Only the count and the update time are copied onto the existing crusade
                    // object; its other fields keep their values.
                    QuestInfo.Crusade.Count = ((SyncCrusade)data).Count;
                    QuestInfo.Crusade.UpdateTime = ((SyncCrusade)data).UpdateTime;
                }
                else if (data is SyncQuest)
                {
                    QuestInfo.ApplyChange((SyncQuest)data);
                }
                else if (data is SyncInfinity)
                {
                    InfinityInfo.ApplyChange((SyncInfinity)data);
                }
                else if (data is SyncInfinityPoint)
                {
                    InfinityInfo.ApplyChange((SyncInfinityPoint)data);
                }
                else if (data is SyncSocialPurchase)
                {
                    SocialInfo.ApplyChange((SyncSocialPurchase)data);
                }
                else if (data is SyncFaith)
                {
                    FaithInfo.ApplyChange((SyncFaith)data);
                }
                else if (data is SyncTactics)
                {
                    TacticsInfo.ApplyChange((SyncTactics)data);
                }
            }
        }

        /// <summary>
        /// Returns the first entry that is a T (a subclass also matches), or null when the list is
        /// null or holds none; later entries of the same type are ignored.
        /// </summary>
        static T Find<T>(List<ISyncData> list) where T : class, ISyncData
        {
            if (list != null)
            {
                foreach (ISyncData data in list)
                {
                    if (data is T)
                    {
                        return (T)data;
                    }
                }
            }
            return null;
        }

        void ApplyChange(SyncPlayer data)
        {
            // Value2 of each pair is taken as the property's new value.
            foreach (KeyValuePair<PropertyID, ValuePair> pair in data.Diff.Select())
            {
                // Gems are mirrored into PurchaseInfo as well, so the two models agree: a Gem pair
                // of (100, 80) sets both PurchaseInfo.Gem and PlayerInfo's Gem to 80.
                if (pair.Key == PropertyID.Gem)
                {
                    PurchaseInfo.Gem = pair.Value.Value2;
                }
                PlayerInfo[pair.Key] = pair.Value.Value2;
            }
        }

        void ApplyChange(SyncCard data)
        {
            // New cards are built from the sent serial and property list and appended; each card's
            // ID is also added to the gallery, whose collected changes TriggerEvent sends once the
            // queue is empty.
            if (data.AddList != null)
            {
                foreach (CardObj obj in data.AddList)
                {
                    Card card = new Card();
                    card.Serial = obj.Serial;
                    card.list = obj.list;
                    CardInfo.List.Add(card);
                    LocalObject<GalleryInfo>.Instance.Add(card.ID);
                }
            }
            if (data.UpdateList != null)
            {
                foreach (CardDiff diff in data.UpdateList)
                {
                    Card card = CardInfo[diff.Serial];
                    // An update for a serial with no local card is dropped rather than creating a
                    // card.
                    if (card == null)
                    {
                        continue;
                    }
                    foreach (KeyValuePair<PropertyID, ValuePair> pair in diff.Select())
                    {
                        card[pair.Key] = pair.Value.Value2;
                    }
                }
            }
        }

        void ApplyChange(SyncItem data)
        {
            // The list must not be null, as foreach over it throws. Counts are absolute: a local
            // count of 3 and a synced count of 5 leaves 5, not 8.
            foreach (ItemObj obj in data.List)
            {
                ItemObj item = ItemInfo.List.Find(o => o.ID == obj.ID);
                // An item ID not held yet is added; items that are missing from the sync keep
                // their counts.
                if (item == null)
                {
                    item = new ItemObj();
                    item.ID = obj.ID;
                    ItemInfo.List.Add(item);
                }
                item.Count = obj.Count;
            }
        }
    }
}
