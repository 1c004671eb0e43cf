/*
 * An item stack: item ID and count.
 */
namespace Veltetor.CSAGA.Internal
{
    /// <summary>
    /// Holds one stack of an item: which item and how many.
    /// </summary>
    public class ItemObj : ISerializable
    {
        public int ID;
        public int Count;

        /// <summary>
        /// Two ints, ID first; DeSerialize reads them in the same order.
        /// </summary>
        public void Serialize(IOutput output)
        {
            output.Write(ID);
            output.Write(Count);
        }

        public void DeSerialize(IInput input)
        {
            ID = input.ReadInt32();
            Count = input.ReadInt32();
        }
    }
}
