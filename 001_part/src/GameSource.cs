namespace Veltetor.CSAGA.GameSource
{
    // The namespace the icon, clip and coroutine helpers import.
    internal static class GameSource
    {
    }
}
