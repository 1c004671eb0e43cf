/*
 * A store product offered for gems.
 */
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
    public class IAPProduct : IAPProductObj
    {
    }
}
