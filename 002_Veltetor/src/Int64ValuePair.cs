/*
 * Holds two longs, OriginValue then NewValue, written and read as two 64-bit values in that order;
 * the parameterless constructor lets Read<T> create it before filling it.
 */
namespace Veltetor
{
    public class Int64ValuePair : ISerializable
    {
        public long OriginValue;
        public long NewValue;

        public Int64ValuePair() { }

        public void Serialize(IOutput output)
        {
            output.Write(OriginValue);
            output.Write(NewValue);
        }

        public void DeSerialize(IInput input)
        {
            OriginValue = input.ReadInt64();
            NewValue = input.ReadInt64();
        }
    }
}
