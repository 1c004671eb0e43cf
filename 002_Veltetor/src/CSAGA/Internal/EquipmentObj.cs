/*
 * An equipment item: its serial, the card it is equipped on and its property values keyed by
 * PropertyID (ID, slot, rolled HP/ATK/REV/CHG, effect and counter).
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Internal
{
    /// <summary>
    /// Holds an equipment item as a sparse property map, with typed properties as shortcuts over
    /// the PropertyID indexer, plus its own serial and the card serial it is attached to.
    /// </summary>
    public class EquipmentObj : ISerializable
    {
        /// <summary>
        /// A raw long, unlike CardSerial. Because this field is named Serial, the Serial type has
        /// to be written as Veltetor.Serial inside this class.
        /// </summary>
        public long Serial;
        public Serial CardSerial = Veltetor.Serial.Empty;

        /// <summary>
        /// Keys are PropertyID values cast to int. Any property absent here reads as 0 through the
        /// indexer.
        /// </summary>
        internal Dictionary<int, int> list = new Dictionary<int, int>();

        /// <summary>
        /// A missing key gives 0 through TryGetValue's default. Setting a key adds or overwrites
        /// it, so it is then written on the next Serialize.
        /// </summary>
        public int this[PropertyID id]
        {
            get
            {
                int value = 0;
                list.TryGetValue((int)id, out value);
                return value;
            }
            set { list[(int)id] = value; }
        }

        public int ID
        {
            get { return this[PropertyID.ID]; }
            set { this[PropertyID.ID] = value; }
        }

        /// <summary>
        /// Each of these wrappers reads and writes the same map entry as the indexer. An item whose
        /// map lacks Hp, for example, reports Hp as 0.
        /// </summary>
        public int Hp
        {
            get { return this[PropertyID.Hp]; }
            set { this[PropertyID.Hp] = value; }
        }

        public int Atk
        {
            get { return this[PropertyID.Atk]; }
            set { this[PropertyID.Atk] = value; }
        }

        public int Rev
        {
            get { return this[PropertyID.Rev]; }
            set { this[PropertyID.Rev] = value; }
        }

        public int Chg
        {
            get { return this[PropertyID.Chg]; }
            set { this[PropertyID.Chg] = value; }
        }

        public int Slot
        {
            get { return this[PropertyID.Slot]; }
            set { this[PropertyID.Slot] = value; }
        }

        public int EffectID
        {
            get { return this[PropertyID.EffectID]; }
            set { this[PropertyID.EffectID] = value; }
        }

        public int Counter
        {
            get { return this[PropertyID.Counter]; }
            set { this[PropertyID.Counter] = value; }
        }

        public int CounterType
        {
            get { return this[PropertyID.CounterType]; }
            set { this[PropertyID.CounterType] = value; }
        }

        /// <summary>
        /// The stream order is own serial, card serial as a long, then the property map.
        /// DeSerialize reads the same order.
        /// </summary>
        public void Serialize(IOutput output)
        {
            output.Write(Serial);
            output.Write(CardSerial.Value);
            output.Write(list);
        }

        public void DeSerialize(IInput input)
        {
            Serial = input.ReadInt64();
            // The card serial is rebuilt from its long through Serial.Create, the counterpart of
            // the .Value written in Serialize.
            CardSerial = Veltetor.Serial.Create(input.ReadInt64());
            list = input.ReadInt32Dictionary();
        }
    }
}
