/*
 * Declares empty internal static classes, one in each of three namespaces, with no members.
 */
namespace Veltetor.CSAGA.Net
{
    internal static class Network
    {
    }
}

namespace Veltetor.PropertyObj
{
    internal static class PropertyObjects
    {
    }
}

namespace Veltetor.CSAGA.GameSource
{
    internal static class GameSource
    {
    }
}
