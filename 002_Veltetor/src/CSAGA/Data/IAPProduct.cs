/*
 * A store product that gives gems.
 */
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
    public class IAPProduct : IAPProductObj
    {
    }
}
