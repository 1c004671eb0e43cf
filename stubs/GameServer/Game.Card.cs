// Stand-in for the game's server: card operations (awaken, luck, lock, favourite, card events) and equipment sale.
using System;
using System.Collections.Generic;
using System.Linq;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using Commands = Veltetor.CSAGA.Commands;

namespace GameServer
{
    public partial class Game
    {
        private const int LockFlag = 1;

        void RegisterCard()
        {
            Register<Commands.Card.AwakenRequest>(Awaken);
            Register<Commands.Card.LuckRequest>(Luck);
            Register<Commands.Card.LockRequest>(Lock);
            Register<Commands.Card.HeaderRequest>(Header);
            Register<Commands.Card.EventRequest>(CardEvent);
            Register<Commands.Equipment.SellRequest>(EquipmentSell);
        }

        /// <summary>
        /// Group 0 raises the rarity of a card at its level cap; any other group raises that
        /// group's awaken level, given the kizuna and rarity the awaken row asks. Both use up the
        /// row's materials.
        /// </summary>
        ICommand Awaken(Account account, Commands.Card.AwakenRequest cmd)
        {
            Card card = FindCard(account, cmd.Serial);
            int group = cmd.Value;
            Changes changes = new Changes(account);
            Veltetor.CSAGA.ConstData.Awaken awaken;
            if (group == 0)
            {
                awaken = Tables.Instance.Awaken.SelectFirst(o => o.n_CARDID == card.ID && o.n_GROUP == 0 && o.n_RARE == card.Rare);
                if (awaken == null)
                {
                    throw new GameError(ErrorCode.CardIllegal);
                }
                CardProperty property = card.Calc();
                if (property.LV < property.LVMax)
                {
                    throw new GameError(ErrorCode.LvNotEnough);
                }
            }
            else
            {
                int lv = card.GetAwakenLV(group) + 1;
                awaken = Tables.Instance.Awaken.SelectFirst(o => o.n_CARDID == card.ID && o.n_GROUP == group && o.n_LV == lv);
                if (awaken == null)
                {
                    throw new GameError(ErrorCode.CardIllegal);
                }
                if (card.Kizuna < awaken.n_KIZUNA)
                {
                    throw new GameError(ErrorCode.KizunaNotEnough);
                }
                if (card.Rare < awaken.n_RARE)
                {
                    throw new GameError(ErrorCode.RareNotEnough);
                }
            }
            for (int i = 0; i < awaken.n_MATERIAL.Length; ++i)
            {
                if (awaken.n_MATERIAL[i] > 0 && account.ItemCount(awaken.n_MATERIAL[i]) < awaken.n_COUNT[i])
                {
                    throw new GameError(ErrorCode.ItemNotEnough);
                }
            }
            for (int i = 0; i < awaken.n_MATERIAL.Length; ++i)
            {
                if (awaken.n_MATERIAL[i] > 0)
                {
                    changes.AddItem(awaken.n_MATERIAL[i], -awaken.n_COUNT[i]);
                }
            }
            if (group == 0)
            {
                changes.SetCard(card, PropertyID.Rare, card.Rare + 1);
            }
            else
            {
                int value = card[PropertyID.Awaken] + (1 << (group * 4));
                changes.SetCard(card, PropertyID.Awaken, value);
            }
            return new Commands.Card.AwakenResponse() { List = changes.ToList() };
        }

        /// <summary>
        /// Luck goes up by one for the card's luck gift (per 100) in luck items.
        /// </summary>
        ICommand Luck(Account account, Commands.Card.LuckRequest cmd)
        {
            Card card = FindCard(account, cmd.Serial);
            Changes changes = new Changes(account);
            int cost = card.Data.n_LUCK_GIFT / 100;
            Pay(account, changes, DropType.Item, cost, Tables.Instance.LuckItemID);
            changes.SetCard(card, PropertyID.Luck, card.Luck + 1);
            return new Commands.Card.LuckResponse() { List = changes.ToList() };
        }

        ICommand Lock(Account account, Commands.Card.LockRequest cmd)
        {
            List<long> locks = cmd.Value1 != null ? cmd.Value1 : new List<long>();
            List<long> unlocks = cmd.Value2 != null ? cmd.Value2 : new List<long>();
            foreach (long serial in locks.Concat(unlocks))
            {
                FindCard(account, serial);
            }
            Changes changes = new Changes(account);
            foreach (long serial in locks)
            {
                Card card = FindCard(account, serial);
                changes.SetCard(card, PropertyID.Complex, card[PropertyID.Complex] | LockFlag);
            }
            foreach (long serial in unlocks)
            {
                Card card = FindCard(account, serial);
                changes.SetCard(card, PropertyID.Complex, card[PropertyID.Complex] & ~LockFlag);
            }
            return new Commands.Card.LockResponse() { List = changes.ToList() };
        }

        ICommand Header(Account account, Commands.Card.HeaderRequest cmd)
        {
            account.FavoriteCard = FindCard(account, cmd.Serial).Serial.Value;
            return new Commands.Card.HeaderResponse() { Serial = account.FavoriteCard };
        }

        /// <summary>
        /// A card's interactive event leads into its quest, when the card is the event's owner and
        /// the event's conditions hold.
        /// </summary>
        ICommand CardEvent(Account account, Commands.Card.EventRequest cmd)
        {
            Card card = FindCard(account, cmd.Serial);
            Interactive interactive = Tables.Instance.Interactive[cmd.ID];
            if (interactive == null || interactive.n_CARDID.Length == 0 || interactive.n_CARDID[0] != card.ID || interactive.n_QUEST == 0)
            {
                throw new GameError(ErrorCode.CardIllegal);
            }
            ErrorCode error = Veltetor.CSAGA.Calc.CardEvent.Check<QuestState>(interactive, card.Kizuna, account.Cards.IDs, account.GetQuest);
            if (error != ErrorCode.Success)
            {
                throw new GameError(error);
            }
            PlayerData luck = Tables.Instance.Player[card.Luck];
            QuestInstance quest = Generate(account, interactive.n_QUEST, luck != null ? luck.n_LUCK_DROP : 0);
            return new Commands.Card.EventResponse() { QuestInfo = quest, List = new Changes(account).ToList() };
        }

        /// <summary>
        /// Sold equipment gives its item row's exp gain in crystals.
        /// </summary>
        ICommand EquipmentSell(Account account, Commands.Equipment.SellRequest cmd)
        {
            List<long> serials = cmd.List != null ? cmd.List : new List<long>();
            for (int i = 0; i < serials.Count; ++i)
            {
                if (account.Equipments[serials[i]] == null || serials.IndexOf(serials[i]) != i)
                {
                    throw new GameError(ErrorCode.EquipmentNotExists);
                }
            }
            Changes changes = new Changes(account);
            foreach (long serial in serials)
            {
                Equipment equipment = account.Equipments[serial];
                changes.DeleteEquipment(equipment);
                Veltetor.CSAGA.ConstData.Item item = Tables.Instance.Item[equipment.ID];
                changes.AddProperty(PropertyID.Crystal, item != null ? item.n_EXP_GAIN : 0);
            }
            return new Commands.Equipment.SellResponse() { List = changes.ToList() };
        }
    }
}
