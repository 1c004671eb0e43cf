// Stand-in for the game's server: the changes one request makes to a player, sent back as sync data.
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;

namespace GameServer
{
    /// <summary>
    /// Applies a request's changes to an Account at once while recording them, so ToList can turn
    /// them into sync data: property and gem changes become one SyncPlayer holding old and new
    /// values, card, item and equipment changes one entry each when present, then any data passed
    /// to Add; equipment updates always go out as an empty list.
    /// </summary>
    public class Changes
    {
        private Account account;
        private PropertyDiff player = new PropertyDiff();
        private bool hasPlayer;
        private List<CardObj> addCards = new List<CardObj>();
        private Dictionary<long, CardDiff> cardDiffs = new Dictionary<long, CardDiff>();
        private Dictionary<int, ItemObj> items = new Dictionary<int, ItemObj>();
        private List<EquipmentObj> addEquipments = new List<EquipmentObj>();
        private List<long> deleteEquipments = new List<long>();
        private List<ISyncData> others = new List<ISyncData>();

        public Changes(Account account)
        {
            this.account = account;
        }

        public void SetProperty(PropertyID id, int value)
        {
            player.Add(id, account[id], value);
            account[id] = value;
            hasPlayer = true;
        }

        public void AddProperty(PropertyID id, int value)
        {
            SetProperty(id, account[id] + value);
        }

        public void AddGem(int value)
        {
            player.Add(PropertyID.Gem, account.Gem, account.Gem + value);
            account.Gem += value;
            hasPlayer = true;
        }

        public void AddCard(Card card)
        {
            account.Cards.List.Add(card);
            addCards.Add(card);
        }

        public void SetCard(Card card, PropertyID id, int value)
        {
            CardDiff diff;
            if (!cardDiffs.TryGetValue(card.Serial.Value, out diff))
            {
                diff = new CardDiff();
                diff.Serial = card.Serial.Value;
                cardDiffs.Add(diff.Serial, diff);
            }
            diff.Add(id, card[id], value);
            card[id] = value;
        }

        public void AddItem(int itemId, int count)
        {
            ItemObj item = account.Items.List.Find(o => o.ID == itemId);
            if (item == null)
            {
                item = new ItemObj();
                item.ID = itemId;
                account.Items.List.Add(item);
            }
            item.Count += count;
            items[itemId] = item;
        }

        public void AddEquipment(Equipment equipment)
        {
            account.Equipments.List.Add(equipment);
            addEquipments.Add(equipment);
        }

        public void DeleteEquipment(Equipment equipment)
        {
            account.Equipments.List.Remove(equipment);
            deleteEquipments.Add(equipment.Serial);
        }

        public void Add(ISyncData data)
        {
            others.Add(data);
        }

        public List<ISyncData> ToList()
        {
            List<ISyncData> list = new List<ISyncData>();
            if (hasPlayer)
            {
                SyncPlayer sync = new SyncPlayer();
                sync.Diff = player;
                list.Add(sync);
            }
            if (addCards.Count > 0 || cardDiffs.Count > 0)
            {
                SyncCard sync = new SyncCard();
                sync.AddList = addCards;
                sync.UpdateList = new List<CardDiff>(cardDiffs.Values);
                list.Add(sync);
            }
            if (items.Count > 0)
            {
                SyncItem sync = new SyncItem();
                sync.List = new List<ItemObj>(items.Values);
                list.Add(sync);
            }
            if (addEquipments.Count > 0 || deleteEquipments.Count > 0)
            {
                SyncEquipment sync = new SyncEquipment();
                sync.AddList = addEquipments;
                sync.DeleteList = deleteEquipments;
                sync.UpdateList = new List<EquipmentDiff>();
                list.Add(sync);
            }
            list.AddRange(others);
            return list;
        }
    }
}
