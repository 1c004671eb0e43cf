/*
 * A gift in the gift box: what it gives (drop type and values) and its text.
 */
namespace Veltetor.CSAGA.Internal
{
    public class GiftObj : ISerializable
    {
        public long Serial;
        public DropType Type;
        public int Value1;
        public int Value2;
        public string Description = string.Empty;

        public void Serialize(IOutput output)
        {
            output.Write(Serial);
            output.Write((int)Type);
            output.Write(Value1);
            output.Write(Value2);
            output.Write(Description);
        }

        public void DeSerialize(IInput input)
        {
            Serial = input.ReadInt64();
            Type = (DropType)input.ReadInt32();
            Value1 = input.ReadInt32();
            Value2 = input.ReadInt32();
            Description = input.ReadString();
        }
    }
}
