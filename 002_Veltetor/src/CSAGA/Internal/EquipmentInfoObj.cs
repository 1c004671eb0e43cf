/*
 * Generic list container for equipment entries; subclasses fix the element type.
 */
namespace Veltetor.CSAGA.Internal
{
    public class EquipmentInfoObj<T> : ListObj<T> where T : EquipmentObj, new()
    {
        #region Constructors

        public EquipmentInfoObj()
            : base()
        {
        }

        #endregion Constructors
    }
}
