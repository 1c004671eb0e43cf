/*
 * Generic list container for item entries; subclasses choose the item type.
 */
namespace Veltetor.CSAGA.Internal
{
    public class ItemInfoObj<T> : ListObj<T> where T : ItemObj, new()
    {
        #region Constructors

        public ItemInfoObj()
            : base()
        {
        }

        #endregion Constructors
    }
}
