/*
 * Serializable dictionary container keyed by int: the base of TrophyInfoObj<T>. Each object also
 * keeps the staleness limits of its own type in TimeLimit.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Internal
{
    public class DictionaryObj<T> : SerializableObject where T : ISerializable, new()
    {
        public Dictionary<int, T> List;

        internal TimeLimit TimeLimit = new TimeLimit();

        public DictionaryObj()
        {
            List = new Dictionary<int, T>();
        }

        protected override void Serialize(IOutput output)
        {
            output.Write(List);
        }

        protected override void DeSerialize(IInput input)
        {
            List = input.ReadInt32Dictionary<T>();
        }
    }
}
