/*
 * A card as the server sends it: its serial and its property values keyed by PropertyID.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Internal
{
    /// <summary>
    /// Holds a card's values in a sparse map from PropertyID to int, so properties the server never
    /// sent cost nothing and read as zero.
    /// </summary>
    public class CardObj : ISerializable
    {
        public Serial Serial = Serial.Empty;

        /// <summary>
        /// Keys are PropertyID values cast to int, because the dictionary is written and read as an
        /// int-keyed map.
        /// </summary>
        internal Dictionary<int, int> list = new Dictionary<int, int>();

        /// <summary>
        /// A property missing from the map reads as 0, because TryGetValue leaves value at 0. The
        /// setter adds or overwrites the entry.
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

        public void Serialize(IOutput output)
        {
            // The serial goes out as its long value and comes back through Serial.Create on
            // reading.
            output.Write(Serial.Value);
            output.Write(list);
        }

        public void DeSerialize(IInput input)
        {
            Serial = Serial.Create(input.ReadInt64());
            list = input.ReadInt32Dictionary();
        }
    }
}
