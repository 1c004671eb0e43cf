namespace Veltetor.CSAGA.GameSource
{
    internal static class GameSource
    {
    }
}
