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
