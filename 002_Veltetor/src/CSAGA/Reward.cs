/*
 * A reward handed to the player: what kind (drop type) and its values.
 */
namespace Veltetor.CSAGA
{
    public class Reward : ISerializable
    {
        public DropType Type;
        public int Value1;
        public int Value2;

        public void Serialize(IOutput output)
        {
            output.Write((int)Type);
            output.Write(Value1);
            output.Write(Value2);
        }

        public void DeSerialize(IInput input)
        {
            Type = (DropType)input.ReadInt32();
            Value1 = input.ReadInt32();
            Value2 = input.ReadInt32();
        }
    }
}
