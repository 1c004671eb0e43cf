/*
 * Generic list container for purchase product entries; subclasses choose the product type.
 */
namespace Veltetor.CSAGA.Internal
{
    public class IAPInfoObj<T> : ListObj<T> where T : IAPProductObj, new()
    {
        #region Constructors

        public IAPInfoObj()
            : base()
        {
        }

        #endregion Constructors
    }
}
