namespace Veltetor.CSAGA.Net
{
    // The namespace the card pages import; CardProfile names this type.
    internal static class Network
    {
    }
}

namespace Veltetor.PropertyObj
{
    // The namespace the PVP player renderer imports.
    internal static class PropertyObjects
    {
    }
}
