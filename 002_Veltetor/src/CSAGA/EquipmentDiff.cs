/*
 * Describes property changes for one equipment item, picked by serial, with an optional card
 * serial change, on top of the PropertyDiff base.
 */
namespace Veltetor.CSAGA
{
    public class EquipmentDiff : PropertyDiff
    {
        public long Serial;

        public Int64ValuePair CardSerial;

        #region serialization

        public override void Serialize(IOutput output)
        {
            base.Serialize(output);
            output.Write(Serial);
            // SafeWrite and SafeRead let CardSerial be null, and they are read back after the base
            // fields in the order written.
            output.SafeWrite(CardSerial);
            
        }

        public override void DeSerialize(IInput input)
        {
            base.DeSerialize(input);
            Serial = input.ReadInt64();
            CardSerial = input.SafeRead<Int64ValuePair>();
        }

        #endregion serialization

        /// <summary>
        /// For example, Create(5, id, 10, 12) gives a diff for item 5 that records id going from 10
        /// to 12.
        /// </summary>
        public static EquipmentDiff Create(long serial, PropertyID id, int oldValue, int newValue)
        {
            EquipmentDiff obj = new EquipmentDiff();
            obj.Serial = serial;
            obj.Add(id, oldValue, newValue);
            return obj;
        }
    }
}
