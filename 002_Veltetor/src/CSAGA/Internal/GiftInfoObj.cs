/*
 * Generic list container for gift entries; subclasses choose the gift type.
 */
namespace Veltetor.CSAGA.Internal
{
    public class GiftInfoObj<T> : ListObj<T> where T : GiftObj, new()
    {
        #region Constructors

        public GiftInfoObj()
            : base()
        {
        }

        #endregion Constructors
    }
}
