/*
 * Keeps the client's equipment list and applies server sync batches to it. ApplyChange works in
 * three passes in a fixed order. New entries are copied field by field into Equipment objects and
 * appended, serials on the delete list are looked up and removed, and diffs on the update list go
 * to the matching item's own ApplyChange. Every lookup uses the serial indexer, which searches the
 * list linearly.
 */
using System.Collections.Generic;

using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
    public class EquipmentInfo : EquipmentInfoObj<Equipment>
    {
        /// <summary>
        /// Returns the first item with that serial, or null if there is none; a later item with the
        /// same serial is never reached here.
        /// </summary>
        public Equipment this[long serial]
        {
            get
            {
                return List.Find(o => o.Serial == serial);
            }
        }

        #region Constructors

        public EquipmentInfo()
            : base()
        {
        }

        #endregion Constructors

        internal void ApplyChange(SyncEquipment syncData)
        {
            // add
            if (syncData.AddList != null)
            {
                foreach (var obj in syncData.AddList)
                {
                    // conv EquipmentObj to Equipment
                    Equipment item = new Equipment()
                    {
                        Serial = obj.Serial,
                        ID = obj.ID,
                        CardSerial = obj.CardSerial,
                        Hp = obj.Hp,
                        Atk = obj.Atk,
                        Rev = obj.Rev,
                        Chg = obj.Chg,
                        Slot = obj.Slot,
                        EffectID = obj.EffectID,
                        Counter = obj.Counter,
                        CounterType = obj.CounterType
                    };
                    Add(item);
                }
            }
            // delete
            if (syncData.DeleteList != null)
            {
                // Serials not in the list are skipped, so deleting an already removed item has no
                // effect.
                foreach (var serial in syncData.DeleteList)
                {
                    Equipment obj = this[serial];
                    if (obj != null)
                        Remove(obj);
                }
            }
            // update
            if (syncData.UpdateList != null)
            {
                // Runs after adds and deletes, so a diff can reach an item added in the same
                // batch, but never one deleted in it.
                foreach (var diffData in syncData.UpdateList)
                {
                    Equipment obj = this[diffData.Serial];
                    if(obj != null)
                        obj.ApplyChange(diffData);
                }
            }
        }

        void Add(Equipment obj)
        {
            List.Add(obj);
        }

        void Remove(Equipment obj)
        {
            List.Remove(obj);
        }
    }
}
