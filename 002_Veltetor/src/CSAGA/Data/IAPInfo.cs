/*
 * Binds the generic purchase product list to IAPProduct and adds no behaviour of its own.
 */
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
    public class IAPInfo : IAPInfoObj<IAPProduct>
    {
        #region Constructors

        public IAPInfo()
            : base()
        {
        }

        #endregion Constructors
    }
}
