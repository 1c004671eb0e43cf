/*
 * Card operations on the server (awaken, luck, lock, favourite), equipment sale, and the teams,
 * which are kept on the device and only backed up on the server.
 */
using System;
using System.Collections.Generic;
using Veltetor.CSAGA.Data;

namespace Veltetor.CSAGA.Services
{
    public partial class GameService
    {
        /// <summary>
        /// Raised after a card operation's sync is applied, with the operation type, the changed
        /// card and the player's property changes.
        /// </summary>
        public event CardOperateDelegate OnCardOperate;
        public event Action OnEquipmentReplace;

        public void CardAwaken(Serial serial, int group)
        {
            // The group is sent as the request's Value.
            SendCommand(new Commands.Card.AwakenRequest() { Serial = serial.Value, Value = group });
        }

        public void CardLuck(Serial serial)
        {
            SendCommand(new Commands.Card.LuckRequest() { Serial = serial.Value });
        }

        public void CardLock(List<Serial> locks, List<Serial> unlocks)
        {
            // Cards to lock and cards to unlock are sent together, each list converted to raw
            // serial values.
            SendCommand(new Commands.Card.LockRequest() { Value1 = ToLongs(locks), Value2 = ToLongs(unlocks) });
        }

        public void SetFavorite(Serial serial)
        {
            SendCommand(new Commands.Card.HeaderRequest() { Serial = serial.Value });
        }

        public void EquipmentSell(List<long> serials)
        {
            SendCommand(new Commands.Equipment.SellRequest() { List = serials });
        }

        /// <summary>
        /// Team calls work only on the local TeamInfo: they mark it as changed and raise OnChange.
        /// Nothing is saved or sent until TeamInfo.ApplyChange runs. Selecting the team already
        /// selected does nothing.
        /// </summary>
        public void TeamSelect(int index)
        {
            TeamInfo.Select(index);
        }

        /// <summary>
        /// The team index and the member place must be in range, because List's indexer throws
        /// otherwise.
        /// </summary>
        public void TeamUpdate(int index, int member, long serial)
        {
            TeamInfo.Update(index, member, Serial.Create(serial));
        }

        /// <summary>
        /// Converts the raw serials and passes them on. Update pads missing places with
        /// Serial.Empty and ignores extra entries.
        /// </summary>
        public void TeamUpdate(int index, List<long> members)
        {
            List<Serial> serials = new List<Serial>(members.Count);
            foreach (long serial in members)
            {
                serials.Add(Serial.Create(serial));
            }
            TeamInfo.Update(index, serials);
        }

        public void TeamUpdate(int index, List<Serial> members)
        {
            TeamInfo.Update(index, members);
        }

        /// <summary>
        /// Copies the serials into a list of their long values, in the same order.
        /// </summary>
        static List<long> ToLongs(List<Serial> serials)
        {
            List<long> result = new List<long>(serials.Count);
            foreach (Serial serial in serials)
            {
                result.Add(serial.Value);
            }
            return result;
        }

        void RegisterCardHandlers()
        {
            // Awaken, luck and lock answers share one handler and differ only in the operation
            // type they report.
            Register<Commands.Card.AwakenResponse>(delegate(Commands.Card.AwakenResponse cmd) { OnCardResponse(CardOpertaionType.Awaken, cmd.List); });
            Register<Commands.Card.LuckResponse>(delegate(Commands.Card.LuckResponse cmd) { OnCardResponse(CardOpertaionType.Luck, cmd.List); });
            Register<Commands.Card.LockResponse>(delegate(Commands.Card.LockResponse cmd) { OnCardResponse(CardOpertaionType.Lock, cmd.List); });
            Register<Commands.Equipment.SellResponse>(OnEquipmentSellResponse);
        }

        void OnCardResponse(CardOpertaionType type, List<ISyncData> list)
        {
            // The sync is applied before listeners run, so they see the models already updated.
            ApplySync(list);
            SyncPlayer player = Find<SyncPlayer>(list);
            if (OnCardOperate != null)
            {
                // Without a player entry in the sync list, handlers get an empty PropertyDiff
                // rather than null.
                OnCardOperate(type, Find<SyncCard>(list), player != null ? player.Diff : new PropertyDiff());
            }
        }

        void OnEquipmentSellResponse(Commands.Equipment.SellResponse cmd)
        {
            // After the sale's sync is applied, listeners are told that equipment has changed.
            ApplySync(cmd.List);
            if (OnEquipmentReplace != null)
            {
                OnEquipmentReplace();
            }
        }
    }
}
