/*
 * The random shop's slots: the article (GachaList row) in each slot and whether it is sold.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Data
{
    public class RandomShopInfo : SerializableObject
    {
        public List<int> List = new List<int>();
        /// <summary>
        /// Paired with List by index: State[i] tells whether the article in slot i is sold.
        /// </summary>
        public List<bool> State = new List<bool>();

        /// <summary>
        /// The bools are written as a count followed by each value, so DeSerialize knows how many
        /// to read.
        /// </summary>
        protected override void Serialize(IOutput output)
        {
            output.Write(List);
            output.Write(State.Count);
            foreach (bool item in State)
            {
                output.Write(item);
            }
        }

        /// <summary>
        /// Reads List, then the count, then that many bools into a list sized to the count.
        /// </summary>
        protected override void DeSerialize(IInput input)
        {
            List = input.ReadInt32List();
            int count = input.ReadInt32();
            State = new List<bool>(count);
            for (int i = 0; i < count; ++i)
            {
                State.Add(input.ReadBoolean());
            }
        }
    }
}
