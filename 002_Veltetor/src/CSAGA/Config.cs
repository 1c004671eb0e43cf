/*
 * Holds the shared URI constant, a compile-time string.
 */
namespace Veltetor.CSAGA
{
    public static class Config
    {
        public const string URI = "api";
    }
}
