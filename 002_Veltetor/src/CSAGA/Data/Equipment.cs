/*
 * An equipment item of the player or of a friend's snapshot.
 */
using System.Collections.Generic;
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
    public class Equipment : EquipmentObj
    {
        /// <summary>
        /// Takes the new value of every property in the diff, and the new card serial when the
        /// diff moves the item to another card.
        /// </summary>
        internal void ApplyChange(EquipmentDiff diff)
        {
            foreach (KeyValuePair<PropertyID, ValuePair> item in diff.Select())
            {
                this[item.Key] = item.Value.Value2;
            }
            if (diff.CardSerial != null)
            {
                CardSerial = Veltetor.Serial.Create(diff.CardSerial.NewValue);
            }
        }
    }
}
