/*
 * The changes of an object's properties, each kept as its old and new value. Adding a property
 * twice keeps the first old value and the last new one.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA
{
    /// <summary>
    /// Collects property changes as old/new value pairs keyed by PropertyID and serializes them as
    /// a counted list of entries.
    /// </summary>
    public class PropertyDiff : ISerializable
    {
        private readonly Dictionary<PropertyID, ValuePair> list = new Dictionary<PropertyID, ValuePair>();

        /// <summary>
        /// If the property is already present, its stored old value replaces the one given. For
        /// example, Add(Hp, 10, 12) then Add(Hp, 12, 15) leaves Hp at (10, 15).
        /// </summary>
        public void Add(PropertyID id, int oldValue, int newValue)
        {
            ValuePair pair;
            if (list.TryGetValue(id, out pair))
            {
                oldValue = pair.Value1;
            }
            list[id] = ValuePair.Create(oldValue, newValue);
        }

        /// <summary>
        /// Returns the dictionary itself, not a copy, so callers see any later Add.
        /// </summary>
        public IEnumerable<KeyValuePair<PropertyID, ValuePair>> Select()
        {
            return list;
        }

        public virtual void Serialize(IOutput output)
        {
            // The count comes first so DeSerialize knows how many entries follow.
            output.Write(list.Count);
            foreach (KeyValuePair<PropertyID, ValuePair> pair in list)
            {
                // The key goes out as one byte and is read back with ReadByte, so only PropertyID
                // values from 0 to 255 survive the round trip.
                output.Write((byte)pair.Key);
                output.Write(pair.Value.Value1);
                output.Write(pair.Value.Value2);
            }
        }

        public virtual void DeSerialize(IInput input)
        {
            // Cleared first so that entries from an earlier state don't mix with the loaded ones.
            list.Clear();
            int count = input.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                PropertyID id = (PropertyID)input.ReadByte();
                // The old value is read into a local first because it comes before the new value
                // in the stream.
                int oldValue = input.ReadInt32();
                list[id] = ValuePair.Create(oldValue, input.ReadInt32());
            }
        }
    }
}
