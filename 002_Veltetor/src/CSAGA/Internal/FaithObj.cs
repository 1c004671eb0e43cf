/*
 * One faith slot: its index, the production under way (serial, resulting drop) and when it ends.
 */
using System;

namespace Veltetor.CSAGA.Internal
{
    public class FaithObj : ISerializable
    {
        public int Index;
        public long Serial;
        public int Result;
        public DateTime EndTime = DateTime.MinValue;

        public void Serialize(IOutput output)
        {
            output.Write(Index);
            output.Write(Serial);
            output.Write(Result);
            output.Write(EndTime);
        }

        public void DeSerialize(IInput input)
        {
            Index = input.ReadInt32();
            Serial = input.ReadInt64();
            Result = input.ReadInt32();
            EndTime = input.ReadDateTime();
        }
    }
}
