namespace Veltetor
{
    /// <summary>
    /// A set of 32 flags kept in one int; this[i] is bit i.
    /// </summary>
    public class ComplexI32 : ISerializable
    {
        public int Value;

        public ComplexI32() { }

        public bool this[int index]
        {
            get { return (Value & (1 << index)) != 0; }
            set
            {
                if (value)
                    Value |= 1 << index;
                else
                    Value &= ~(1 << index);
            }
        }

        public void Serialize(IOutput output)
        {
            output.Write(Value);
        }

        public void DeSerialize(IInput input)
        {
            Value = input.ReadInt32();
        }
    }
}
