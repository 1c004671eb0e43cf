/*
 * Extends PropertyDiff with a long Serial, written and read after the base fields. Both ends must
 * keep this order.
 */
namespace Veltetor.CSAGA
{
    public class CardDiff : PropertyDiff
    {
        public long Serial;

        public override void Serialize(IOutput output)
        {
            base.Serialize(output);
            output.Write(Serial);
        }

        public override void DeSerialize(IInput input)
        {
            base.DeSerialize(input);
            Serial = input.ReadInt64();
        }
    }
}
