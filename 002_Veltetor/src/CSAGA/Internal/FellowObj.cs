/*
 * A contact: public ID and relation flags (bit 0 follow, bit 16 fan).
 */
namespace Veltetor.CSAGA.Internal
{
    public class FellowObj : ISerializable
    {
        public string PublicID = string.Empty;
        public ComplexI32 Complex = new ComplexI32();

        public void Serialize(IOutput output)
        {
            output.Write(PublicID);
            output.Write(Complex.Value);
        }

        public void DeSerialize(IInput input)
        {
            PublicID = input.ReadString();
            Complex = new ComplexI32 { Value = input.ReadInt32() };
        }
    }
}
