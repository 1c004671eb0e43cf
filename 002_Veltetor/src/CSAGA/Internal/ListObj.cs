/*
 * Serializable list container: the base of the *InfoObj<T> lists. Each object also keeps the
 * staleness limits of its own type in TimeLimit.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Internal
{
    public class ListObj<T> : SerializableObject where T : ISerializable, new()
    {
        public List<T> List;

        internal TimeLimit TimeLimit = new TimeLimit();

        public ListObj()
        {
            List = new List<T>();
        }

        protected override void Serialize(IOutput output)
        {
            output.Write(List);
        }

        protected override void DeSerialize(IInput input)
        {
            List = input.ReadList<T>();
        }
    }
}
